namespace FIUReporting.Classes
{
    //One failed result of a key validation rule on sheet KEY0
    class ClsErrorHandling
    {
        public string PropPubStrRule { get; set; }
        public string PropPubStrSheet { get; set; }
        public string PropPubStrErrorDescr { get; set; }
        public string PropPubStrErrorDetails { get; set; }
    }
}
