using System.Data;
using System.Data.Common;

namespace FIUReporting.Classes
{
    class ClsCommon
    {
        //Method is used to run a query on the client workbook through the OLE DB provider for Excel,
        //registered in App.config under the provider's name.
        //HDR=Yes takes the first row of the range as column names, IMEX=1 reads every value as text.
        public DataTable FunPubDTQueryOnExcel(string ExcelPath, string Query)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory("Microsoft.ACE.OLEDB.12.0");
            DataTable dtResult = new DataTable();
            using (DbConnection con = factory.CreateConnection())
            {
                con.ConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + ExcelPath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1'";
                DbCommand cmd = con.CreateCommand();
                cmd.CommandText = Query;
                DbDataAdapter da = factory.CreateDataAdapter();
                da.SelectCommand = cmd;
                da.Fill(dtResult);
            }
            return dtResult;
        }
    }
}
