/*
 * Turns a client Excel workbook into an XML report for one report id, and produces HTML error
 * lists that point back at client cells. FunPubGenerateXml checks the report type and reads pass
 * flags from sheet KEY0. It then fills a DataSet shaped by the report's XSD from Excel queries,
 * writes the XML and drops empty elements listed in a per-report template via Compare. After
 * ValidateXml, it runs an XSLT whose HTML output decides success. On failure GetDqrExcel, or
 * GetCcrDqrExcel for report 1001, maps each error's XML line to a client sheet, column and row and
 * rewrites that HTML via ErrorFileGenDQR. No fields hold state: the steps share files and rewrite
 * one XML file in place, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using FIUReporting.Classes;
using System.Runtime.InteropServices;
using DataTable = System.Data.DataTable;

namespace FIUReporting.Classes
{
    /// <summary>
    /// Keeps no instance fields, so every method works only from its parameters, the application
    /// settings and files on disk. A fresh instance per run behaves the same as a reused one, and
    /// two runs share nothing except the folders they write into.
    /// </summary>
    class ClsGenerateXml
    {
        /// <summary>
        /// Maps a window handle to the id of the process that owns it. ExcelKiller uses it to turn
        /// the main window handles of the Excel instances started in this class into process ids,
        /// so it can end exactly those processes and leave other Excel processes on the machine
        /// running.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        //Method is used to generate XML file from Excel file.
        public void FunPubGenerateXml(string InputFilePath, string OutputFolderPath, string ReportId, string XSDFile, string XSLTFile, System.ComponentModel.BackgroundWorker BGWorker)
        {
            //Gets the details of the report passed through.
            ClsReport ReportDetails = new ClsReports().FunPubSelectByReportId(int.Parse(ReportId));

            // The first cell of the first row returned by the report's type query must equal the
            // stored report name exactly, with case and spaces counting. A query that returns no
            // rows makes Rows[0] throw, and this method has no catch of its own, so the exception
            // propagates to the caller. On a mismatch nothing is generated and no file in the
            // output folder is touched.
            if (ReportDetails.PropPubStrReportName != new ClsCommon().FunPubDTQueryOnExcel(InputFilePath, ReportDetails.PropPubStrRptTypeQuery).Rows[0][0].ToString())//TO read the report type from excel and validate with the selected report
            {
                // Progress 100 with the mismatch message is the only signal the caller gets on
                // this path; the method then ends without reaching any later step.
                BGWorker.ReportProgress(100, FIUReporting.Resources.ResFrmCreateXml.ValExcelReportType);
            }
            else
            {

                // Only reports 1002, 1003 and 1004 go through the '<' and '>' scan, which opens a
                // copy of the workbook in its own Excel instance and reads the ARFRPT sheet.
                // Report ids are compared as strings here, so a value such as 01002 skips the scan
                // even though int.Parse above reads it as 1002.
                if (ReportId == "1002" || ReportId == "1003" || ReportId == "1004")
                {
                    //To Check the data with less or greater than symbols using "LessGreaterError" method.(explaination is given below when method is called)
                    Boolean isLessOrGreater = LessGreaterError(InputFilePath, OutputFolderPath);
                    // A true result means LessGreaterError has already shown a message box naming
                    // the first offending cell. False also comes back when that method hit an
                    // exception, which it shows in a message box without rethrowing, so generation
                    // then carries on.
                    if (isLessOrGreater)//If data contains less or greater than symbol then the value is true.
                    {
                        // Returning here skips the key check and every output step, so result
                        // files left by an earlier run with the same base name are neither
                        // replaced nor deleted.
                        BGWorker.ReportProgress(100, "Special Characters('<','>') are not valid according to FIU rules.");
                        return;
                    }
                }
        // Placeholder used in the output file name when the report has no month query; the value
        // only feeds the file name and is not written into the XML.
        string strMonthOfReport = "XX";       
        // A null, empty or whitespace-only query keeps the placeholder. Otherwise the first cell
        // of the first result row is used as it comes, so a query with no rows throws in the same
        // way as the type check above.
        if(ReportDetails.PropPubStrRptMonthQuery!=null&&ReportDetails.PropPubStrRptMonthQuery.Trim()!=string.Empty)
        {
            strMonthOfReport = new ClsCommon().FunPubDTQueryOnExcel(InputFilePath, ReportDetails.PropPubStrRptMonthQuery).Rows[0][0].ToString(); //To read the report month from excel and append it to Output Filename
        }

        // Same placeholder rule as the month: XX stays in the file name unless the report has a
        // non-blank FIUREID query, whose first cell then replaces it.
        string strFIUREID = "XX";  

        if(ReportDetails.PropPubStrFIUREIDQuery!=null&&ReportDetails.PropPubStrFIUREIDQuery.Trim()!=string.Empty)
        {
            strFIUREID = new ClsCommon().FunPubDTQueryOnExcel(InputFilePath, ReportDetails.PropPubStrFIUREIDQuery).Rows[0][0].ToString();    //To read the FIUREID from excel and append it to Output Filename    
        }

                // Base name for the XML and both HTML error files. Example: report name RPT,
                // format F1, FIUREID XX and month 03 give RPT_F1_XX_03, so the outputs are
                // RPT_F1_XX_03.xml, RPT_F1_XX_03_Key_Errors.html and RPT_F1_XX_03_DQR_Errors.html.
                // A rerun with the same values overwrites the earlier files.
                string OutputFileName = ReportDetails.PropPubStrReportName + "_" + ReportDetails.PropPubStrReportFormat + "_" + strFIUREID + "_" + strMonthOfReport;
                
                // Shorter name without FIUREID and month, used only for backup copies of error
                // files, which carry a timestamp suffix instead. With the example above a key
                // error backup is named RPT_F1_Key_Errors_ followed by the timestamp and .html.
                string OutputXmlCopyName = ReportDetails.PropPubStrReportName + "_" + ReportDetails.PropPubStrReportFormat;

                // Load the DataSet in order to maintain the sequence of the XML through DataSet schema
                string strFilePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + XSDFile;

                // The DataSet gets its tables, columns and relations only from the XSD, so the XML
                // written later follows the schema's element names and table order rather than the
                // layout of the Excel sheets.
                DataSet DSSchemaReportWise = new DataSet();
                // The schema path joins the application folder, the Path setting, the report id
                // and the XSD name in that order, with no separator added between the setting and
                // the id; the setting therefore has to end in a separator for the id to become a
                // folder name. The same report folder later supplies NonMandate.xml, Helper.xml
                // and the XSLT.
                DSSchemaReportWise.ReadXmlSchema(strFilePath);

            //Error Handling For Key validation-Start
            //To find if Key validation is sucess or not based on validation flag
            DataTable dtSheetValRecord = new ClsCommon().FunPubDTQueryOnExcel(InputFilePath, "select * from [KEY0$]");
            // Collects one entry per failed key check; an empty list after the scan is what lets
            // generation continue to the XML steps.
            List<ClsErrorHandling> lstCLSerrorHandling = new List<ClsErrorHandling>();
            // Column index into the KEY0 result; each column of that sheet holds one rule.
            int n = 0;
            int dataTableRow = dtSheetValRecord.Rows.Count;
            int dataTableColumn = dtSheetValRecord.Columns.Count;
            // KEY0 is read column by column: row 0 holds the rule name, row 1 the sheet, row 2 the
            // error description, and rows from 3 down hold one result per checked record. The scan
            // ends at the first column whose row 0 is empty, so a blank rule name hides every rule
            // to its right. If the query returns no rows at all, Rows[0] throws.
            while (n < dataTableColumn && dtSheetValRecord.Rows[0][n].ToString() != "")
            {
                // Results are read from row 3 until the first empty cell or the end of the table.
                // Example: a column holding TRUE, TRUE, empty, FALSE from row 3 stops at the empty
                // cell in row 5, so the FALSE in row 6 is never read and that rule passes.
                for (int j = 3; (n < dataTableColumn && j < dataTableRow && dtSheetValRecord.Rows[j][n].ToString() != ""); j++)
                {
                    // The comparison ignores case, so true and TRUE both pass. Any other non-empty
                    // text, such as FALSE or a message, counts as a failure and becomes the
                    // Details cell of the entry, next to the rule, sheet and description from rows
                    // 0 to 2.
                    if (dtSheetValRecord.Rows[j][n].ToString().ToUpper() != "TRUE")
                    {
                        ClsErrorHandling objClsErrorHandling = new ClsErrorHandling();
                        objClsErrorHandling.PropPubStrRule = dtSheetValRecord.Rows[0][n].ToString();
                        objClsErrorHandling.PropPubStrSheet = dtSheetValRecord.Rows[1][n].ToString();
                        objClsErrorHandling.PropPubStrErrorDescr = dtSheetValRecord.Rows[2][n].ToString();
                        objClsErrorHandling.PropPubStrErrorDetails = dtSheetValRecord.Rows[j][n].ToString();
                        lstCLSerrorHandling.Add(objClsErrorHandling);
                    }
                }
                n++;
            }
            // An old key error file with the same base name is removed first, so a run that passes
            // the key check does not leave a report from an earlier failing run beside the new
            // XML.
            if (File.Exists(OutputFolderPath + "\\" + OutputFileName + "_Key_Errors.html"))
            {
                File.Delete(OutputFolderPath + "\\" + OutputFileName + "_Key_Errors.html");
            }
            // A single failed check is enough to stop generation: no XML is written and the
            // DataSet built above is discarded.
            if (lstCLSerrorHandling.Count > 0)
            {
                // Writes a four-column HTML table with one row per failed check, in the order they
                // were found: column by column, and within a column from top to bottom. The file
                // is created at the same path the delete above cleared.
                StreamWriter SWErrorOutput = new StreamWriter(OutputFolderPath + "\\" + OutputFileName + "_Key_Errors.html");
                SWErrorOutput.WriteLine("<html><table border=\"1\"><tr><th>Rule</th><th>Sheet</th><th>Error Description</th><th>Details</th></tr>");

                foreach (ClsErrorHandling oErrorHandling in lstCLSerrorHandling)
                {
                    SWErrorOutput.WriteLine("<tr><td>" + oErrorHandling.PropPubStrRule + "</td><td>" + oErrorHandling.PropPubStrSheet + "</td><td>" + oErrorHandling.PropPubStrErrorDescr + "</td><td>" + oErrorHandling.PropPubStrErrorDetails + "</td></tr>");
                }
                SWErrorOutput.WriteLine("</table></html>");
                SWErrorOutput.Close();

                string dateStamp = DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss");
                // The IsErrorBackUpEnabled setting has the form flag~subfolder, for example
                // true~Backup. The part before '~' goes through bool.Parse, which accepts true or
                // false in any case and throws on other text; a missing setting throws on the
                // Split call.
                bool isErrorBackUpEnabled = bool.Parse(System.Configuration.ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[0]);
                if (isErrorBackUpEnabled)
                {
                    // The backup folder sits inside the output folder and is created on first use;
                    // the part of the setting after '~' is its name.
                    string SubDirPath = OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1];
                    if (!System.IO.Directory.Exists(SubDirPath)) System.IO.Directory.CreateDirectory(SubDirPath);
                    string srcPath = OutputFolderPath + "\\" + OutputFileName + "_Key_Errors.html";
                    // The copy's timestamp uses dots instead of colons, since colons cannot appear
                    // in Windows file names. File.Copy is called without overwrite, so two key
                    // failures within the same second for the same copy name make the second copy
                    // throw.
                    System.IO.File.Copy(srcPath, OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + OutputXmlCopyName + "_Key_Errors_" + DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss") + ".html");
                }

                // Progress 100 with the failure status ends the run; the caller learns of the
                // failure only from this message and the HTML file.
                BGWorker.ReportProgress(100, FIUReporting.Resources.ResFrmCreateXml.KeyValFailStatus);
            }
            else
            {
                // Progress 35 marks the key check as passed; the later milestones are 70 once the
                // XML file is written and 100 at the end of the data quality step.
                BGWorker.ReportProgress(35, FIUReporting.Resources.ResFrmCreateXml.KeyValSuccessStatus);
                //Error Handling For Key validation-End

                List<DataRelation> relationList = new List<DataRelation>();
                // Relations are copied out here and removed below, then added back after every
                // table is filled, so rows can be loaded into each table on its own while the
                // tables have no links between them.
                foreach (DataRelation relation in DSSchemaReportWise.Relations)
                {
                    relationList.Add(relation);
                }

                // Removing from the last index down keeps the remaining indices valid while the
                // collection shrinks.
                for (int a = DSSchemaReportWise.Relations.Count - 1; a >= 0; a--)
                {
                    DSSchemaReportWise.Relations.RemoveAt(a);
                }

                // Every column is set to string so values read from Excel are stored without
                // conversion, whatever type the XSD declares; this runs while the tables are still
                // empty and unlinked.
                foreach (DataTable Tab in DSSchemaReportWise.Tables)
                {
                    foreach (DataColumn column in Tab.Columns)
                    {
                        try
                        {
                            //all the columns are typed as string
                            
                            column.DataType = typeof(System.String);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                // Every report except 1001 gets two extra columns on the table at index 10, the
                // eleventh table of the schema; a schema with fewer tables throws here. A
                // DataTable cannot hold two columns with the same name, so these carry distinct
                // names until the text rename further down.
                if (ReportId != "1001")
                {
                    DSSchemaReportWise.Tables[10].Columns.Add(new DataColumn("AlertIndicator2"));
                    DSSchemaReportWise.Tables[10].Columns.Add(new DataColumn("AlertIndicator3"));
                }

                // Each parent mapping names a target table, the id of an Excel query and a list of
                // child mappings, each from a query result column to a column of that table.
                var lstParentMaps = new ClsParentMappings().FunPubGetParentMappings(ReportId);
                var lstQueries = new ClsQuerries(ReportId).FunPubSelectAll();

                foreach (var objParentMapping in lstParentMaps)
                {
                    // Runs the mapping's own query against the workbook. First throws if no query
                    // has the mapping's id, so every mapping of the report needs a matching query.
                    DataTable dtOutput = new ClsCommon().FunPubDTQueryOnExcel(InputFilePath, lstQueries.First(a => a.PropPubIntQueryId == objParentMapping.PropPubIntQueryId).PropPubStrQuery);

                    foreach (DataRow drQueryResult in dtOutput.Rows)
                    {
                        // Columns the mapping does not fill may stay null until the blanking pass
                        // below; repeating this for every result row has no further effect after
                        // the first.
                        foreach (DataColumn dc in DSSchemaReportWise.Tables[objParentMapping.PropPubStrParentTag].Columns)
                        {
                            dc.AllowDBNull = true;
                        }
                        // One new row in the target table per query result row, so a query
                        // returning five rows adds five elements of that table to the XML.
                        DataRow drRow = DSSchemaReportWise.Tables[objParentMapping.PropPubStrParentTag].NewRow();
                        foreach (ClsChildMapping objChildMapping in objParentMapping.PropPubLstChildMap)
                        {

                            // The column type decides the value used for a null cell. Example: an
                            // empty Excel cell gives an empty string in a String column and 0 in a
                            // UInt64 column. Both the child column and the mapped query column
                            // must exist, or the indexers throw.
                            string strDtTypeName = DSSchemaReportWise.Tables[objParentMapping.PropPubStrParentTag].Columns[objChildMapping.PropPubStrChildTag].DataType.Name.ToUpper();

                            if (strDtTypeName == "STRING")
                            {
                                drRow[objChildMapping.PropPubStrChildTag] = drQueryResult[objChildMapping.PropPubStrMapClmn] == DBNull.Value ? string.Empty : drQueryResult[objChildMapping.PropPubStrMapClmn];
                            }
                            else if (strDtTypeName == "UINT64")
                            {
                                drRow[objChildMapping.PropPubStrChildTag] = drQueryResult[objChildMapping.PropPubStrMapClmn] == DBNull.Value ? 0 : drQueryResult[objChildMapping.PropPubStrMapClmn];
                            }
                            else
                            {
                                drRow[objChildMapping.PropPubStrChildTag] = drQueryResult[objChildMapping.PropPubStrMapClmn] == DBNull.Value ? string.Empty : drQueryResult[objChildMapping.PropPubStrMapClmn];
                            }
                        }
                        // The row is added without any parent link, since the relations are
                        // removed at this point.
                        DSSchemaReportWise.Tables[objParentMapping.PropPubStrParentTag].Rows.Add(drRow);
                    }
                }

                // Restores the relations in their original order after all rows are in, so the
                // DataSet's nesting rules apply again when it is written.
                for (int b = 0; b < relationList.Count; b++)
                {
                    DSSchemaReportWise.Relations.Add(relationList[b]);
                }

                DSSchemaReportWise.AcceptChanges();
                // Every remaining null becomes an empty string. WriteXml leaves out a column whose
                // value is DBNull, so this makes unmapped and empty fields appear as empty
                // elements, which Compare can then find and remove where the template lists them.
                foreach (DataTable Tab in DSSchemaReportWise.Tables)
                {
                    foreach (DataRow rw in Tab.Rows)
                    {
                        foreach (DataColumn column in Tab.Columns)
                        {
                            if (rw[column.ColumnName] == DBNull.Value)
                            {
                                rw[column.ColumnName] = string.Empty;
                            }
                        }
                    }
                }

                // The DataSet writes its own element order and nesting; the reorder step below
                // replaces that file before any other processing.
                DSSchemaReportWise.WriteXml(OutputFolderPath + "\\" + OutputFileName + ".xml");


                //Reorder Xml based on Dataset Column ordinal
                XDocument reorderSourceData = XDocument.Load(OutputFolderPath + "\\" + OutputFileName + ".xml");
                // Only the first child element of the written root is kept and becomes the new
                // root; First throws when the root has no child elements, as for a DataSet whose
                // tables have no rows.
                XElement extractReorderSourceData = (from xForm in reorderSourceData.Root.Elements()
                                                     select xForm).First();
                XDocument reportDocument = new XDocument();
                // Adding an element that already has a parent to another document stores a copy,
                // so the new document shares no nodes with reorderSourceData.
                reportDocument.Add(extractReorderSourceData);
                XDocument reorderedDocument = new XDocument();
                // The reordered result replaces the whole file at the same path; the element order
                // in this saved file is what every later step works on.
                reorderedDocument.Add(new ClsDataSetExt().InitXDoc(ReportId).ReorderXDocByDSOrdinal(DSSchemaReportWise, reportDocument.Root));
                reorderedDocument.Save(OutputFolderPath + "\\" + OutputFileName + ".xml");

                // The previous DQR file is removed before any check can end the run, so a run that
                // fails schema validation below does not leave an outdated DQR report beside the
                // new XML.
                if (File.Exists(OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html"))
                {
                    File.Delete(OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html");
                }

                #region Non Mandatory

                // xdoc1 is the generated report and xdoc2 the per-report NonMandate.xml template
                // whose element paths decide which empty elements may be removed.
                XmlDocument xdoc1 = new XmlDocument();
                XmlDocument xdoc2 = new XmlDocument();
                xdoc1.Load(OutputFolderPath + "\\" + OutputFileName + ".xml");
                xdoc2.Load(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + "NonMandate.xml");
                string Doc1Path = OutputFolderPath + "\\" + OutputFileName + ".xml";

                // Compare runs while the report still has no namespace, so the plain element names
                // in its XPath queries match; it saves the file as it goes, and xdoc1 holds the
                // same changes in memory.
                Compare(xdoc1, xdoc2, Doc1Path);

                // The namespace set on the root is the same one passed to ValidateXml below, so
                // the schema check sees the report in that namespace; it is stripped again right
                // after validation.
                xdoc1.DocumentElement.SetAttribute("xmlns", "http://www.tempuri.com/test_xsd.xsd");
                xdoc1.Save(Doc1Path);

                // Progress 70 reports the XML file as written, before the schema and data quality
                // checks have run.
                BGWorker.ReportProgress(70, FIUReporting.Resources.ResFrmCreateXml.XmlFileCreateSuccess);
                #endregion

                #region ReportId Restrictions

                // Runs on the raw text after all DOM processing. Replace is literal and covers the
                // whole file. Example: <AlertIndicator2>Y</AlertIndicator2> becomes
                // <AlertIndicator>Y</AlertIndicator>, and any data value containing the text
                // AlertIndicator2 changes as well. The first replacement cannot touch
                // AlertIndicator3, so the two passes do not interfere.
                if (ReportId != "1001")
                {
                    string text = System.IO.File.ReadAllText(OutputFolderPath + "\\" + OutputFileName + ".xml");
                    string strData = text.Replace("AlertIndicator2", "AlertIndicator");
                    System.IO.File.WriteAllText(OutputFolderPath + "\\" + OutputFileName + ".xml", strData);
                    text = System.IO.File.ReadAllText(OutputFolderPath + "\\" + OutputFileName + ".xml");
                    strData = text.Replace("AlertIndicator3", "AlertIndicator");
                    System.IO.File.WriteAllText(OutputFolderPath + "\\" + OutputFileName + ".xml", strData);
                }
                #endregion Report ID Restrictions



                ClsValidateXml ValXml = new ClsValidateXml();

                // Schema validation uses the same XSD that shaped the DataSet and gets the
                // BackgroundWorker and names it needs for its own reporting; only its boolean
                // result is used in this method.
                bool isSchemaValid = ValXml.ValidateXml(OutputFolderPath, OutputFileName + ".xml", strFilePath, "http://www.tempuri.com/test_xsd.xsd", BGWorker, OutputXmlCopyName, InputFilePath, ReportId);

                //Remove the namespace
                XDocument withoutNamespace = RemoveNamespace(XDocument.Load(OutputFolderPath + "\\" + OutputFileName + ".xml"));
                // The namespace-free copy is saved over the report before the validity check
                // below, so the file left in the output folder has no namespace whether or not
                // validation passed, and the XSLT reads plain element names.
                withoutNamespace.Save(OutputFolderPath + "\\" + OutputFileName + ".xml");

                // A schema failure ends the run without the data quality check; this method sends
                // no further progress on this path.
                if (!isSchemaValid)
                {
                    return;
                }

                // Helper.xml in the report folder gets its Today element set to the current date
                // in yyyy-MM-dd form and is saved back before the XSLT runs. Its root must have a
                // Today child, or Element returns null and the call throws.
                string strHelper = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + "Helper.xml";

                XDocument load = XDocument.Load(strHelper);
                load.Root.Element("Today").SetValue(DateTime.Now.ToString("yyyy-MM-dd"));
                load.Save(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + "Helper.xml");


                //Validating through xslt

                string strXmlFilePath = OutputFolderPath + "\\" + OutputFileName + ".xml";

                // The XSLT comes from the same report folder; its HTML output goes to the DQR file
                // name built from the base name.
                string strXSLTFilePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + ReportId + "\\" + XSLTFile;
                FunPriDQRValidation(strXmlFilePath, strXSLTFilePath, OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html");

                // One timestamp serves both the backup copy below and the Get*DqrExcel methods,
                // which replace that exact backup with the rewritten report in their finally
                // blocks.
                string errorFilesNamewithDate = DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss");

                string readContentsToCheckIfError = File.ReadAllText(OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html");

                // The report counts as error-free only when it is exactly the XML declaration plus
                // the header row with no data rows. This holds after any zero bytes are removed
                // and the text is trimmed. Any change to the header markup, encoding or spacing
                // that the XSLT emits makes every run land in the error branch.
                if (readContentsToCheckIfError.Replace("\0", "").Trim() == "<?xml version=\"1.0\" encoding=\"utf-8\"?><table border=\"1\"><tr><th>Severity</th><th>Type</th><th>Description</th><th>Position</th></tr></table>")
                {
                    // A clean report is deleted, so a DQR file exists after the run only when
                    // there are errors.
                    File.Delete(OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html");
                    BGWorker.ReportProgress(100, FIUReporting.Resources.ResFrmCreateXml.DataQualityValSuccessStatus);

                    // Both outcomes show the same message box; the progress status sent just
                    // before is what tells success and failure apart.
                    MessageBox.Show(FIUReporting.Resources.ResFrmCreateXml.HashXmlFileCreateSuccess);
                }
                else
                {
                    // The backup made here is the raw XSLT output; the Get*DqrExcel method called
                    // next deletes it and copies in the rewritten report under the same name.
                    bool isErrorBackUpEnabled = bool.Parse(System.Configuration.ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[0]);
                    if (isErrorBackUpEnabled)
                    {
                        string SubDirPath = OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1];
                        if (!System.IO.Directory.Exists(SubDirPath)) System.IO.Directory.CreateDirectory(SubDirPath);
                        string srcPath = OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html";
                        System.IO.File.Copy(srcPath, OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + OutputXmlCopyName + "_DQR_Errors_" + errorFilesNamewithDate + ".html");
                    }
                    //To Get excel with Error sent by FIU
                    if (ReportId == "1001")
                    {
                        //Added special for CTR
                        GetCcrDqrExcel(OutputFolderPath + "\\" + OutputFileName + ".xml", OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html", InputFilePath, OutputFolderPath, OutputXmlCopyName, errorFilesNamewithDate);
                    }
                    else
                    {
                        
                        // Every report other than 1001 uses the ARF client sheets; report 1001
                        // goes through GetCcrDqrExcel with its CRF sheets instead. Either call
                        // rewrites the DQR file in place and shows any exception from its Excel
                        // work in a message box rather than throwing it.
                        GetDqrExcel(OutputFolderPath + "\\" + OutputFileName + ".xml", OutputFolderPath + "\\" + OutputFileName + "_DQR_Errors.html", InputFilePath, OutputFolderPath, OutputXmlCopyName, errorFilesNamewithDate);
                    }


                   

                    // Progress 100 with the failure status comes only after the error report has
                    // been rewritten.
                    BGWorker.ReportProgress(100, FIUReporting.Resources.ResFrmCreateXml.DataQualityValFailStatus);
                    MessageBox.Show(FIUReporting.Resources.ResFrmCreateXml.HashXmlFileCreateSuccess);
                }


              
            }
         
        }
        }

        //Method is used to Load data into a table based on the sheet generated for error
        private DataTable ErrorDataTable(Workbook book)
        {
            // Six text columns named A to F mirror columns A to F of the error sheet, so
            // ErrorFileGenDQR can read them by position.
            DataTable outputTable = new DataTable();
            outputTable.Columns.Add("A");
            outputTable.Columns.Add("B");
            outputTable.Columns.Add("C");
            outputTable.Columns.Add("D");
            outputTable.Columns.Add("E");
            outputTable.Columns.Add("F");

            DataRow row;
            // Excel names the single sheet of an opened HTML file after the file name, cut to its
            // 31-character sheet name limit, which turns the temporary file name into this sheet
            // name.
            Worksheet sheet = book.Sheets["New Microsoft Office Excel 97-2"] as Worksheet;
            // Rows are read from row 2 until the first empty cell in column A, up to row 1000.
            // Every cell from B to C of such a row must hold a value, since Value2.ToString is
            // called on each; empty cells in D to F, left by an unmapped row, give empty strings.
            for (int i = 2; i <= 1000; i++)
            {
                Range x = (Range)sheet.Cells[i, "A"];
                if (x.Value2 != null)
                {
                    row = outputTable.NewRow();
                    row["A"] = x.Value2.ToString();

                    Range y = (Range)sheet.Cells[i, "B"];
                    row["B"] = y.Value2.ToString();
                    Range z = (Range)sheet.Cells[i, "C"];
                    row["C"] = z.Value2.ToString();
                    Range a = (Range)sheet.Cells[i, "D"];
                    row["D"] = Convert.ToString(a.Value2);
                    Range b = (Range)sheet.Cells[i, "E"];
                    row["E"] = Convert.ToString(b.Value2);
                    Range c = (Range)sheet.Cells[i, "F"];
                    row["F"] = Convert.ToString(c.Value2);

                    outputTable.Rows.Add(row);
                }
                else
                {
                    break;
                }
            }
            // Rows come back in sheet order; the table is empty when column A of row 2 is already
            // empty.
            return outputTable;
        }

        //Method is used to generate error in the Html file
        private void ErrorFileGenDQR(string TempExcelPath, string OriginalFileNm, Workbook book)
        {
            // Reads the error workbook after the mapping loop has rewritten columns D to F, so the
            // table carries severity, type and description in A to C and the client sheet, tag
            // with column letter, and row in D to F.
            DataTable dtErrors = ErrorDataTable(book);

            // Overwrites the DQR report in place; the copy Excel opened is a separate file, so the
            // workbook stays readable while this one is written.
            StreamWriter streamWriter = new StreamWriter(OriginalFileNm);

            streamWriter.WriteLine("<html><table border=\"1\"><tr><th>Sr.No.</th><th>Severity</th><th>Type</th><th>Description</th><th>Sheet Name</th><th>ColumnName</th><th>RowIndex</th></tr>");

            // Serial numbers start at 1 and follow sheet order, so they give the error's place in
            // the list rather than any row number.
            int sno = 1;
            foreach (DataRow oErrorHandling in dtErrors.Rows)
            {
                // Cell values are written as read, in the header order Severity, Type,
                // Description, Sheet Name, ColumnName, RowIndex, matching table columns A to F.
                streamWriter.WriteLine("<tr><td>" + sno + "</td><td>" + oErrorHandling[dtErrors.Columns[0]].ToString() + "</td><td>" + oErrorHandling[dtErrors.Columns[1]].ToString() + "</td><td>" + oErrorHandling[dtErrors.Columns[2]].ToString() + "</td><td>" + oErrorHandling[dtErrors.Columns[3]].ToString() + "</td><td>" + oErrorHandling[dtErrors.Columns[4]].ToString() + "</td><td>" + oErrorHandling[dtErrors.Columns[5]].ToString() + "</td></tr>");
                sno = sno + 1;

            }
            streamWriter.WriteLine("</table></html>");
            streamWriter.Close();
        }


        //generates the excel having the errors of the uploaded file
        private void GetDqrExcel(string xmlFilePath, string OriginalFileNm, string ClientExcel, string OutputFolderPath, string outcpy, string timestmp)
        {
            // Name for the saved error workbook; it and the two working copies below sit in the
            // output folder and are deleted in the finally block.
            String errorexcel = OutputFolderPath + "\\DQRErrorExcel" + DateTime.Now.ToString("dd_MM-yy_hh_mm_ss") + ".xls";
            string fileTimeStamp = DateTime.Now.ToString("dd_MM-yy_hh_mm_ss");
            // The DQR HTML is copied under an .xls name so Excel opens it as a workbook; the sheet
            // name looked up below comes from this file name.
            string TempExcelPath = OutputFolderPath + "\\New Microsoft Office Excel 97-2003 Worksheet" + fileTimeStamp + ".xls";

            //Read contents of output html file
            var xmlDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            // The XSLT output starts with an XML declaration; it is removed from the DQR file
            // itself before the copy is made, so both the workbook copy and the final report start
            // with the table markup.
            var text = File.ReadAllText(OriginalFileNm);

            //Replace contents of output html file and write to another copy of output html file
            var output = text.Replace(xmlDeclaration, "");
            File.WriteAllText(OriginalFileNm, output);


            //Copy the input excel file sent by client for maintaining copy


            string InputClientExcel = OutputFolderPath + "\\InputClientExcelCpy" + DateTime.Now.ToString("dd_MM_yy_hh_mm_ss") + ".xls";

            // Overwrite is allowed for the temporary workbook copy. Both copies are made before
            // the try block, so a failing copy throws straight out of this method and no cleanup
            // below runs.
            File.Copy(OriginalFileNm, TempExcelPath, true);
            // The client workbook is copied and only the copy is opened, so the client's own file
            // is never opened by Excel here. Without overwrite, an existing copy with the same
            // timestamp name makes this throw.
            File.Copy(ClientExcel, InputClientExcel);

            string reportSerialNum = "";

            // All COM references are declared before the try block so the finally block can
            // release whatever was created before an exception.
            Microsoft.Office.Interop.Excel.ApplicationClass eobj = null;
            Microsoft.Office.Interop.Excel.ApplicationClass eClient = null;
            Microsoft.Office.Interop.Excel.Workbook book = null;
            Microsoft.Office.Interop.Excel.Workbook bookClient = null;
            Microsoft.Office.Interop.Excel.Worksheet sheet = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFTRN = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFINP = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFACC = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFBRC = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFLPE = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFRPT = null;
            Microsoft.Office.Interop.Excel.Range range = null;
            Microsoft.Office.Interop.Excel.Range range1 = null;
            Microsoft.Office.Interop.Excel.Range x = null;
            Microsoft.Office.Interop.Excel.Range y = null;
            Microsoft.Office.Interop.Excel.Range z = null;
            try
            {
                // Two separate Excel instances are started, one for the error workbook and one for
                // the client copy; ExcelKiller later ends both by process id.
                eobj = new Microsoft.Office.Interop.Excel.ApplicationClass();
                book = eobj.Workbooks.Open(TempExcelPath, 0, false, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);
                // Auto-recover is turned off for the error workbook, which is saved again after
                // each mapped row.
                book.EnableAutoRecover = false;
                eClient = new Microsoft.Office.Interop.Excel.ApplicationClass();
                bookClient = eClient.Workbooks.Open(InputClientExcel, 0, false, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);
                // The client sheets are looked up by name; a workbook lacking one of these six
                // sheets makes the lookup fail, and the catch below shows the exception and skips
                // the rewrite.
                sheetARFTRN = bookClient.Sheets["ARFTRN"] as Worksheet;
                sheetARFINP = bookClient.Sheets["ARFINP"] as Worksheet;
                sheetARFACC = bookClient.Sheets["ARFACC"] as Worksheet;
                sheetARFBRC = bookClient.Sheets["ARFBRC"] as Worksheet;
                sheetARFLPE = bookClient.Sheets["ARFLPE"] as Worksheet;
                sheetARFRPT = bookClient.Sheets["ARFRPT"] as Worksheet;

                // The error sheet holds one DQR error per row from row 2, with the XSLT's position
                // text in column D; columns E and F start empty and receive the column label and
                // row number.
                sheet = book.Sheets["New Microsoft Office Excel 97-2"] as Worksheet;
                // Rows are processed from 2 up to 1000, and the loop stops at the first row whose
                // column D is empty, so at most 999 errors are mapped.
                for (int i = 2; i <= 1000; i++)
                {
                    // For each row, x ends up holding the client sheet name, z the tag with its
                    // column letter and y the client row number; x overwrites the position text in
                    // D once the line number has been read from it.
                    x = (Range)sheet.Cells[i, "D"];
                    y = (Range)sheet.Cells[i, "F"];


                    if (x.Value2 != null)
                    {

                        //Start:Converts line number from xml to its corresponding xml tag
                        // The XML line is the text after the first ':' up to the next space; for a
                        // position of the form "a:57 b" it is 57. Position text without ':' makes
                        // the index throw, which ends the whole loop in the catch below.
                        string ActualLineNumber = x.Value2.ToString().Split(':')[1].Split(' ')[0];

                        z = (Range)sheet.Cells[i, "E"];

                        // The report is reloaded with line numbers for every error row. It was
                        // last saved through XDocument, which indents by default, so each element
                        // normally starts on its own line and a line number identifies one
                        // element.
                        XDocument load = XDocument.Load(xmlFilePath, LoadOptions.SetLineInfo);
                        IEnumerable<XElement> query = from element in load.Descendants()
                                                      let lineInfo = (IXmlLineInfo)element
                                                      where lineInfo.LineNumber == int.Parse(ActualLineNumber)
                                                      select element;
                        // Only a line on which exactly one element starts is mapped. Otherwise D
                        // keeps the position text and E and F stay as they were, which is what the
                        // HTML then shows for that error.
                        if (query.Count() == 1)
                        {
                            // Elements without child elements are mapped by their own or their
                            // parent's name below; elements with children, such as whole records,
                            // go to the branch that reads the error description instead.
                            if (query.ElementAt(0).Elements().Count() < 1)
                            {
                                // Batch header fields map to fixed cells in column F of the ARFBAT
                                // sheet. Example: an error on ReportType sets D to ARFBAT, E to
                                // ReportType(F) and F to 2. These row numbers are constants, not
                                // looked up in the client workbook. ReportFormatType,
                                // GenerationUtilityVersion and DataSource have no cell, so their
                                // rows keep the position text in D.
                                if (query.ElementAt(0).Name.LocalName == "ReportType")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "ReportType(F)";
                                    y.Value2 = "2";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReportFormatType")
                                {
                                    //not mapped to a cell
                                }
                                else if (query.ElementAt(0).Name.LocalName == "DataStructureVersion")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "DataStructureVersion(F)";
                                    y.Value2 = "3";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "GenerationUtilityVersion")
                                {
                                    //not mapped to a cell
                                }
                                else if (query.ElementAt(0).Name.LocalName == "DataSource")
                                {
                                    //not mapped to a cell
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReportingEntityName")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "ReportingEntityName(F)";
                                    y.Value2 = "4";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReportingEntityCategory")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "ReportingEntityCategory(F)";
                                    y.Value2 = "5";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "RERegistrationNumber")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "RERegistrationNumber(F)";
                                    y.Value2 = "6";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "FIUREID")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "FIUREID(F)";
                                    y.Value2 = "7";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "POName")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "POName(F)";
                                    y.Value2 = "8";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "PODesignation")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "PODesignation(F)";
                                    y.Value2 = "9";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "BatchNumber")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "BatchNumber(F)";
                                    y.Value2 = "19";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "BatchDate")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "BatchDate(F)";
                                    y.Value2 = "20";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "MonthOfReport")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "MonthOfReport(F)";
                                    y.Value2 = "21";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "YearOfReport")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "YearOfReport(F)";
                                    y.Value2 = "22";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "OperationalMode")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "OperationalMode(F)";
                                    y.Value2 = "23";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "BatchType")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "BatchType(F)";
                                    y.Value2 = "24";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "OriginalBatchID")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "OriginalBatchID(F)";
                                    y.Value2 = "25";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReasonOfRevision")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "ReasonOfRevision(F)";
                                    y.Value2 = "26";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "POEmail")
                                {
                                    x.Value2 = "ARFBAT";
                                    z.Value2 = "POEmail(F)";
                                    y.Value2 = "18";
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "POPhone")
                                {
                                    // Phone fields are matched by parent name; within POPhone,
                                    // Telephone, Mobile and Fax go to rows 15 to 17 of ARFBAT, and
                                    // any other child leaves the cells unchanged.
                                    if (query.ElementAt(0).Name.LocalName == "Telephone")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "Telephone(F)";
                                        y.Value2 = "15";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "Mobile")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "Mobile(F)";
                                        y.Value2 = "16";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "Fax")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "Fax(F)";
                                        y.Value2 = "17";
                                    }
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "POAddress")
                                {
                                    // Address fields under POAddress go to rows 10 to 14 in column
                                    // F of ARFBAT; any other child leaves the cells unchanged.
                                    if (query.ElementAt(0).Name.LocalName == "Address")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "Address(F)";
                                        y.Value2 = "10";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "City")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "City(F)";
                                        y.Value2 = "11";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "StateCode")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "StateCode(F)";
                                        y.Value2 = "12";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "PinCode")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "PinCode(F)";
                                        y.Value2 = "13";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "CountryCode")
                                    {
                                        x.Value2 = "ARFBAT";
                                        z.Value2 = "CountryCode(F)";
                                        y.Value2 = "14";
                                    }

                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "Report")
                                {

                                    // For a field directly under Report, the report's
                                    // ReportSerialNum sibling identifies the client row.
                                    // reportSerialNum is declared for the whole method, so when a
                                    // Report has no ReportSerialNum, the value kept from an
                                    // earlier error row is searched for instead.
                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "ReportSerialNum")
                                        {
                                            reportSerialNum = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    // Data rows in the client sheets start at row 6, and the
                                    // search stops at row 1000. When no trimmed cell in column B
                                    // equals the serial number, rowNumber stays empty, and so does
                                    // column F. Duplicate serial numbers resolve to the first row.
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFRPT.Cells[m, "B"];

                                        if (range.Value2 != null)
                                        {
                                            if (reportSerialNum == range.Value2.ToString().Trim())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFRPT";
                                    // The column letter comes from the ARFRPT column mapping file.
                                    // Example: if that file maps the tag to N, column E becomes
                                    // the tag name followed by (N); a tag the file does not list
                                    // gives empty parentheses.
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFRPT.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "SuspicionDetails")
                                {
                                    // Fields inside SuspicionDetails take the serial number from
                                    // the enclosing report element one level further up, and are
                                    // then placed the same way as direct report fields.
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "ReportSerialNum")
                                        {
                                            reportSerialNum = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFRPT.Cells[m, "B"];

                                        if (range.Value2 != null)
                                        {
                                            if (reportSerialNum == range.Value2.ToString().Trim())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFRPT";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFRPT.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "AccountDetails")
                                {
                                    // Account fields find their row through the AccountNumber
                                    // sibling, compared after trimming with column D of ARFACC
                                    // from row 6 to 1000; without a match F stays empty.
                                    string valueAccount = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "AccountNumber")
                                        {
                                            valueAccount = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFACC.Cells[m, "D"];
                                        if (range.Value2 != null)
                                        {
                                            if (valueAccount == range.Value2.ToString().Trim())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    //to extract the description from the cell C of the error sheet
                                    range1 = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[i, "C"];
                                    // The description in column C is read with ToString, so an
                                    // empty description cell throws and the catch ends the whole
                                    // loop.
                                    string DescriptionVal = (range1.Value2).ToString().Trim();
                                    //use the cumulative turnover tag named in the error description, if any
                                    string xelementName = getTagName(DescriptionVal, query.ElementAt(0).Name.LocalName.ToString());
                                    x.Value2 = "ARFACC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFACC.xml", xelementName);
                                    z.Value2 = xelementName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "Branch")
                                {
                                    // Branch fields use the BranchRefNum sibling and column C of
                                    // ARFBRC. Unlike the report and account searches, the cell
                                    // text is not trimmed, so a trailing space in the client cell
                                    // prevents a match and F is left empty.
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "BranchDetails")
                                {
                                    // In BranchDetails the BranchRefNum sits one level up, under
                                    // the branch element; the search and column lookup are the
                                    // same as for direct branch fields.
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "BranchAddress")
                                {
                                    // BranchAddress is nested two levels below the element that
                                    // carries BranchRefNum, hence the three Parent steps before
                                    // the search in column C of ARFBRC.
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "BranchPhone")
                                {
                                    // BranchPhone uses the same three-level climb and the same
                                    // ARFBRC search as BranchAddress.
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "Transaction")
                                {
                                    // Transaction fields use the TransactionID sibling and column
                                    // F of ARFTRN. counterS records whether a TransactionID was
                                    // found at all; without one, F gets six spaces instead of a
                                    // row number.
                                    string transactionIDValueS = "";
                                    int counterS = 0;
                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "TransactionID")
                                        {
                                            transactionIDValueS = ele.Value.ToString();
                                            counterS++;
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFTRN.Cells[m, "F"];
                                        if (range.Value2 != null)
                                        {
                                            if (transactionIDValueS == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFTRN";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFTRN.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    if (counterS == 0)
                                    {
                                        y.Value2 = "      ";//for other transaction types having batch details in error files
                                    }
                                    else
                                    {
                                        y.Value2 = rowNumber;
                                    }
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "ProductTransaction")
                                {
                                    // ProductTransaction fields take the TransactionID from the
                                    // enclosing element one level up and otherwise follow the
                                    // transaction rule, including the six-space row when no
                                    // TransactionID exists.
                                    string transactionIDValueS = "";
                                    int counterS = 0;
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "TransactionID")
                                        {
                                            transactionIDValueS = ele.Value.ToString();
                                            counterS++;
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFTRN.Cells[m, "F"];
                                        if (range.Value2 != null)
                                        {
                                            if (transactionIDValueS == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "ARFTRN";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFTRN.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    if (counterS == 0)
                                    {
                                        y.Value2 = "      ";//for other transaction types having batch details in error files
                                    }
                                    else
                                    {
                                        y.Value2 = rowNumber;
                                    }
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "PersonDetails")
                                {
                                    // For person fields, the PersonDetails element is scanned for
                                    // PersonName and for LegalPerson and Individual children.
                                    // Individual takes priority when both occur, and with neither
                                    // the cells stay unchanged. The name is matched exactly
                                    // against column E of ARFINP or ARFLPE.
                                    string personNameValue = "";
                                    int counterLP = 0;
                                    int counterIndv = 0;
                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "PersonName")
                                        {
                                            personNameValue = ele.Value.ToString();
                                        }
                                        else if (ele.Name.LocalName == "LegalPerson")
                                        {
                                            counterLP++;
                                        }
                                        else if (ele.Name.LocalName == "Individual")
                                        {
                                            counterIndv++;
                                        }
                                    }
                                    if (counterIndv > 0)
                                    {
                                        string rowNumber = "";
                                        //INDIVIDUAL
                                        for (int m = 6; m <= 1000; m++)
                                        {
                                            range = (Microsoft.Office.Interop.Excel.Range)sheetARFINP.Cells[m, "E"];
                                            if (range.Value2 != null)
                                            {
                                                if (personNameValue == range.Value2.ToString())
                                                {
                                                    rowNumber = m.ToString();
                                                    break;
                                                }
                                            }
                                        }

                                        x.Value2 = "ARFINP";

                                        string columnLetter = "";

                                        if (query.ElementAt(0).Parent.Name.LocalName == "CommunicationAddress" || query.ElementAt(0).Parent.Name.LocalName == "SecondAddress")
                                        {
                                            columnLetter = getAddressInpLpe(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", query.ElementAt(0).Name.LocalName.ToString(), query.ElementAt(0).Parent.Name.LocalName.ToString());
                                        }
                                        else
                                        {
                                            columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", query.ElementAt(0).Name.LocalName.ToString());
                                        }
                                        z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                        y.Value2 = rowNumber;
                                    }
                                    else if (counterLP > 0)
                                    {
                                        string rowNumber = "";
                                        //LEGAL PERSON
                                        for (int m = 6; m <= 1000; m++)
                                        {
                                            range = (Microsoft.Office.Interop.Excel.Range)sheetARFLPE.Cells[m, "E"];
                                            if (range.Value2 != null)
                                            {
                                                if (personNameValue == range.Value2.ToString())
                                                {
                                                    rowNumber = m.ToString();
                                                    break;
                                                }
                                            }
                                        }

                                        x.Value2 = "ARFLPE";

                                        string columnLetter = "";
                                        if (query.ElementAt(0).Parent.Name.LocalName == "CommunicationAddress" || query.ElementAt(0).Parent.Name.LocalName == "SecondAddress")
                                        {
                                            columnLetter = getAddressInpLpe(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", query.ElementAt(0).Name.LocalName.ToString(), query.ElementAt(0).Parent.Name.LocalName.ToString());
                                        }
                                        else
                                        {
                                            columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", query.ElementAt(0).Name.LocalName.ToString());
                                        }
                                        z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                        y.Value2 = rowNumber;
                                    }
                                }
                                else if (query.ElementAt(0).Parent.Parent.Name.LocalName == "PersonDetails")
                                {
                                    // Fields two levels below PersonDetails, for example inside
                                    // CommunicationAddress or SecondAddress, follow the same
                                    // person lookup. For those two address blocks the column
                                    // letter comes from the nested block of the mapping file via
                                    // getAddressInpLpe, since the same tag can have a different
                                    // column in each address.
                                    string personNameValue = "";
                                    int counterLP = 0;
                                    int counterIndv = 0;
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "PersonName")
                                        {
                                            personNameValue = ele.Value.ToString();
                                        }
                                        else if (ele.Name.LocalName == "LegalPerson")
                                        {
                                            counterLP++;
                                        }
                                        else if (ele.Name.LocalName == "Individual")
                                        {
                                            counterIndv++;
                                        }
                                    }
                                    if (counterIndv > 0)
                                    {
                                        string rowNumber = "";
                                        //INDIVIDUAL
                                        for (int m = 6; m <= 1000; m++)
                                        {
                                            range = (Microsoft.Office.Interop.Excel.Range)sheetARFINP.Cells[m, "E"];
                                            if (range.Value2 != null)
                                            {
                                                if (personNameValue == range.Value2.ToString())
                                                {
                                                    rowNumber = m.ToString();
                                                    break;
                                                }
                                            }
                                        }

                                        x.Value2 = "ARFINP";

                                        string columnLetter = "";
                                        if (query.ElementAt(0).Parent.Name.LocalName == "CommunicationAddress" || query.ElementAt(0).Parent.Name.LocalName == "SecondAddress")
                                        {
                                            columnLetter = getAddressInpLpe(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", query.ElementAt(0).Name.LocalName.ToString(), query.ElementAt(0).Parent.Name.LocalName.ToString());
                                        }
                                        else
                                        {
                                            columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", query.ElementAt(0).Name.LocalName.ToString());
                                        }
                                        z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                        y.Value2 = rowNumber;
                                    }
                                    else if (counterLP > 0)
                                    {
                                        string rowNumber = "";
                                        //LEGAL PERSON
                                        for (int m = 6; m <= 1000; m++)
                                        {
                                            range = (Microsoft.Office.Interop.Excel.Range)sheetARFLPE.Cells[m, "E"];
                                            if (range.Value2 != null)
                                            {
                                                if (personNameValue == range.Value2.ToString())
                                                {
                                                    rowNumber = m.ToString();
                                                    break;
                                                }
                                            }
                                        }

                                        x.Value2 = "ARFLPE";
                                        string columnLetter = "";

                                        if (query.ElementAt(0).Parent.Name.LocalName == "CommunicationAddress" || query.ElementAt(0).Parent.Name.LocalName == "SecondAddress")
                                        {
                                            columnLetter = getAddressInpLpe(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", query.ElementAt(0).Name.LocalName.ToString(), query.ElementAt(0).Parent.Name.LocalName.ToString());
                                        }
                                        else
                                        {
                                            columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", query.ElementAt(0).Name.LocalName.ToString());
                                        }
                                        z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                        y.Value2 = rowNumber;
                                    }
                                }
                                // The workbook is saved after each mapped row. After the first
                                // SaveAs the workbook already is the errorexcel file, so each
                                // later save targets its own name; turning off alerts keeps Excel
                                // from asking to replace it.
                                eobj.DisplayAlerts = false;
                                book.SaveAs(errorexcel, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing);
                            }
                            else
                            {
                                // Elements with children are mapped from the description in column
                                // C. The text after the last '#' is compared word for word with
                                // known messages, and the text before the first '#' minus its
                                // first seven characters is the key searched in the client sheet.
                                // Example: a first part abcdefgK1 gives K1. A first part shorter
                                // than seven characters throws, ending the loop in the catch.
                                range1 = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[i, "C"];
                                var description = range1.Value2.ToString().Trim();//DQR/KVR error in DESCRIPTION COLUMN OF THE ERROR FILE

                                string[] descriptionParts = description.Split('#');
                                string message = descriptionParts.Last().Trim();
                                // The legal person relation rule points at column G of ARFLPE in
                                // the row whose column D equals the key, or at an empty row when
                                // none matches.
                                if (message == "For every legal person with Relation flag as 'A' there should be at least one individual person record with Relation flag as 'B'(Authorised signatory)")
                                {
                                    string prefix = descriptionParts.First().Trim();
                                    //Replacing the error file description with the actual name associated in excel template to arrive at the row no. and cell no.
                                    string PersonNameValue = prefix.Substring(7);
                                    x.Value2 = "ARFLPE";

                                    string rowNumber = "";

                                    for (int f = 6; f <= 1000; f++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFLPE.Cells[f, "D"];
                                        if (range.Value2 != null)
                                        {
                                            if (PersonNameValue == range.Value2.ToString())
                                            {
                                                rowNumber = f.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    z.Value2 = "RelationFlag(G)";
                                    y.Value2 = rowNumber;
                                }
                                else if (message == "Account should have at least one account holder")
                                {
                                    // The account holder rule looks for the key in column D of
                                    // ARFINP first and falls back to ARFLPE only when no
                                    // individual row matched; in both cases the column shown is G.
                                    string prefix = descriptionParts.First().Trim();
                                    //Replacing the error file description with the actual name associated in excel template to arrive at the row no. and cell no.
                                    string PersonNameValue = prefix.Substring(7);
                                    string inpRowNumber = "";
                                    string rowNumber = "";

                                    for (int f = 6; f <= 1000; f++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFINP.Cells[f, "D"];
                                        if (range.Value2 != null)
                                        {
                                            if (PersonNameValue == range.Value2.ToString())
                                            {
                                                inpRowNumber = f.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    if (inpRowNumber == "")
                                    {
                                        for (int f = 6; f <= 1000; f++)
                                        {
                                            range = (Microsoft.Office.Interop.Excel.Range)sheetARFLPE.Cells[f, "D"];
                                            if (range.Value2 != null)
                                            {
                                                if (PersonNameValue == range.Value2.ToString())
                                                {
                                                    rowNumber = f.ToString();
                                                    break;
                                                }
                                            }
                                        }

                                        x.Value2 = "ARFLPE";
                                        z.Value2 = "RelationFlag(G)";
                                        y.Value2 = rowNumber;
                                    }
                                    else
                                    {
                                        x.Value2 = "ARFINP";
                                        z.Value2 = "RelationFlag(G)";
                                        y.Value2 = inpRowNumber;
                                    }
                                }
                                else if (message == "Transaction amount with DebitCredit flag set as C should be less than or equal to CumulativeCreditTurnover" ||
                                    message == "Transaction amount with DebitCredit flag set as D should be less than or equal to CumulativeDebitTurnover" ||
                                    message == "Cash transaction amount with DebitCredit flag set as C should be less than or equal to CumulativeCashDepositTurnover" ||
                                    message == "Cash transaction amount with DebitCredit flag set as D should be less than or equal to CumulativeCashWithdrawalTurnover")
                                {
                                    // The four turnover rules each fix a column from K to N and
                                    // point at the account row in ARFACC, found by an exact,
                                    // untrimmed match of the key against column D.
                                    string xeleName = "";
                                    if (message == "Transaction amount with DebitCredit flag set as C should be less than or equal to CumulativeCreditTurnover")
                                    {
                                        xeleName = "CumulativeCreditTurnover(K)";
                                    }
                                    else if (message == "Transaction amount with DebitCredit flag set as D should be less than or equal to CumulativeDebitTurnover")
                                    {
                                        xeleName = "CumulativeDebitTurnover(L)";
                                    }

                                    else if (message == "Cash transaction amount with DebitCredit flag set as C should be less than or equal to CumulativeCashDepositTurnover")
                                    {
                                        xeleName = "CumulativeCashDepositTurnover(M)";
                                    }
                                    else if (message == "Cash transaction amount with DebitCredit flag set as D should be less than or equal to CumulativeCashWithdrawalTurnover")
                                    {
                                        xeleName = "CumulativeCashWithdrawalTurnover(N)";
                                    }

                                    string prefix = descriptionParts.First().Trim();
                                    //Replacing the error file description with the actual name associated in excel template to arrive at the row no. and cell no.
                                    String AccountValue = prefix.Substring(7);
                                    x.Value2 = "ARFACC";


                                    string rowNumber = "";

                                    for (int f = 6; f <= 1000; f++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFACC.Cells[f, "D"];
                                        if (range.Value2 != null)
                                        {
                                            if (AccountValue == range.Value2.ToString())
                                            {
                                                rowNumber = f.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    z.Value2 = xeleName;
                                    y.Value2 = rowNumber;
                                }
                                else
                                {
                                    // Any other message clears D to F, so the HTML shows that
                                    // error with empty sheet, column and row; an unmatched line
                                    // number, by contrast, keeps the position text.
                                    x.Value2 = "";
                                    z.Value2 = "";
                                    y.Value2 = "";
                                }
                                eobj.DisplayAlerts = false;
                                book.SaveAs(errorexcel, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing);
                            }
                        }



                    }
                    else
                    {
                        // An empty position cell ends the scan; rows below it are not read even if
                        // they hold errors.
                        break;
                    }

                }

                // Reached only when the loop finishes; after an exception the DQR file keeps the
                // XSLT output minus its XML declaration.
                ErrorFileGenDQR(errorexcel, OriginalFileNm, book);
            }
            catch (Exception ex)
            {
                // The exception is shown rather than thrown, so FunPubGenerateXml continues and
                // still reports the data quality failure.
                MessageBox.Show(ex.ToString());
            }


            finally
            {
                // Both Excel instances are ended by killing their processes, not by closing the
                // workbooks, so nothing is saved back. This must come before the temporary files
                // below are deleted, since Excel holds them open. If only the first instance was
                // created, it is quit.
                if (eobj != null && eClient != null)
                {
                    ExcelKiller(eobj, eClient);
                }
                else if (eobj != null)
                    eobj.Quit();
                // Each range and sheet reference held in a local is released after the processes
                // have been ended; range and range1 hold only the last cell assigned to them.
                if (x != null)
                {
                    Marshal.ReleaseComObject(x);
                }
                if (z != null)
                {
                    Marshal.ReleaseComObject(z);
                }
                if (y != null)
                {
                    Marshal.ReleaseComObject(y);
                }
                if (range1 != null)
                {
                    Marshal.ReleaseComObject(range1);
                }
                if (range != null)
                {
                    Marshal.ReleaseComObject(range);
                }
                if (sheetARFTRN != null)
                {
                    Marshal.ReleaseComObject(sheetARFTRN);
                }
                if (sheetARFINP != null)
                {
                    Marshal.ReleaseComObject(sheetARFINP);
                }
                if (sheetARFACC != null)
                {
                    Marshal.ReleaseComObject(sheetARFACC);
                }
                if (sheetARFBRC != null)
                {
                    Marshal.ReleaseComObject(sheetARFBRC);
                }
                if (sheetARFLPE != null)
                {
                    Marshal.ReleaseComObject(sheetARFLPE);
                }
                if (sheetARFRPT != null)
                {
                    Marshal.ReleaseComObject(sheetARFRPT);
                }
                if (sheet != null)
                {
                    Marshal.ReleaseComObject(sheet);
                }

                GC.Collect();
                for (int j = 0; j <= 30; j++)
                {
                    GC.Collect();
                }
                // Deleting the three working files works only once Excel no longer holds them
                // open, which is why this follows the process kill.
                if (System.IO.File.Exists(errorexcel))
                {
                    System.IO.File.Delete(errorexcel);
                }
                if (System.IO.File.Exists(TempExcelPath))
                {
                    System.IO.File.Delete(TempExcelPath);
                }
                if (System.IO.File.Exists(InputClientExcel))
                {
                    System.IO.File.Delete(InputClientExcel);
                }

                // When backups are enabled, the backup made by FunPubGenerateXml is replaced with
                // the rewritten report. timestmp must be the timestamp used for that copy, or the
                // names do not line up. The subfolder is the part of IsErrorBackUpEnabled after '~'.
                if (bool.Parse(ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[0]))
                {
                    // The subfolder already exists here, created in FunPubGenerateXml before this
                    // method was called, so deleting the raw backup and copying the rewritten
                    // report into its place both find it.
                    System.IO.File.Delete(OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + outcpy + "_DQR_Errors_" + timestmp + ".html");
                    System.IO.File.Copy(OriginalFileNm, OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + outcpy + "_DQR_Errors_" + timestmp + ".html");
                }



                // If a folder named after fileTimeStamp with a _files suffix exists in the output
                // folder, it is deleted with everything in it.
                if (System.IO.Directory.Exists(OutputFolderPath + "\\DQRErrorExcel" + fileTimeStamp + "_files"))
                {
                    System.IO.Directory.Delete(OutputFolderPath + "\\DQRErrorExcel" + fileTimeStamp + "_files", true);
                }
            }
            
        }

        /// <summary>
        /// Ends every process named EXCEL whose main window title contains ErrorExcel, which
        /// matches the DQRErrorExcel workbook names used in this class. It checks every process on
        /// the machine, so any matching Excel window is closed without saving, whoever opened it.
        /// </summary>
        public void KillErrorExcelProcesses()
        {
            foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcesses())
            {
                if (p.ProcessName == "EXCEL")
                {
                    if (p.MainWindowTitle.ToString().Contains("ErrorExcel"))
                    {
                        p.Kill();
                    }
                }
            }
        }



        //------------------------------------

        private void GetCcrDqrExcel(string xmlFilePath, string OriginalFileNm, string ClientExcel, string OutputFolderPath, string outcpy, string timestmp)
        {
            // Works like GetDqrExcel for report 1001, using the CRF sheets. Only three client
            // sheets are opened, only batch, report, report summary, branch and transaction detail
            // fields are mapped, and elements with child elements get empty sheet, column and row
            // instead of a description lookup.
            String errorexcel = OutputFolderPath + "\\DQRErrorExcel" + DateTime.Now.ToString("dd_MM-yy_hh_mm_ss") + ".xls";
            string fileTimeStamp = DateTime.Now.ToString("dd_MM-yy_hh_mm_ss");
            string TempExcelPath = OutputFolderPath + "\\New Microsoft Office Excel 97-2003 Worksheet" + fileTimeStamp + ".xls";

            //Read contents of output html file
            var xmlDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            var text = File.ReadAllText(OriginalFileNm);

            //Replace contents of output html file and write to another copy of output html file
            var output = text.Replace(xmlDeclaration, "");
            File.WriteAllText(OriginalFileNm, output);


            //Copy the input excel file sent by client for maintaining copy
            string InputClientExcel = OutputFolderPath + "\\InputClientExcelCpy" + DateTime.Now.ToString("dd_MM_yy_hh_mm_ss") + ".xls";

            File.Copy(OriginalFileNm, TempExcelPath, true);
            File.Copy(ClientExcel, InputClientExcel);

            string reportSerialNum = "";

            Microsoft.Office.Interop.Excel.ApplicationClass eobj = null;
            Microsoft.Office.Interop.Excel.ApplicationClass eClient = null;
            Microsoft.Office.Interop.Excel.Workbook book = null;
            Microsoft.Office.Interop.Excel.Workbook bookClient = null;
            Microsoft.Office.Interop.Excel.Worksheet sheet = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFTRN = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFBRC = null;
            Microsoft.Office.Interop.Excel.Worksheet sheetARFRPT = null;
            Microsoft.Office.Interop.Excel.Range range = null;
            Microsoft.Office.Interop.Excel.Range x = null;
            Microsoft.Office.Interop.Excel.Range y = null;
            Microsoft.Office.Interop.Excel.Range z = null;
            try
            {
                eobj = new Microsoft.Office.Interop.Excel.ApplicationClass();
                // Both Excel instances are set hidden before any workbook is opened in them.
                eobj.Visible = false;
                book = eobj.Workbooks.Open(TempExcelPath, 0, false, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);

                eClient = new Microsoft.Office.Interop.Excel.ApplicationClass();
                eClient.Visible = false;
                bookClient = eClient.Workbooks.Open(InputClientExcel, 0, false, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);
                // The locals keep their ARF names but point at the CRFTRN, CRFBRC and CRFRPT
                // sheets of the report 1001 workbook.
                sheetARFTRN = bookClient.Sheets["CRFTRN"] as Worksheet;
                sheetARFBRC = bookClient.Sheets["CRFBRC"] as Worksheet;
                sheetARFRPT = bookClient.Sheets["CRFRPT"] as Worksheet;


                sheet = book.Sheets["New Microsoft Office Excel 97-2"] as Worksheet;

                // Ends any Excel process whose main window title is exactly the Excel title prefix
                // followed by the full temporary path; the loop below then keeps using eobj and
                // book.
                KillSpecificExcelFileProcess(TempExcelPath);
                // Same row limits as GetDqrExcel: from row 2, stopping at the first empty position
                // in column D or after row 1000.
                for (int i = 2; i <= 1000; i++)
                {
                    x = (Range)sheet.Cells[i, "D"];

                    if (x.Value2 != null)
                    {

                        //Start:Converts line number from xml to its corresponding xml tag
                        string ActualLineNumber = x.Value2.ToString().Split(':')[1].Split(' ')[0];

                        // Unlike GetDqrExcel, F and E are fetched only for rows that have a
                        // position, after the line number has been parsed.
                        y = (Range)sheet.Cells[i, "F"];
                        z = (Range)sheet.Cells[i, "E"];

                        XDocument load = XDocument.Load(xmlFilePath, LoadOptions.SetLineInfo);
                        IEnumerable<XElement> query = from element in load.Descendants()
                                                      let lineInfo = (IXmlLineInfo)element
                                                      where lineInfo.LineNumber == int.Parse(ActualLineNumber)
                                                      select element;

                        // Lines with no element or with several elements starting on them are left
                        // unmapped, as in GetDqrExcel.
                        if (query.Count() == 1)
                        {
                            if (query.ElementAt(0).Elements().Count() < 1)
                            {
                                // Batch header fields use the same fixed rows as the ARF report,
                                // but on the CRFBAT sheet.
                                if (query.ElementAt(0).Name.LocalName == "ReportType")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "ReportType(F)";
                                    y.Value2 = "2";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReportFormatType")
                                {
                                    //not mapped to a cell
                                }
                                else if (query.ElementAt(0).Name.LocalName == "DataStructureVersion")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "DataStructureVersion(F)";
                                    y.Value2 = "3";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "GenerationUtilityVersion")
                                {
                                    //not mapped to a cell
                                }
                                else if (query.ElementAt(0).Name.LocalName == "DataSource")
                                {
                                    //not mapped to a cell
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReportingEntityName")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "ReportingEntityName(F)";
                                    y.Value2 = "4";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReportingEntityCategory")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "ReportingEntityCategory(F)";
                                    y.Value2 = "5";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "RERegistrationNumber")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "RERegistrationNumber(F)";
                                    y.Value2 = "6";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "FIUREID")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "FIUREID(F)";
                                    y.Value2 = "7";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "POName")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "POName(F)";
                                    y.Value2 = "8";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "PODesignation")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "PODesignation(F)";
                                    y.Value2 = "9";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "BatchNumber")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "BatchNumber(F)";
                                    y.Value2 = "19";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "BatchDate")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "BatchDate(F)";
                                    y.Value2 = "20";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "MonthOfReport")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "MonthOfReport(F)";
                                    y.Value2 = "21";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "YearOfReport")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "YearOfReport(F)";
                                    y.Value2 = "22";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "OperationalMode")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "OperationalMode(F)";
                                    y.Value2 = "23";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "BatchType")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "BatchType(F)";
                                    y.Value2 = "24";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "OriginalBatchID")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "OriginalBatchID(F)";
                                    y.Value2 = "25";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "ReasonOfRevision")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "ReasonOfRevision(F)";
                                    y.Value2 = "26";
                                }
                                else if (query.ElementAt(0).Name.LocalName == "POEmail")
                                {
                                    x.Value2 = "CRFBAT";
                                    z.Value2 = "POEmail(F)";
                                    y.Value2 = "18";
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "POPhone")
                                {
                                    if (query.ElementAt(0).Name.LocalName == "Telephone")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "Telephone(F)";
                                        y.Value2 = "15";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "Mobile")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "Mobile(F)";
                                        y.Value2 = "16";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "Fax")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "Fax(F)";
                                        y.Value2 = "17";
                                    }
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "POAddress")
                                {
                                    if (query.ElementAt(0).Name.LocalName == "Address")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "Address(F)";
                                        y.Value2 = "10";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "City")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "City(F)";
                                        y.Value2 = "11";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "StateCode")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "StateCode(F)";
                                        y.Value2 = "12";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "PinCode")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "PinCode(F)";
                                        y.Value2 = "13";
                                    }
                                    else if (query.ElementAt(0).Name.LocalName == "CountryCode")
                                    {
                                        x.Value2 = "CRFBAT";
                                        z.Value2 = "CountryCode(F)";
                                        y.Value2 = "14";
                                    }

                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "Report")
                                {

                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "ReportSerialNum")
                                        {
                                            reportSerialNum = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFRPT.Cells[m, "B"];

                                        if (range.Value2 != null)
                                        {
                                            if (reportSerialNum == range.Value2.ToString().Trim())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "CRFRPT";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFRPT.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "ReportSummary")
                                {
                                    // ReportSummary fields take the serial number from the
                                    // enclosing report element and search trimmed column B of
                                    // CRFRPT from row 6.
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "ReportSerialNum")
                                        {
                                            reportSerialNum = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFRPT.Cells[m, "B"];

                                        if (range.Value2 != null)
                                        {
                                            if (reportSerialNum == range.Value2.ToString().Trim())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "CRFRPT";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFRPT.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "Branch")
                                {
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "CRFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "BranchDetails")
                                {
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "CRFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "BranchAddress")
                                {
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "CRFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "BranchPhone")
                                {
                                    string branchRef = "";
                                    foreach (XElement ele in query.ElementAt(0).Parent.Parent.Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "BranchRefNum")
                                        {
                                            branchRef = ele.Value.ToString();
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFBRC.Cells[m, "C"];
                                        if (range.Value2 != null)
                                        {
                                            if (branchRef == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "CRFBRC";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                else if (query.ElementAt(0).Parent.Name.LocalName == "TransactionDetails")
                                {
                                    // Transaction detail fields use the CurrencySerialNum sibling,
                                    // matched exactly against column D of CRFTRN; without that
                                    // sibling the search value stays empty.
                                    string transactionIDValue = "";
                                    int counter = 0;
                                    foreach (XElement ele in query.ElementAt(0).Parent.Elements())
                                    {
                                        if (ele.Name.LocalName == "CurrencySerialNum")
                                        {
                                            transactionIDValue = ele.Value.ToString();
                                            counter++;
                                            break;
                                        }
                                    }

                                    string rowNumber = "";
                                    for (int m = 6; m <= 1000; m++)
                                    {
                                        range = (Microsoft.Office.Interop.Excel.Range)sheetARFTRN.Cells[m, "D"];
                                        if (range.Value2 != null)
                                        {
                                            if (transactionIDValue == range.Value2.ToString())
                                            {
                                                rowNumber = m.ToString();
                                                break;
                                            }
                                        }
                                    }

                                    x.Value2 = "CRFTRN";
                                    string columnLetter = GetcolumnName(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFTRN.xml", query.ElementAt(0).Name.LocalName.ToString());
                                    z.Value2 = query.ElementAt(0).Name.LocalName + "(" + columnLetter + ")";
                                    y.Value2 = rowNumber;
                                }
                                // Saves after each mapped row as in GetDqrExcel, with alerts off
                                // so repeated saves to the same name do not prompt.
                                eobj.DisplayAlerts = false;
                                book.SaveAs(errorexcel, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing);
                            }
                            else
                            {
                                // Elements with child elements get their three cells cleared;
                                // ErrorDataTable reads null D to F as empty strings, so that HTML
                                // row keeps only severity, type and description.
                                z.Value2 = null;
                                x.Value2 = null;
                                y.Value2 = null;
                                book.SaveAs(errorexcel, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing);
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // The HTML is rebuilt from the workbook only after the whole loop has run without
                // an exception.
                ErrorFileGenDQR(errorexcel, OriginalFileNm, book);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Excel processes are ended before the COM references are released and before the
                // working files are deleted, in the same order as GetDqrExcel.
                if (eobj != null && eClient != null)
                {
                    ExcelKiller(eobj, eClient);
                }
                else if (eobj != null)
                    eobj.Quit();
                if (x != null)
                {
                    Marshal.ReleaseComObject(x);
                }
                if (z != null)
                {
                    Marshal.ReleaseComObject(z);
                }
                if (y != null)
                {
                    Marshal.ReleaseComObject(y);
                }
                if (sheet != null)
                {
                    Marshal.ReleaseComObject(sheet);
                }
                if (range != null)
                {
                    Marshal.ReleaseComObject(range);
                }
                if (sheetARFTRN != null)
                {
                    Marshal.ReleaseComObject(sheetARFTRN);
                }
                if (sheetARFBRC != null)
                {
                    Marshal.ReleaseComObject(sheetARFBRC);
                }
                if (sheetARFRPT != null)
                {
                    Marshal.ReleaseComObject(sheetARFRPT);
                }

                GC.Collect();
                GC.Collect();
                GC.Collect();
                GC.Collect();
                for (int j = 0; j <= 30; j++)
                {
                    GC.Collect();
                }
                // The error workbook, the temporary HTML copy and the client copy are deleted; the
                // DQR file itself stays as the result.
                if (System.IO.File.Exists(errorexcel))
                {
                    System.IO.File.Delete(errorexcel);
                }
                if (System.IO.File.Exists(TempExcelPath))
                {
                    System.IO.File.Delete(TempExcelPath);
                }
                if (System.IO.File.Exists(InputClientExcel))
                {
                    System.IO.File.Delete(InputClientExcel);
                }

                // With backups enabled, the raw DQR backup made by FunPubGenerateXml is replaced
                // with the rewritten report, using the timestamp passed in as timestmp.
                if (bool.Parse(ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[0]))
                {
                    System.IO.File.Delete(OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + outcpy + "_DQR_Errors_" + timestmp + ".html");
                    System.IO.File.Copy(OriginalFileNm, OutputFolderPath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + outcpy + "_DQR_Errors_" + timestmp + ".html");
                }


                if (System.IO.Directory.Exists(OutputFolderPath + "\\DQRErrorExcel" + fileTimeStamp + "_files"))
                {
                    System.IO.Directory.Delete(OutputFolderPath + "\\DQRErrorExcel" + fileTimeStamp + "_files", true);
                }
            }

        }


        /// <summary>
        /// Lists processes named EXCEL and ends those whose main window title equals the Excel
        /// title prefix plus the given name exactly; a title that differs in any character, or a
        /// process with an empty title, is left alone.
        /// </summary>
        private void KillSpecificExcelFileProcess(string excelFileName)
        {
            var processes = from p in Process.GetProcessesByName("EXCEL")
                            select p;

            foreach (var process in processes)
            {
                if (process.MainWindowTitle == "Microsoft Excel - " + excelFileName)
                    process.Kill();
            }
        }


        //Methods which are used for Key Validation Error Generation
        #region KeyValidationError

        //Method is used to Kill the Excel processes used for the error file
        private void ExcelKiller(Microsoft.Office.Interop.Excel.ApplicationClass eobj, Microsoft.Office.Interop.Excel.ApplicationClass eClient)
        {
            // Reads the main window handle of each Excel application, turns each handle into its
            // process id, and kills the processes named Excel that have either id. Killing
            // bypasses Quit, so the open workbooks are closed without saving.
            int excelHwnd = eobj.Application.Hwnd;
            int clientHwnd = eClient.Application.Hwnd;
            uint ProcessID1;
            GetWindowThreadProcessId((IntPtr)excelHwnd, out ProcessID1);
            uint ProcessID2;
            GetWindowThreadProcessId((IntPtr)clientHwnd, out ProcessID2);
            Process[] AllProcesses = Process.GetProcessesByName("Excel");

            // check to kill the right process
            foreach (Process ExcelProcess in AllProcesses)
            {
                // Only the two ids found above are killed; other Excel processes on the machine
                // keep running.
                if (ExcelProcess.Id == ProcessID1 || ExcelProcess.Id == ProcessID2)
                    ExcelProcess.Kill();
            }
        }

        //Method is used to get the column name
        private string GetcolumnName(string mappingFile, string tagName)
        {
            // The mapping file is loaded on every call. This returns the text of the first root
            // child whose local name equals the value in tagName, or an empty string when none
            // does.
            string columnValue = "";
            XDocument load = XDocument.Load(mappingFile);

            foreach (XElement a in load.Root.Elements())
            {
                if (a.Name.LocalName == tagName)
                {
                    columnValue = a.Value.ToString();
                    break;
                }
            }
            return columnValue;
        }

        //Method is used to get the column name of a tag under an address
        private string getAddressInpLpe(string mappingFile, string tagName, string parentAddress)
        {
            // Looks for the tag inside the root child named after the address block. Example:
            // parentAddress SecondAddress and tagName City return the text of the City element
            // under SecondAddress. The break leaves only the inner loop, so if several blocks
            // share the address name, the last one containing the tag wins; no match gives an
            // empty string.
            string columnValue = "";
            XDocument load = XDocument.Load(mappingFile);

            foreach (XElement a in load.Root.Elements())
            {
                if (a.Name.LocalName == parentAddress)
                {
                    foreach (XElement b in a.Elements())
                    {
                        if (b.Name.LocalName == tagName)
                        {
                            columnValue = b.Value.ToString();
                            break;
                        }
                    }
                }
            }
            return columnValue;
        }

        //Gets the cumulative turnover tag named in the description, otherwise the given tag name
        private string getTagName(string Description, string xeleName)
        {
            // Takes the text after the last '#' and its first space-separated word. Example:
            // x#CumulativeCreditTurnover must be filled returns CumulativeCreditTurnover, while
            // x#Transaction amount with ... yields Transaction and so returns xeleName. A
            // description without '#' is checked from its start, and a space straight after '#'
            // makes the first word empty, which also falls back.
            var strTagVal = Description.Split('#').Last();
            var CumulativeType = strTagVal.Split(' ').First();
            if (CumulativeType == "CumulativeCreditTurnover" ||
                            CumulativeType == "CumulativeDebitTurnover" ||
                            CumulativeType == "CumulativeCashDepositTurnover" ||
                            CumulativeType == "CumulativeCashWithdrawalTurnover")
            {
                return CumulativeType;
            }

            return xeleName;

        }


        //Method is used to check whether the given data has '<' or '>' and show the position where it is found
        private Boolean LessGreaterError(string InpExcel, string OutfolderPath)
        {
            Microsoft.Office.Interop.Excel.ApplicationClass eobj = null;
            Microsoft.Office.Interop.Excel.Workbook book = null;
            Microsoft.Office.Interop.Excel.Worksheet sheet = null;
            Microsoft.Office.Interop.Excel.Range range = null;
            Microsoft.Office.Interop.Excel.Range range1 = null;
            string CurrTime = "";
            Boolean isLessOrGreater = false;
            try
            {

                // The workbook is copied to a timestamped temporary file in the output folder and
                // that copy is opened in a new Excel instance, so the client's file itself is not
                // opened here.
                CurrTime = DateTime.Now.ToString("dd_MM_yy_hh_mm_ss");
                System.IO.File.Copy(InpExcel, OutfolderPath + "\\TempInpEx" + CurrTime + ".xls");
                eobj = new Microsoft.Office.Interop.Excel.ApplicationClass();
                book = eobj.Workbooks.Open(OutfolderPath + "\\TempInpEx" + CurrTime + ".xls", 0, false, 5, "", "", true, Microsoft.Office.Interop.Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);
                // Only the ARFRPT sheet is checked; a workbook without it fails here, and the
                // catch below then returns false.
                sheet = book.Sheets["ARFRPT"] as Worksheet;

                string GroundsOfSuspicion = "";
                string AdditionalInfo = "";
                //Check sheet ARFRPT column N-Grounds Of Suspicion has opening or closing less tag or greater tag
                for (int j = 6; j <= 1000; j++)
                {
                    // Rows 6 to 1000 are checked in columns N and O, trimmed. An empty cell keeps
                    // the previous row's value, which is harmless because that value has already
                    // passed both checks.
                    range = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[j, "N"];

                    if (range.Value2 != null)
                    {
                        GroundsOfSuspicion = range.Value2.ToString().Trim();
                    }
                    //Additional info column O
                    range1 = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[j, "O"];

                    if (range1.Value2 != null)
                    {
                        AdditionalInfo = range1.Value2.ToString().Trim();
                    }

                    // The first '<' or '>' found ends the scan: column N is checked before O
                    // within a row, and '<' before '>' within a cell. The message names the cell,
                    // for example N17.
                    if (GroundsOfSuspicion.Contains('<'))
                    {
                        MessageBox.Show("'<' is Not allowed in GroundsOfSuspicion column-Sheet:ARFRPT,Position:N" + j + "");
                        isLessOrGreater = true;
                        break;
                    }
                    else if (GroundsOfSuspicion.Contains('>'))
                    {
                        MessageBox.Show("'>' is Not allowed in GroundsOfSuspicion column-Sheet:ARFRPT,Position:N" + j + "");
                        isLessOrGreater = true;
                        break;
                    }
                    else if (AdditionalInfo.Contains('<'))
                    {
                        MessageBox.Show("'<' is Not allowed in DetailsOfInvestigations column-Sheet:ARFRPT,Position:O" + j + "");
                        isLessOrGreater = true;
                        break;
                    }
                    else if (AdditionalInfo.Contains('>'))
                    {
                        MessageBox.Show("'>' is Not allowed in DetailsOfInvestigations column-Sheet:ARFRPT,Position:O" + j + "");
                        isLessOrGreater = true;
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception is shown and the method returns false, so generation goes on as if
                // no symbol had been found.
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                if (range != null)
                {
                    Marshal.ReleaseComObject(range);
                }
                if (range1 != null)
                {
                    Marshal.ReleaseComObject(range1);
                }
                if (sheet != null)
                {
                    Marshal.ReleaseComObject(sheet);
                }
                if (book != null)
                {
                    // The workbook is closed without saving and Excel is quit before the temporary
                    // copy is deleted, since an open workbook keeps its file locked.
                    book.Close(false, Type.Missing, Type.Missing);
                    Marshal.ReleaseComObject(book);
                }
                if (eobj != null)
                {
                    eobj.Quit();
                    Marshal.ReleaseComObject(eobj);
                }
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // CurrTime is set before the copy, so the delete targets the same name even when a
                // later step failed; deleting a file that does not exist does nothing.
                System.IO.File.Delete(OutfolderPath + "\\TempInpEx" + CurrTime + ".xls");
            }
            return isLessOrGreater;
        }

        #endregion KeyValidationError

        //Methods which is used for comparing Xml file with non mandate xml
        #region OptimizeXmlForGenerate

        //Compares the given xml with the non mandate xml and removes the nodes other than mandate
        private void Compare(XmlDocument dc1, XmlDocument dc2, string Doc1Path)
        {

            // Walks the template's top-level nodes; each child tree is matched against the report
            // by absolute element path through CompareLower.
            foreach (XmlNode node1 in dc2.ChildNodes)
            {
                CompareLower(node1, dc1, dc2, Doc1Path);
            }
        }

        //Recursive call to find the nodes and compare their count on both the xml files
        private void CompareLower(XmlNode NodeName, XmlDocument dc1, XmlDocument dc2, string Doc1Path)
        {

            // Text nodes in the template are skipped; every element is turned into a path and
            // looked up in the report.
            foreach (XmlNode node1 in NodeName.ChildNodes)
            {
                if (node1.Name == "#text")
                {
                    continue;
                }
                String searchIn = CreatePath(node1);

                // When the report has no element at this path, the walk still descends into the
                // template's children.
                if (dc1.SelectNodes(searchIn).Count == 0)
                {
                    CompareLower(node1, dc1, dc2, Doc1Path);
                }
                else
                {
                    // A template node with no child nodes is treated as a removable field: every
                    // report element at the same path whose text is empty or only whitespace is
                    // removed.
                    if (node1.FirstChild == null)
                    {
                        int node1count = dc1.SelectNodes(searchIn).Count;
                        for (int i1 = 0; node1count > i1; i1++)
                        {
                            var list = dc1.SelectNodes(searchIn).Cast<XmlNode>();
                            foreach (XmlNode node in list)
                            {

                                if (node.InnerText.Trim().Equals(""))
                                {
                                    if (node.Name == "Address")
                                    {
                                        // An empty Address removes its parent element instead of
                                        // itself, so the whole address block goes. Example: an
                                        // empty Address under POAddress drops POAddress together
                                        // with its other fields.
                                        node.ParentNode.ParentNode.RemoveChild(node.ParentNode);
                                    }
                                    else
                                    {
                                        node.ParentNode.RemoveChild(node);
                                        // The report file is saved after each removal; xdoc1 in
                                        // FunPubGenerateXml is the same object and holds every
                                        // change.
                                        dc1.Save(Doc1Path);

                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        // A template node with children is descended into, and the file is saved
                        // once its subtree is done.
                        CompareLower(node1, dc1, dc2, Doc1Path);
                        dc1.Save(Doc1Path);

                    }

                }

            }

        }

        //Used to create a path for comparing the xml files to know the number of nodes count of mandate and nonmandate xml
        private string CreatePath(XmlNode Node)
        {
            // Builds an XPath from the node up to the document element. Example: Telephone under
            // POPhone under a root named R gives /Telephone, then /POPhone/Telephone, then
            // /R/POPhone/Telephone, and the extra leading '/' makes //R/POPhone/Telephone. Names
            // are used as written with no namespace, so they match only elements in no namespace.
            string Path = "/" + Node.Name;

            while (Node.ParentNode.Name != "#document")
            {

                Path = "/" + Node.ParentNode.Name + Path;
                Node = Node.ParentNode;
            }
            Path = "/" + Path;
            return Path;

        }

        //Methods which are used for Data Quality Error Generation

        #region DataQualityERROR

        //Used to generate DQR Error in the Html format file
        private void FunPriDQRValidation(string ParamStrXmlFile, string ParamStrXSLTFile, string ParamStrOutputFile)
        {
            // The XML file is opened for reading and streamed into the transform; the HTML result
            // is built in memory and then written in one step, replacing any file at the output
            // path.
            using (MemoryStream ms = new MemoryStream())
            using (FileStream sFile = new FileStream(ParamStrXmlFile, FileMode.Open))
            using (XmlReader Xr = XmlReader.Create(sFile))
            {
                System.Xml.Xsl.XslCompiledTransform xslt = new System.Xml.Xsl.XslCompiledTransform();
                // XsltSettings(true, true) lets the stylesheet use the document() function and
                // embedded script blocks.
                System.Xml.Xsl.XsltSettings XSLsetting = new System.Xml.Xsl.XsltSettings(true, true);
                xslt.Load(ParamStrXSLTFile, XSLsetting, null);
                // The output encoding and XML declaration come from the stylesheet; the success
                // check in FunPubGenerateXml compares against that exact text.
                xslt.Transform(Xr, null, ms);
                ms.Seek(0, SeekOrigin.Begin);
                // ToArray returns just the bytes the transform wrote.
                File.WriteAllBytes(ParamStrOutputFile, ms.ToArray());

            }




        }
        #endregion DataQualityERROR

        private XDocument RemoveNamespace(XDocument xdoc)
        {
            // Every element, the root included, is renamed to its local name in no namespace.
            // Namespace declaration attributes are dropped, because ReplaceAttributes skips the
            // nulls the selector returns for them, and namespaced attributes keep only their local
            // name. Example: a root carrying a default namespace declaration comes out with no
            // xmlns attribute.
            foreach (XElement e in xdoc.Root.DescendantsAndSelf())
            {
                if (e.Name.Namespace != XNamespace.None)
                {
                    e.Name = XNamespace.None.GetName(e.Name.LocalName);
                }
                if (e.Attributes().Any(a => a.IsNamespaceDeclaration || a.Name.Namespace != XNamespace.None))
                {
                    e.ReplaceAttributes(
                        e.Attributes().Select(a =>
                            a.IsNamespaceDeclaration ? null :
                                a.Name.Namespace != XNamespace.None
                                    ? new XAttribute(XNamespace.None.GetName(a.Name.LocalName), a.Value)
                                    : a));
                }
            }
            // Changes are made in place, so the returned document is the same object that was
            // passed in.
            return xdoc;
        }

        private List<string> GetParenttagList(IEnumerable<ClsMapping> lstClsDocument)
        {
            return lstClsDocument.Select(p => p.PropPubStrParentTag).Distinct().ToList();

        }

        #endregion OptimizeXmlForGenerate
    }
}
