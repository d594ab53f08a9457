using System.Linq;
using System.Xml.Linq;
using FIUReporting.Resources;
using Xunit;

namespace FIUReporting.Tests
{
    //Report 1002 (STR) run end to end on the ARF workbooks made by Workbooks/make_arf_workbooks.py.
    //Each test also checks the whole list of files left, so no temporary copy may stay.
    public class Report1002Tests
    {
        //STR_ARF_<FIUREID>_<month>: ARFBAT!F7 and F21 of the workbooks
        private const string Name = "STR_ARF_BAXYZ12345_04";

        //A valid XML named after FIUREID and month, in schema order, without blank optional
        //elements, one to three AlertIndicator per report, and no DQR list
        [Fact]
        public void GoodWorkbookGivesValidXml()
        {
            ClsTestRun run = ClsTestRun.Generate("ARF_Good.xlsx", "1002");

            Assert.Equal(new[] { 35, 70, 80, 100 }, run.PropPubLstProgress);
            Assert.Equal(new[] { ResFrmCreateXml.KeyValSuccessStatus, ResFrmCreateXml.XmlFileCreateSuccess, ResFrmCreateXml.SchemaValSuccessStatus, ResFrmCreateXml.DataQualityValSuccessStatus }, run.PropPubLstStatus);
            Assert.Equal(new[] { ResFrmCreateXml.HashXmlFileCreateSuccess }, run.PropPubLstMessages);
            Assert.Equal(new[] { Name + ".xml" }, run.FunPubFiles());

            XDocument xml = run.FunPubValidXml(Name, "1002", "STR.xsd");
            Assert.Empty(xml.Descendants().Where(e => !e.HasElements && e.Value.Trim() == ""));
            Assert.Equal(new[] { "Telephone", "Mobile" }, xml.Root.Element("POPhone").Elements().Select(e => e.Name.LocalName));
            Assert.Equal(new[] { "TY01 TY02 TY05", "TY03" }, xml.Root.Elements("Report").Select(r => string.Join(" ", r.Element("SuspicionDetails").Elements("AlertIndicator").Select(a => a.Value))));
            Assert.Equal(new[] { "Individual", "Individual", "LegalPerson" }, xml.Descendants("PersonDetails").Select(p => p.Elements().First(e => e.HasElements).Name.LocalName));
            Assert.Equal(1, xml.Descendants("SecondAddress").Count());
        }

        //A fault on a leaf of each kind of record, each mapped to sheet, column and row; a
        //fault whose row is not found keeps an empty row cell
        [Fact]
        public void SchemaFaultsPointAtArfCells()
        {
            ClsTestRun run = ClsTestRun.Generate("ARF_SchemaErrors.xlsx", "1002");

            Assert.Equal(new[] { 35, 70, 100 }, run.PropPubLstProgress);
            Assert.Equal(ResFrmCreateXml.SchemaValFailStatus, run.PropPubLstStatus.Last());
            Assert.Empty(run.PropPubLstMessages);
            string list = run.FunPubErrorList(Name, "Schema", Name + ".xml");
            Assert.Equal(new[]
            {
                "ARFBAT POEmail(F) 18", "ARFBRC PinCode(H) 6", "ARFTRN DebitCredit(H) 7", "ARFACC RiskRating(H) ", "ARFINP DateOfBirth(H) 6",
                "ARFRPT PriorityRating(R) 7", "ARFACC AccountType(E) 7", "ARFLPE City(L) 6"
            }, ClsTestRun.FunPubRows(list).Select(r => string.Join(" ", r.Skip(2))));
        }

        //The leaf rules and the six rules whose messages the program maps, each to its cell;
        //a holder that is not found keeps an empty row cell
        [Fact]
        public void DataQualityFaultsPointAtArfCells()
        {
            ClsTestRun run = ClsTestRun.Generate("ARF_DqrErrors.xlsx", "1002");

            Assert.Equal(new[] { 35, 70, 80, 100 }, run.PropPubLstProgress);
            Assert.Equal(ResFrmCreateXml.DataQualityValFailStatus, run.PropPubLstStatus.Last());
            Assert.Equal(new[] { ResFrmCreateXml.HashXmlFileCreateSuccess }, run.PropPubLstMessages);
            string list = run.FunPubErrorList(Name, "DQR", Name + ".xml");
            Assert.Equal(new[]
            {
                "ARFBAT BatchDate(F) 20", "ARFBRC PinCode(H) 6", "ARFINP PAN(I) 6", "ARFINP RelationFlag(G) 6",
                "ARFACC CumulativeCreditTurnover(K) 6", "ARFACC CumulativeDebitTurnover(L) 6",
                "ARFACC CumulativeCashDepositTurnover(M) 6", "ARFACC CumulativeCashWithdrawalTurnover(N) 6", "ARFLPE RelationFlag(G) ",
                "ARFRPT LEAInformed(P) 7", "ARFACC BranchRefNum(C) 7", "ARFTRN AccountNumber(D) 8", "ARFLPE RelationFlag(G) 6"
            }, ClsTestRun.FunPubRows(list).Select(r => string.Join(" ", r.Skip(4))));
            Assert.All(ClsTestRun.FunPubRows(list), r => Assert.Equal(new[] { "Error", "Data quality" }, r.Skip(1).Take(2)));
        }

