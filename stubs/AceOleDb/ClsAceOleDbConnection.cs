// Stands in for the ACE OLE DB provider (Microsoft.ACE.OLEDB.12.0, the Excel driver behind OLE DB),
// which these machines lack. The connection takes "Provider=Microsoft.ACE.OLEDB.x;Data Source=<file>;
// Extended Properties='Excel 12.0;HDR=Yes|No;IMEX=1'". Open reads every sheet of the workbook (.xlsx/.xlsm
// or .xls, told apart by content, not by name) into memory as text, as IMEX=1 gives it, and closes the
// file at once. The SQL it runs is described in ClsAceOleDbCommand.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using ExcelDataReader;

namespace AceOleDb
{
    public sealed class ClsAceOleDbConnection : DbConnection
    {
        private string connectionString = "";
        private string file = "";
        private Dictionary<string, List<string[]>> sheets; // sheet name -> rows from row 1, cells from column A
        internal bool Hdr = true;

        public override string ConnectionString { get { return connectionString; } set { connectionString = value ?? ""; } }
        public override string Database { get { return ""; } }
        public override string DataSource { get { return file; } }
        public override string ServerVersion { get { return "12.00.0000"; } }
        public override ConnectionState State { get { return sheets == null ? ConnectionState.Closed : ConnectionState.Open; } }

        public override void Open()
        {
            var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            string provider = Get(b, "Provider");
            if (!provider.StartsWith("Microsoft.ACE.OLEDB.", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("The ACE OLE DB stand-in does not support the provider '" + provider + "'; only Microsoft.ACE.OLEDB on Excel workbooks.");
            file = Get(b, "Data Source");
            if (file.Length == 0) throw new ArgumentException("The connection string names no Data Source.");
            bool imex = false;
            string[] props = Get(b, "Extended Properties").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (props.Length == 0 || !props[0].Trim().StartsWith("Excel", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("The ACE OLE DB stand-in supports only Extended Properties of an Excel workbook ('Excel 12.0;HDR=...;IMEX=1').");
            for (int i = 1; i < props.Length; i++)
            {
                string[] kv = props[i].Split('=');
                string key = kv[0].Trim().ToUpperInvariant(), val = kv.Length == 2 ? kv[1].Trim().ToUpperInvariant() : "";
                if (key == "HDR" && (val == "YES" || val == "NO")) Hdr = val == "YES";
                else if (key == "IMEX" && val == "1") imex = true;
                else throw new NotSupportedException("The ACE OLE DB stand-in does not support the extended property '" + props[i].Trim() + "'.");
            }
            if (!imex) throw new NotSupportedException("The ACE OLE DB stand-in supports only IMEX=1 (every value as text).");

            var book = new Dictionary<string, List<string[]>>(StringComparer.OrdinalIgnoreCase);
            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                IExcelDataReader r;
                try { r = ExcelReaderFactory.CreateReader(fs); }
                catch (Exception e) { throw new ClsAceOleDbException("External table is not in the expected format (" + file + "): " + e.Message); }
                using (r)
                    do
                    {
                        var rows = new List<string[]>();
                        while (r.Read())
                        {
                            var row = new string[r.FieldCount];
                            for (int c = 0; c < row.Length; c++) row[c] = Text(r.GetValue(c));
                            rows.Add(row);
                        }
                        book[r.Name] = rows;
                    } while (r.NextResult());
            }
            sheets = book;
        }

        public override void Close() { sheets = null; }

        // The rows of a sheet, or null when the workbook has no sheet of that name.
        internal List<string[]> Sheet(string name)
        {
            if (sheets == null) throw new InvalidOperationException("The connection is not open.");
            List<string[]> rows;
            return sheets.TryGetValue(name, out rows) ? rows : null;
        }

        // A cell as IMEX=1 gives it: text as is, numbers in invariant culture, dates as yyyy-MM-dd[ HH:mm:ss],
        // booleans as TRUE/FALSE, empty as null.
        private static string Text(object v)
        {
            if (v == null) return null;
            if (v is string) return ((string)v).Length == 0 ? null : (string)v;
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            if (v is DateTime)
            {
                var d = (DateTime)v;
                return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private static string Get(DbConnectionStringBuilder b, string key)
        {
            object v;
            return b.TryGetValue(key, out v) ? Convert.ToString(v, CultureInfo.InvariantCulture).Trim() : "";
        }

        protected override DbCommand CreateDbCommand() { return new ClsAceOleDbCommand { Connection = this }; }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException("The ACE OLE DB stand-in does not support transactions."); }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException("The ACE OLE DB stand-in does not support ChangeDatabase."); }
    }
}
