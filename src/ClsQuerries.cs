using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace FIUReporting.Classes
{
    //Reads the queries of a report from Queries.xml in the report's folder
    class ClsQuerries
    {
        private string ReportId = "";

        public ClsQuerries(string ReportId)
        {
            this.ReportId = ReportId;
        }

        //Method is used to get all the queries of the report
        public List<ClsQuerry> FunPubSelectAll()
        {
            XDocument load = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + "Queries.xml");
            return (from qry in load.Root.Elements("Query")
                    select new ClsQuerry
                    {
                        PropPubIntQueryId = (int)qry.Attribute("Id"),
                        PropPubStrQuery = qry.Value.Trim()
                    }).ToList();
        }
    }
}
