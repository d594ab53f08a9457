using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

namespace FIUReporting.Classes
{
    //Reads the report list from Reports.xml in the folder named by the Path setting
    class ClsReports
    {
        //Method is used to get all the reports in the order of the file
        public List<ClsReport> FunPubSelectAll()
        {
            XDocument load = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "Reports.xml");
            return (from rpt in load.Root.Elements("Report")
                    select new ClsReport
                    {
                        PropPubIntReportId = (int)rpt.Element("ReportId"),
                        PropPubStrReportName = (string)rpt.Element("ReportName"),
                        PropPubStrReportFormat = (string)rpt.Element("ReportFormat"),
                        PropPubStrRptTypeQuery = (string)rpt.Element("RptTypeQuery"),
                        PropPubStrRptMonthQuery = (string)rpt.Element("RptMonthQuery"),
                        PropPubStrFIUREIDQuery = (string)rpt.Element("FIUREIDQuery"),
                        PropPubStrXSDFile = (string)rpt.Element("XSDFile"),
                        PropPubStrXSLTFile = (string)rpt.Element("XSLTFile")
                    }).ToList();
        }

        //Method is used to get the report of the given id; an unknown id throws
        public ClsReport FunPubSelectByReportId(int ReportId)
        {
            return FunPubSelectAll().First(r => r.PropPubIntReportId == ReportId);
        }
    }
}
