namespace FIUReporting.Classes
{
    //One query of a report, run on the client workbook
    class ClsQuerry
    {
        public int PropPubIntQueryId { get; set; }
        public string PropPubStrQuery { get; set; }
    }
}
