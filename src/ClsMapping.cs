using System.Collections.Generic;

namespace FIUReporting.Classes
{
    //A parent mapping: the rows of one query fill the DataSet table named by the parent tag
    class ClsMapping
    {
        public string PropPubStrParentTag { get; set; }
        public int PropPubIntQueryId { get; set; }
        public List<ClsChildMapping> PropPubLstChildMap { get; set; }
    }
}
