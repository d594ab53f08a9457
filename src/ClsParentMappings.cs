using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace FIUReporting.Classes
{
    //Reads the mappings of a report from Mappings.xml in the report's folder
    class ClsParentMappings
    {
        //Method is used to get the parent mappings, each with its child mappings, in the order of the file
        public List<ClsMapping> FunPubGetParentMappings(string ReportId)
        {
            XDocument load = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + "Mappings.xml");
            return (from parent in load.Root.Elements("ParentMapping")
                    select new ClsMapping
                    {
                        PropPubStrParentTag = (string)parent.Attribute("ParentTag"),
                        PropPubIntQueryId = (int)parent.Attribute("QueryId"),
                        PropPubLstChildMap = (from child in parent.Elements("ChildMapping")
                                              select new ClsChildMapping
                                              {
                                                  PropPubStrChildTag = (string)child.Attribute("ChildTag"),
                                                  PropPubStrMapClmn = (string)child.Attribute("MapClmn")
                                              }).ToList()
                    }).ToList();
        }
    }
}
