namespace FIUReporting.Classes
{
    //Maps one column of a query result to one column of the parent's table
    class ClsChildMapping
    {
        public string PropPubStrChildTag { get; set; }
        public string PropPubStrMapClmn { get; set; }
    }
}
