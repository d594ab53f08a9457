namespace FIUReporting.Classes
{
    //One schema validation event, as ClsValidateXml collects it
    class ClsError
    {
        public bool PropPubBoolIsWarning { get; set; }
        public string PropPubStrDescription { get; set; }
        public int PropPubIntLineNumber { get; set; }
        public int PropPubIntLinePosition { get; set; }
    }
}
