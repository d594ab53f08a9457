// Stand-in for Microsoft.Office.Interop.Excel, the interop assembly that comes with Excel. Excel
// is a host program that is not available here, so this library holds only the types and members
// that the project's code calls, and does their real work itself from the files it opens: a
// workbook file (.xlsx/.xlsm or .xls) is read with ExcelDataReader, any other file as the HTML
// table Excel would import from it, and Save/SaveAs write the sheets back as an HTML table.
//
// Why an object of this library compares equal to null: real Excel objects are COM objects, and
// the project releases each one with Marshal.ReleaseComObject, which throws for any object that is
// not a COM object (on Mono as on .NET). Every such call stands behind `if (x != null)`, and
// nothing else compares these objects with null. So StandIn overloads == and != to make every
// instance equal to null: those guards are then false and the releases are skipped. ClsValidateXml
// tests its Excel instances with ReferenceEquals instead, and so goes on to ExcelKiller, which the
// user32 stand-in answers with no process. Inside this file null is tested with ReferenceEquals
// (or ??), never with the overloaded ==.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlWindows = 2 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    // Base of the classes below: an instance compares equal to null (see the top of the file), and
    // two instances are equal, by == or Equals, only when they are the same object.
    public abstract class StandIn
    {
        public static bool operator ==(StandIn a, StandIn b) =>
            ReferenceEquals(a, null) || ReferenceEquals(b, null) || ReferenceEquals(a, b);
        public static bool operator !=(StandIn a, StandIn b) => !(a == b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    }

    // An Excel instance, with nothing to start or to end. Its Application is itself, and Hwnd,
    // the handle of Excel's main window, is 0: there is no window here.
    public class ApplicationClass : StandIn
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool DisplayAlerts { get; set; } = true;
        public bool Visible { get; set; }
        public ApplicationClass Application => this;
        public int Hwnd => 0;
        public void Quit() { }
    }

    public class Workbooks : StandIn
    {
        // Reads the whole file into memory, so it is not held open and may be deleted while the
        // workbook lives. The file is told by its content, since the project opens copies named
        // .xls whatever they hold. The other parameters are accepted and not used.
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format,
            object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin,
            object Delimiter, object Editable, object Notify, object Converter, object AddToMru,
            object Local, object CorruptLoad)
        {
            byte[] bytes = File.ReadAllBytes(Filename);
            bool zip = bytes.Length >= 2 && bytes[0] == 'P' && bytes[1] == 'K';
            bool ole2 = bytes.Length >= 4 && bytes[0] == 0xD0 && bytes[1] == 0xCF && bytes[2] == 0x11 && bytes[3] == 0xE0;
            return new Workbook(Filename, zip || ole2 ? ReadWorkbook(bytes) : ReadHtml(bytes, Filename));
        }

        // One sheet per worksheet, under its own name. ExcelDataReader returns every row from row 1
        // and every column from A, empty ones included, so the n-th row read is sheet row n.
        private static List<Worksheet> ReadWorkbook(byte[] bytes)
        {
            var sheets = new List<Worksheet>();
            using (var reader = ExcelReaderFactory.CreateReader(new MemoryStream(bytes)))
            {
                do
                {
                    var sheet = new Worksheet(reader.Name);
                    for (int row = 1; reader.Read(); row++)
                        for (int col = 0; col < reader.FieldCount; col++)
                            sheet.Set(row, col + 1, AsValue2(reader.GetValue(col)));
                    sheets.Add(sheet);
                } while (reader.NextResult());
            }
            return sheets;
        }

        // Value2 gives text as text, numbers as double, a date as its OLE Automation date.
        private static object AsValue2(object value)
        {
            if (value is DateTime date) return date.ToOADate();
            if (value is string || value is bool || ReferenceEquals(value, null)) return value;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        // An HTML table as Excel imports it: one sheet named after the file name without its
        // extension (cut to Excel's 31 characters), one row per tr from row 1, one cell per th or
        // td from column A, its text without tags, entities decoded and white space collapsed.
        // Closing tags may be missing; anything outside the rows is ignored, such as an XML
        // declaration or the NUL characters that follow a MemoryStream's data.
        private static List<Worksheet> ReadHtml(byte[] bytes, string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            var sheet = new Worksheet(name.Length > 31 ? name.Substring(0, 31) : name);
            string html;
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
                html = reader.ReadToEnd().Replace("\0", "");
            const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            var rows = Regex.Matches(html, @"<tr\b[^>]*>(.*?)(?=</tr\s*>|<tr\b|</table\s*>|$)", options);
            for (int r = 0; r < rows.Count; r++)
            {
                var cells = Regex.Matches(rows[r].Groups[1].Value, @"<t[dh]\b[^>]*>(.*?)(?=</t[dh]\s*>|<t[dh]\b|$)", options);
                for (int c = 0; c < cells.Count; c++)
                {
                    string text = Regex.Replace(cells[c].Groups[1].Value, @"<[^>]*>", "");
                    text = WebUtility.HtmlDecode(Regex.Replace(text, @"\s+", " ")).Trim();
                    sheet.Set(r + 1, c + 1, text);
                }
            }
            return new List<Worksheet> { sheet };
        }
    }

    public class Workbook : StandIn
    {
        private string path;
        private List<Worksheet> sheets;

        internal Workbook(string path, List<Worksheet> sheets) { this.path = path; this.sheets = sheets; }

        public Sheets Sheets => new Sheets(sheets);
        public bool EnableAutoRecover { get; set; } = true;

        // Writes the workbook to the path it was opened from or last saved as.
        public void Save() => WriteHtml(path);

        // Writes the workbook to Filename, replacing a file already there (the project turns
        // DisplayAlerts off for that), and makes Filename the workbook's path. The other
        // parameters are accepted and not used: the file is always the HTML table.
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout,
            object Local)
        {
            path = Convert.ToString(Filename, CultureInfo.InvariantCulture);
            WriteHtml(path);
        }

        // Drops the sheets without saving; the project never saves on Close.
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) => sheets = new List<Worksheet>();

        // Each sheet as a table of rows 1 to its last used row and columns A to its last used
        // column; an empty cell is an empty td.
        private void WriteHtml(string file)
        {
            var html = new StringBuilder("<html>");
            foreach (Worksheet sheet in sheets)
            {
                html.Append("<table border=\"1\">");
                for (int row = 1; row <= sheet.LastRow; row++)
                {
                    html.Append("<tr>");
                    for (int col = 1; col <= sheet.LastColumn; col++)
                        html.Append("<td>").Append(WebUtility.HtmlEncode(AsText(sheet.Get(row, col)))).Append("</td>");
                    html.Append("</tr>");
                }
                html.Append("</table>");
            }
            File.WriteAllText(file, html.Append("</html>").ToString());
        }

        private static string AsText(object value)
        {
            if (value is bool flag) return flag ? "TRUE" : "FALSE";
            if (value is double number) return number.ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class Sheets : StandIn
    {
        private readonly List<Worksheet> sheets;

        internal Sheets(List<Worksheet> sheets) => this.sheets = sheets;

        // The sheet of that name (in any case, as in Excel); a missing one throws, as in Excel.
        public object this[object name] =>
            sheets.FirstOrDefault(s => string.Equals(s.Name, (string)name, StringComparison.OrdinalIgnoreCase))
            ?? throw new COMException("Invalid index: the workbook has no sheet named '" + name + "'.", unchecked((int)0x8002000B));
    }

    public class Worksheet : StandIn
    {
        private readonly Dictionary<(int Row, int Column), object> cells = new Dictionary<(int Row, int Column), object>();

        internal Worksheet(string name) => Name = name;
        public string Name { get; }

        // As in Excel, Cells[row, column] counts from A1.
        public Range Cells => new Range(this, 1, 1);

        internal int LastRow => cells.Keys.Select(k => k.Row).DefaultIfEmpty().Max();
        internal int LastColumn => cells.Keys.Select(k => k.Column).DefaultIfEmpty().Max();

        internal object Get(int row, int column) => cells.TryGetValue((row, column), out object value) ? value : null;

        // Like Excel, an empty text leaves the cell empty, and so reads back as null.
        internal void Set(int row, int column, object value)
        {
            if (ReferenceEquals(value, null) || (value is string text && text.Length == 0))
                cells.Remove((row, column));
            else
                cells[(row, column)] = value;
        }
    }

    // A cell of a sheet. Indexing counts rows and columns from this cell; the column may be a
    // number or letters ("A", "AA"). Value2 is null for an empty cell.
    public class Range : StandIn
    {
        private readonly Worksheet sheet;
        private readonly int row, column;

        internal Range(Worksheet sheet, int row, int column) { this.sheet = sheet; this.row = row; this.column = column; }

        public object this[object RowIndex, object ColumnIndex] =>
            new Range(sheet, row + Convert.ToInt32(RowIndex, CultureInfo.InvariantCulture) - 1, column + ColumnNumber(ColumnIndex) - 1);

        public object Value2
        {
            get => sheet.Get(row, column);
            set => sheet.Set(row, column, value);
        }

        private static int ColumnNumber(object column)
        {
            if (!(column is string letters))
                return Convert.ToInt32(column, CultureInfo.InvariantCulture);
            if (!Regex.IsMatch(letters, "^[A-Za-z]{1,3}$"))
                throw new ArgumentException("Not a column: '" + letters + "'.", nameof(column));
            return letters.ToUpperInvariant().Aggregate(0, (number, letter) => number * 26 + letter - 'A' + 1);
        }
    }
}
