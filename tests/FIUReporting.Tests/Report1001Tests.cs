using System.Linq;
using System.Xml.Linq;
using FIUReporting.Resources;
using Xunit;

namespace FIUReporting.Tests
{
    //Report 1001 (CCR) run end to end on the CRF workbooks made by Workbooks/make_crf_workbooks.py.
    //Each run must also leave no temporary copy behind and show no exception.
    public class Report1001Tests
    {
        private const string Name = "CCR_CRF_BACOS00001_04";

        //Two reports with their branches and six notes give a valid XML, the blank optional
        //elements removed, and no DQR list stays
        [Fact]
        public void GoodWorkbookGivesValidXmlWithoutOptionalBlanks()
        {
            ClsTestRun run = ClsTestRun.Generate("CRF_Good.xlsx", "1001");

            Assert.Equal(new[] { ResFrmCreateXml.KeyValSuccessStatus, ResFrmCreateXml.XmlFileCreateSuccess, ResFrmCreateXml.SchemaValSuccessStatus, ResFrmCreateXml.DataQualityValSuccessStatus }, run.PropPubLstStatus);
            Assert.Equal(new[] { ResFrmCreateXml.HashXmlFileCreateSuccess }, run.PropPubLstMessages);
            Assert.Equal(new[] { Name + ".xml" }, run.FunPubFiles());

            XDocument xml = run.FunPubValidXml(Name, "1001", "CCR.xsd");
            Assert.Equal(new[] { 4, 2 }, xml.Root.Elements("Report").Select(r => r.Elements("TransactionDetails").Count()).ToArray());
            Assert.Equal(new[] { "BR0001", "BR0002" }, xml.Descendants("BranchRefNum").Select(e => e.Value).ToArray());
            Assert.Equal(new[] { "Telephone" }, xml.Root.Element("POPhone").Elements().Select(e => e.Name.LocalName).ToArray());
            Assert.Empty(xml.Root.Elements("ReasonOfRevision").Concat(xml.Root.Elements("OriginalBatchID")));
            Assert.Equal(1, xml.Descendants("PoliceReference").Count());
            Assert.Equal(1, xml.Descendants("BranchEmail").Count());
            Assert.Equal(2, xml.Descendants("Remarks").Count());
        }

        //Each XSD fault is mapped to its CRF sheet, column and row, ReasonOfRevision to row 26
        [Fact]
        public void SchemaFaultsPointAtCrfCells()
        {
            ClsTestRun run = ClsTestRun.Generate("CRF_SchemaErrors.xlsx", "1001");

            Assert.Equal(ResFrmCreateXml.SchemaValFailStatus, run.PropPubLstStatus.Last());
            Assert.Empty(run.PropPubLstMessages);
            string list = run.FunPubErrorList(Name, "Schema", Name + ".xml");
            Assert.Equal(new[]
            {
                "CRFBAT ReportingEntityName(F) 4", "CRFBAT PinCode(F) 13", "CRFBAT ReasonOfRevision(F) 26",
                "CRFBRC BranchName(D) 6", "CRFTRN Denomination(E) 9",
                "CRFRPT ReportSerialNum(B) 7", "CRFRPT PoliceInformed(E) 7", "CRFBRC PinCode(H) 7"
            }, ClsTestRun.FunPubRows(list).Select(r => string.Join(" ", r.Skip(2))).ToArray());
        }

        //One finding of each rule of CCR.xslt, each mapped to its CRF cell
        [Fact]
        public void DataQualityFaultsPointAtCrfCells()
        {
            ClsTestRun run = ClsTestRun.Generate("CRF_DqrErrors.xlsx", "1001");

            Assert.Equal(ResFrmCreateXml.DataQualityValFailStatus, run.PropPubLstStatus.Last());
            Assert.Equal(new[] { ResFrmCreateXml.HashXmlFileCreateSuccess }, run.PropPubLstMessages);
            string name = "CCR_CRF_BACOS00001_02";
            string list = run.FunPubErrorList(name, "DQR", name + ".xml");
            Assert.Equal(new[]
            {
                "Batch date should not be later than today CRFBAT BatchDate(F) 20",
                "Month of report should not be later than the batch date CRFBAT MonthOfReport(F) 21",
                "Note count should equal the number of notes listed for the report CRFRPT NoteCount(C) 6",
                "Total value should equal the sum of the denominations of the notes listed CRFRPT TotalValue(D) 7",
                "The branch should be in India (country code IN) CRFBRC CountryCode(I) 7",
                "Detection date should not be later than today CRFTRN DetectionDate(C) 11"
            }, ClsTestRun.FunPubRows(list).Select(r => string.Join(" ", r.Skip(3))).ToArray());
        }
    }
}
