namespace FIUReporting.Classes
{
    //Details of one report as listed in Reports.xml
    class ClsReport
    {
        public int PropPubIntReportId { get; set; }
        public string PropPubStrReportName { get; set; }
        public string PropPubStrReportFormat { get; set; }
        //Query that reads the report type from the client workbook
        public string PropPubStrRptTypeQuery { get; set; }
        //Queries that read the month and the FIUREID for the output file name
        public string PropPubStrRptMonthQuery { get; set; }
        public string PropPubStrFIUREIDQuery { get; set; }
        //Schema and data quality rules, in the report's folder
        public string PropPubStrXSDFile { get; set; }
        public string PropPubStrXSLTFile { get; set; }

        //Text shown in the report list of the main window
        public override string ToString()
        {
            return PropPubIntReportId + " - " + PropPubStrReportName + " (" + PropPubStrReportFormat + ")";
        }
    }
}