        //'<' in GroundsOfSuspicion or '>' in DetailsOfInvestigations stops the run before
        //any file is written
        [Theory]
        [InlineData("ARF_LessThan.xlsx", "'<' is Not allowed in GroundsOfSuspicion column-Sheet:ARFRPT,Position:N7")]
        [InlineData("ARF_GreaterThan.xlsx", "'>' is Not allowed in DetailsOfInvestigations column-Sheet:ARFRPT,Position:O7")]
        public void LessOrGreaterThanStopsTheRun(string Workbook, string Message)
        {
            ClsTestRun run = ClsTestRun.Generate(Workbook, "1002");

            Assert.Equal(new[] { Message }, run.PropPubLstMessages);
            Assert.Equal(new[] { "Special Characters('<','>') are not valid according to FIU rules." }, run.PropPubLstStatus);
            Assert.Empty(run.FunPubFiles());
        }

        //Each error list is copied into the folder that IsErrorBackUpEnabled
        //names, which the run creates, and nowhere when the setting is off
        [Theory]
        [InlineData("True~Backup")]
        [InlineData("False~ErrorFiles")]
        public void ErrorListBackupFollowsTheSetting(string Setting)
        {
            ClsTestRun.FunPubSetSetting("IsErrorBackUpEnabled", Setting);
            try
            {
                ClsTestRun.Generate("ARF_KeyErrors.xlsx", "1002").FunPubErrorList(Name, "Key");
                ClsTestRun.Generate("ARF_SchemaErrors.xlsx", "1002").FunPubErrorList(Name, "Schema", Name + ".xml");
                ClsTestRun.Generate("ARF_DqrErrors.xlsx", "1002").FunPubErrorList(Name, "DQR", Name + ".xml");
                ClsTestRun.Generate("CRF_SchemaErrors.xlsx", "1001").FunPubErrorList("CCR_CRF_BACOS00001_04", "Schema", "CCR_CRF_BACOS00001_04.xml");
                ClsTestRun.Generate("CRF_DqrErrors.xlsx", "1001").FunPubErrorList("CCR_CRF_BACOS00001_02", "DQR", "CCR_CRF_BACOS00001_02.xml");
            }
            finally
            {
                ClsTestRun.FunPubSetSetting("IsErrorBackUpEnabled", "True~ErrorFiles");
            }
        }

        //A workbook whose report type is not STR is refused and nothing is written
        [Fact]
        public void OtherReportTypeIsRefused()
        {
            ClsTestRun run = ClsTestRun.Generate("ARF_WrongType.xlsx", "1002");

            Assert.Equal(new[] { ResFrmCreateXml.ValExcelReportType }, run.PropPubLstStatus);
            Assert.Empty(run.PropPubLstMessages);
            Assert.Empty(run.FunPubFiles());
        }

        //Each result of KEY0 other than TRUE is one row of the key list, and no XML is made;
        //a passing run removes that list
        [Fact]
        public void KeyFailuresAreListed()
        {
            ClsTestRun run = ClsTestRun.Generate("ARF_KeyErrors.xlsx", "1002");

            Assert.Equal(new[] { ResFrmCreateXml.KeyValFailStatus }, run.PropPubLstStatus);
            Assert.Equal(new[]
            {
                "KEY01 ARFRPT Every report has a ReportSerialNum FALSE",
                "KEY02 ARFACC Every account belongs to a report of ARFRPT FALSE"
            }, ClsTestRun.FunPubRows(run.FunPubErrorList(Name, "Key")).Select(r => string.Join(" ", r)));

            //A later run whose key rules pass removes the stale list; its backup stays
            ClsTestRun rerun = ClsTestRun.Generate("ARF_Good.xlsx", "1002", run.PropPubStrOutputFolder);
            Assert.Equal(ResFrmCreateXml.KeyValSuccessStatus, rerun.PropPubLstStatus.First());
            Assert.DoesNotContain(Name + "_Key_Errors.html", rerun.FunPubFiles());
            Assert.Contains(Name + ".xml", rerun.FunPubFiles());
        }
    }
}
