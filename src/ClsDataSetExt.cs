using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace FIUReporting.Classes
{
    //Puts the elements written by DataSet.WriteXml into the order of the report's XSD.
    //WriteXml writes every plain column of a row before its nested rows, while the schema may
    //place a nested element between plain ones.
    class ClsDataSetExt
    {
        private static readonly XNamespace xs = "http://www.w3.org/2001/XMLSchema";
        //For each complex element of the schema, the names of its child elements in sequence order
        private Dictionary<string, List<string>> ChildOrder = new Dictionary<string, List<string>>();

        //Method is used to load the child order of every element from the XSD of the report
        public ClsDataSetExt InitXDoc(string ReportId)
        {
            ClsReport ReportDetails = new ClsReports().FunPubSelectByReportId(int.Parse(ReportId));
            XDocument xsd = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + ReportDetails.PropPubStrXSDFile);
            foreach (XElement decl in xsd.Descendants(xs + "element").Where(d => d.Element(xs + "complexType") != null))
            {
                // Only the declarations directly inside this element's own type are its children.
                ChildOrder[(string)decl.Attribute("name")] = decl.Element(xs + "complexType").Descendants(xs + "element")
                    .Where(c => c.Ancestors(xs + "element").First() == decl)
                    .Select(c => (string)c.Attribute("name")).ToList();
            }
            return this;
        }

        //Method is used to reorder the children of the element and of all its descendants.
        //A column that the code adds beside a schema element (AlertIndicator2 beside AlertIndicator)
        //keeps its place right after the element it is named after.
        public XElement ReorderXDocByDSOrdinal(DataSet DSSchema, XElement Element)
        {
            List<string> order;
            if (ChildOrder.TryGetValue(Element.Name.LocalName, out order))
            {
                List<XElement> children = Element.Elements().ToList();
                children.ForEach(c => c.Remove());
                Element.Add(children.OrderBy(c => order.FindIndex(name => c.Name.LocalName.StartsWith(name) && (c.Name.LocalName == name || !order.Contains(c.Name.LocalName)))));
            }
            foreach (XElement child in Element.Elements())
            {
                ReorderXDocByDSOrdinal(DSSchema, child);
            }
            return Element;
        }
    }
}
