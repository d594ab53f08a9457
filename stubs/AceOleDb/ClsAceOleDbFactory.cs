// Stands in for the ACE OLE DB provider (Microsoft.ACE.OLEDB.12.0, the Excel driver behind OLE DB),
// which these machines lack and Mono's OleDb cannot load. App.config registers this factory under the
// invariant name System.Data.OleDb. It reads the workbook with ExcelDataReader and runs only the SQL
// described in ClsAceOleDbCommand.cs: select <list> from [SHEET$] or [SHEET$A5:Z1000], with an optional
// WHERE of "is [not] null", "= 'text'" and "<> 'text'" conditions joined by AND.
using System.Data.Common;

namespace AceOleDb
{
    public sealed class ClsAceOleDbFactory : DbProviderFactory
    {
        // DbProviderFactories looks for this field.
        public static readonly ClsAceOleDbFactory Instance = new ClsAceOleDbFactory();

        public override DbConnection CreateConnection() { return new ClsAceOleDbConnection(); }
        public override DbCommand CreateCommand() { return new ClsAceOleDbCommand(); }
        public override DbDataAdapter CreateDataAdapter() { return new ClsAceOleDbDataAdapter(); }
    }

    // The framework's DbDataAdapter does the filling.
    public sealed class ClsAceOleDbDataAdapter : DbDataAdapter { }

    // What the real provider reports as an OleDbException: a missing sheet, column or file format.
    public sealed class ClsAceOleDbException : DbException
    {
        public ClsAceOleDbException(string message) : base(message) { }
    }
}
