/*
 * Checks a generated XML report against an XSD and, when the schema raises any error or warning,
 * turns the raw list of XML line numbers into a list that points at the source workbook.
 * ValidateXml runs a validating XmlReader whose callback fills the static ErrorList. write then
 * emits an HTML table of those entries, optionally keeps a timestamped copy, and hands the file to
 * one of two resolvers chosen by ReportId. Each resolver opens that table in Excel, finds the XML
 * element behind each error line, and overwrites the row with a sheet, a column label and a row
 * found in a copy of the client workbook; ErrorFileGen then rewrites the HTML from those cells.
 * The finally blocks kill both Excel processes, delete the temporary copies and refresh the backup
 * so that it holds the rewritten list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Reflection;
using System.ComponentModel;
using FIUReporting.Resources;
using System.Configuration;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace FIUReporting.Classes
{
    /// <summary>
    /// Holds the settings of the current run in fields that write, the resolvers and the static
    /// callback read without parameters, so ValidateXml must set them before anything else runs.
    /// The static fields are shared by every instance, not kept per object.
    /// </summary>
    class ClsValidateXml
    {
        /// <summary>
        /// Win32 call that returns the id of the thread owning a window and writes the owning
        /// process id to lpdwProcessId; ExcelKiller uses only the process id, to find the Excel
        /// process behind each Application's main window handle.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Short name placed at the front of the timestamped backup file name; set from the outcpy
        /// argument of ValidateXml and reused by the resolvers' finally blocks to rebuild that
        /// name.
        /// </summary>
        public string shortname = "";
        /// <summary>
        /// Static so that the static ValidationCallBack can clear it; reset to true at the start of
        /// each ValidateXml call and set to false by any schema event, warnings included.
        /// </summary>
        private static bool isValid = true;
        /// <summary>
        /// Path of the client workbook. The resolvers copy this file and open only the copy, so the
        /// original is neither held open by Excel nor changed.
        /// </summary>
        private string ClientExcels = "";
        /// <summary>
        /// Folder that holds the XML, the HTML error list and every temporary file; all paths in
        /// the class are built as this folder, a backslash and a name.
        /// </summary>
        private static string OutFilePath = "";
        /// <summary>
        /// File name of the XML inside OutFilePath; its stem names the error list, e.g. Batch.xml
        /// gives Batch_Schema_Errors.html in the same folder.
        /// </summary>
        private static string XmlFileName = "";
        /// <summary>
        /// Selects the resolver in write: the value 1001 goes to SchemaErrorResolverCcr, any other
        /// value to SchemaErrorResolver.
        /// </summary>
        private string ReportId = "";
        /// <summary>
        /// Set in write and read again in the resolvers' finally blocks to rebuild the backup
        /// file's name, so both must run within the same ValidateXml call, write first.
        /// </summary>
        private string timestamp = "";
        /// <summary>
        /// Static list filled by ValidationCallBack while the reader runs and emptied at the start
        /// of each ValidateXml; because it is shared across instances, two validations running at
        /// the same time would mix their entries.
        /// </summary>
        private static List<ClsError> ErrorList = new List<ClsError>();
        /// <summary>
        /// Returns true only when reading raised no schema event at all. BGWorker must have
        /// progress reporting enabled, because ReportProgress is called on both outcomes and throws
        /// InvalidOperationException otherwise. The XSD at XsdPath is registered under NameSpace,
        /// and XmlFile is read from the OutPath folder.
        /// </summary>
        public bool ValidateXml(string OutPath, string XmlFile, string XsdPath, string NameSpace, BackgroundWorker BGWorker, string outcpy, string InputFilePath, string Rpt)
        {
            // The run's inputs go into fields because write, the resolvers and the static callback
            // take no such parameters and read them from here.
            ReportId = Rpt;
            // Clearing the shared flag and list first keeps the results of an earlier call out of
            // this one.
            isValid = true;
            if (ErrorList.Count > 0)
                ErrorList.Clear();
            ClientExcels = InputFilePath;
            OutFilePath = OutPath;
            XmlFileName = XmlFile;
            shortname = outcpy;

            // The set loads and parses the XSD from XsdPath when Add is called, so a missing or
            // invalid schema file throws here, before any file is touched.
            XmlSchemaSet schemas = new XmlSchemaSet();
            schemas.Add(NameSpace, XsdPath);
            // Walks the set's schemas and keeps the last one listed; when the set lists only the
            // schema loaded from XsdPath, that is the one handed to the reader settings.
            XmlSchema compiled = null;
            foreach (XmlSchema schema in schemas.Schemas())
            {
                compiled = schema;
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas.Add(compiled);
            // With a handler attached, schema errors and warnings are passed to ValidationCallBack
            // instead of being thrown, so reading continues past the first problem and every issue
            // is collected.
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
            // Example: OutPath Out and XmlFile Batch.xml open Out\Batch.xml.
            XmlReader reader = XmlReader.Create(OutPath + "\\" + XmlFile, settings);
            
            try
            {
                while (reader.Read()) ;
            }
            finally
            {
                reader.Close();
            }
            // A list left by an earlier run is removed first, so after a valid run no old
            // _Schema_Errors.html remains beside the XML.
            if (File.Exists(OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html"))
            {
                File.Delete(OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html");
            }
            
            // The list is written, and through write also mapped back to the workbook, only when
            // at least one event was collected.
            if (ErrorList.Count > 0)
            {
                write();
                
            }
            // Any warning also counts as failure here, because the callback clears isValid for
            // every event, not only for errors.
            if (isValid)
                BGWorker.ReportProgress(80, ResFrmCreateXml.SchemaValSuccessStatus);
            else
                BGWorker.ReportProgress(100, ResFrmCreateXml.SchemaValFailStatus);
            return isValid;
        }
        /// <summary>
        /// Writes the raw error table, optionally copies it to a timestamped backup, then runs the
        /// resolver that rewrites the same file with sheet, column and row. The resolvers depend on
        /// this column order: when Excel opens the table, column A holds the severity, B the
        /// description, C the XML line number and D the line position, with the header in row 1.
        /// </summary>
        public void write()
        {

            // Example: XmlFileName Batch.xml gives Batch_Schema_Errors.html in OutFilePath; the
            // resolvers later copy, and ErrorFileGen overwrites, this exact path.
            StreamWriter writer = new StreamWriter(OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html");
            // The header occupies row 1 of the sheet Excel builds from this table, which is why
            // the resolvers and ErrorDataTable start at row 2.
            writer.WriteLine("<html><table border=\"1\"><tr><th></th><th>Description</th><th>Line number</th><th>Line position</th></tr>");
            foreach (ClsError x in ErrorList)
            {
                // One row per collected event: Warning or Error, the validator's message, then the
                // line and column reported by the reader; the line number is the key the resolvers
                // use to find the failing XML element.
                writer.WriteLine("<tr>" + "<td>" + (x.PropPubBoolIsWarning ? "Warning" : "Error") + "</td>"
                    + "<td>" + System.Net.WebUtility.HtmlEncode(x.PropPubStrDescription) + "</td>"
                + "<td>" + x.PropPubIntLineNumber + "</td>"
                + "<td>" + x.PropPubIntLinePosition + "</td></tr>");

            }

            writer.WriteLine("</table></html>");
            writer.Close();
            // Dots stand in for colons in the time because colons are not allowed in Windows file
            // names; the value is kept in the field so the resolver's finally block can rebuild
            // the backup name.
            timestamp = DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss");
            // The setting holds two fields separated by a tilde: a true or false flag, and the
            // name of a folder under OutFilePath that receives backups. Example: True~Backup
            // enables copying into OutFilePath\Backup. Boolean.Parse throws FormatException for a
            // first field other than true or false, and a missing setting throws
            // NullReferenceException on Split.
            string isErrorBak = ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"];
            if (Boolean.Parse(isErrorBak.Split('~')[0]))
            {
                string dest = OutFilePath + "\\" + isErrorBak.Split('~')[1];
                if (!(Directory.Exists(dest)))
                    Directory.CreateDirectory(dest);
                // The copy is named shortname, then _Schema_Errors_, then the timestamp, with
                // .html. File.Copy does not overwrite, so a second copy with the same short name
                // within the same second throws IOException.
                File.Copy((OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html"),(OutFilePath + "\\" + ConfigurationSettings.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + shortname + "_Schema_Errors_" + timestamp + ".html"));
            }
            // At this point the backup holds the raw line-number list; whichever resolver runs
            // replaces it in its finally block with the rewritten one.
            if (ReportId == "1001")
            {
                SchemaErrorResolverCcr(OutFilePath + "\\" + XmlFileName, OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html",ClientExcels);
            }
            else
            {
                SchemaErrorResolver(OutFilePath + "\\" + XmlFileName, OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html", ClientExcels);
            }
        }

        #region "Excel Connection and Open"  
        /// <summary>
        /// Returns the extension with its leading dot and original case, e.g. Input.XLSM gives
        /// .XLSM; a path without an extension gives an empty string.
        /// </summary>
        private string getExt(string ClientExcel)
        {
            return Path.GetExtension(ClientExcel);
        }

        /// <summary>
        /// Returns the start of an OLE DB connection string: the ACE 12.0 provider for .xlsm and
        /// the Jet 4.0 provider for .xls, matched without regard to case. Any other extension
        /// yields an empty string.
        /// </summary>
        private string getConnStr1(string Ext)
        {
            string Pro = "";
            if (Ext.ToUpper() == ".XLSM")
            {
                Pro = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=";

            }
            else if (Ext.ToUpper() == ".XLS")
            {
                Pro = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source='";
            }
            return Pro;
        }

        /// <summary>
        /// Returns the part that follows the data source path: HDR=Yes treats the first row as
        /// column names and IMEX=1 reads mixed-type columns as text. Excel 12.0 goes with .xlsm and
        /// Excel 8.0 with .xls; any other extension gives an empty string.
        /// </summary>
        private string getConnStr2(string Ext)
        {
            string Pro = "";
            if (Ext.ToUpper() == ".XLSM")
            {
                Pro = ";Extended Properties= 'Excel 12.0;HDR=Yes;IMEX=1'";
            }
            else if (Ext.ToUpper() == ".XLS")
            {
                Pro = ";Extended Properties= 'Excel 8.0;HDR=Yes;IMEX=1'";
            }
            return Pro;
        }


        #endregion

        /// <summary>
        /// Maps each row of the HTML error list to the client workbook for every report id other
        /// than 1001. The list, copied under an .xls name, opens in one Excel instance and a copy
        /// of the client workbook in another. The XML line number in column C of each row leads to
        /// the element that starts on that line, and C, D and E are overwritten with sheet name,
        /// element name plus column label, and row. Fixed batch fields are recognised by their own
        /// name; repeated records are recognised by their parent or grandparent name, and their row
        /// is found by searching a key column from row 6 to 1000.
        /// </summary>
        private void SchemaErrorResolver(string xmlFilePath, string OriginalFileNm, string ClientExcel)
        {
            string Ext = getExt(ClientExcel);
            string OutPutExt = "";
            string providerStr1 = getConnStr1(Ext);
            string providerStr2 = getConnStr2(Ext);
            if (Ext == ".xlsm")
            {
                OutPutExt = ".xlsx";
            }
            else
            {
                OutPutExt = ".xls";
            }
            // The stamp uses a 12-hour clock without AM or PM. It names both xlsTmpPath and the
            // _files folder removed in the finally block, so the same value must serve both.
            string fileTimeStamp = DateTime.Now.ToString("dd_MM-yy_hh_mm_ss");
            // Destination of SaveAs after each mapped row; deleted again in the finally block.
            string xlsTmpPath = OutFilePath + "\\SchemaErrorExcel" + fileTimeStamp + ".xls";
            // The HTML list is copied under an .xls name so that Excel opens it as a workbook.
            // Excel names the single sheet after the file name cut to 31 characters, which is why
            // the sheet is later fetched as New Microsoft Office Excel 97-2. The clock is read
            // again here, so this stamp can differ from fileTimeStamp if the second changes between
            // the two calls.
            string xmlTmpPath = OutFilePath + "\\New Microsoft Office Excel 97-2003 Worksheet" + DateTime.Now.ToString("dd_MM-yy_hh_mm_ss") + ".xls";
            // Working copy of the client workbook, opened instead of the original. File.Copy fails
            // if a copy with the same stamp already exists.
            string InputClientExcelCpy = OutFilePath + "\\InputClientExcelCpy" + DateTime.Now.ToString("dd_MM_yy_hh_mm_ss") + ".xls";
            // Both copies are made before the try block, so a failed copy throws back to write and
            // its caller without reaching the cleanup in finally.
            File.Copy(OriginalFileNm, xmlTmpPath);
            File.Copy(ClientExcels, InputClientExcelCpy);
            string reptSrl = "";
            XElement eRef = null;
            // Two separate Excel instances are used; ExcelKiller later finds each one's process
            // through its own window handle.
            Excel.ApplicationClass newXmlAC = null;
            Excel.ApplicationClass newClientAC = null;
            Excel.Workbook xmlBook = null;
            Excel.Workbook xlsBook = null;
            Excel.Worksheet arfTrnSheet = null;
            Excel.Worksheet arfINPSheet = null;
            Excel.Worksheet arfAccSheet = null;
            Excel.Worksheet arfBrcSheet = null;
            Excel.Worksheet arfLPESheet = null;
            Excel.Worksheet arfRptSheet = null; 
            Excel.Worksheet newSheetSchemaErr = null;
            Excel.Range aRangeSchemaErr = null;
            Excel.Range aRangeSchemaErr1 = null;
            Excel.Range aRangeSchemaErr2 = null;
            Excel.Range arfRptRange = null;
            Excel.Range arfAccRang = null;
            Excel.Range arfBrcRange = null;
            Excel.Range arfTrnRange = null;
            Excel.Range arfINPRange = null;
            Excel.Range arfLPERange = null;
            try
            {
                newXmlAC = new Excel.ApplicationClass();
                // Opened editable from the temporary copy; the cell changes below are written with
                // SaveAs to xlsTmpPath, not to the HTML list.
                xmlBook = newXmlAC.Workbooks.Open(xmlTmpPath, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);

                newClientAC = new Excel.ApplicationClass();
                xlsBook = newClientAC.Workbooks.Open(InputClientExcelCpy, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);

                // Sheets are looked up by name. If the client workbook lacks one of them, the
                // indexer throws, the catch shows the exception, and the error list stays as write
                // produced it.
                arfTrnSheet = xlsBook.Sheets["ARFTRN"] as Excel.Worksheet;
                arfINPSheet = xlsBook.Sheets["ARFINP"] as Excel.Worksheet;
                arfAccSheet = xlsBook.Sheets["ARFACC"] as Excel.Worksheet;
                arfBrcSheet = xlsBook.Sheets["ARFBRC"] as Excel.Worksheet;
                arfLPESheet = xlsBook.Sheets["ARFLPE"] as Excel.Worksheet;
                arfRptSheet = xlsBook.Sheets["ARFRPT"] as Excel.Worksheet;
                
                newSheetSchemaErr = xmlBook.Sheets["New Microsoft Office Excel 97-2"] as Excel.Worksheet;
                // Rows run from 2 because row 1 holds the header. The loop ends at the first row
                // whose column C is empty and never goes past row 1000, so at most 999 errors are
                // mapped.
                for (int errorRow = 2; errorRow <= 1000; errorRow++)
                {
                    aRangeSchemaErr = (Excel.Range)newSheetSchemaErr.Cells[errorRow, "C"];
                    if (aRangeSchemaErr.Value2 != null)
                    {
                        // Column C still holds the line number from write; int.Parse throws for
                        // non-numeric text, which aborts the whole mapping into the catch.
                        int lineNum = int.Parse(aRangeSchemaErr.Value2.ToString());
                        // D and E are the cells that receive the column label and the row; E is
                        // empty in the list written by write.
                        aRangeSchemaErr1 = (Excel.Range)newSheetSchemaErr.Cells[errorRow, "D"];
                        aRangeSchemaErr2 = (Excel.Range)newSheetSchemaErr.Cells[errorRow, "E"];
                        // The XML is loaded again for every row, with line information, so that
                        // each element can report the line on which its start tag begins.
                        var doc = XDocument.Load(xmlFilePath, LoadOptions.SetLineInfo);
                        var e = from x in doc.Descendants()
                                let l = (IXmlLineInfo)x
                                where l.LineNumber == lineNum
                                select x;
                        if (e.Count() == 1)
                        {
                            eRef = e.First();
                            // Batch header fields are matched by their own name, wherever they sit
                            // in the document, and map to sheet ARFBAT with F in the column slot
                            // and a fixed row; e.g. BatchNumber gives ARFBAT, BatchNumber(F) and
                            // 19.
                            if (eRef.Name.LocalName == "ReportType")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "ReportType(F)";
                                aRangeSchemaErr2.Value2 = "2";
                            }
                            else if (eRef.Name.LocalName == "ReportFormatType")
                            {
                            }
                            else if (eRef.Name.LocalName == "DataStructureVersion")
                            {
                                // ReportFormatType, GenerationUtilityVersion and DataSource have
                                // empty branches above, so their rows keep the original line
                                // number in C, the line position in D and nothing in E.
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "DataStructureVersion(F)";
                                aRangeSchemaErr2.Value2 = "3";
                            }
                            else if (eRef.Name.LocalName == "GenerationUtilityVersion")
                            {
                            }
                            else if (eRef.Name.LocalName == "DataSource")
                            {
                            }
                            else if (eRef.Name.LocalName == "ReportingEntityName")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "ReportingEntityName(F)";
                                aRangeSchemaErr2.Value2 = "4";
                            }
                            else if (eRef.Name.LocalName == "ReportingEntityCategory")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "ReportingEntityCategory(F)";
                                aRangeSchemaErr2.Value2 = "5";
                            }
                            else if (eRef.Name.LocalName == "RERegistrationNumber")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "RERegistrationNumber(F)";
                                aRangeSchemaErr2.Value2 = "6";
                            }
                            else if (eRef.Name.LocalName == "FIUREID")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "FIUREID(F)";
                                aRangeSchemaErr2.Value2 = "7";
                            }
                            else if (eRef.Name.LocalName == "POName")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "POName(F)";
                                aRangeSchemaErr2.Value2 = "8";
                            }
                            else if (eRef.Name.LocalName == "PODesignation")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "PODesignation(F)";
                                aRangeSchemaErr2.Value2 = "9";
                            }
                            else if (eRef.Name.LocalName == "BatchNumber")
                            {
                                // The batch rows do not follow the order of the tests: the phone
                                // fields take rows 15 to 17, the address fields rows 10 to 14, and
                                // POEmail row 18, all between PODesignation at 9 and BatchNumber
                                // at 19.
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "BatchNumber(F)";
                                aRangeSchemaErr2.Value2 = "19";
                            }
                            else if (eRef.Name.LocalName == "BatchDate")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "BatchDate(F)";
                                aRangeSchemaErr2.Value2 = "20";
                            }
                            else if (eRef.Name.LocalName == "MonthOfReport")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "MonthOfReport(F)";
                                aRangeSchemaErr2.Value2 = "21";
                            }
                            else if (eRef.Name.LocalName == "YearOfReport")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "YearOfReport(F)";
                                aRangeSchemaErr2.Value2 = "22";
                            }
                            else if (eRef.Name.LocalName == "OperationalMode")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "OperationalMode(F)";
                                aRangeSchemaErr2.Value2 = "23";
                            }
                            else if (eRef.Name.LocalName == "BatchType")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "BatchType(F)";
                                aRangeSchemaErr2.Value2 = "24";
                            }
                            else if (eRef.Name.LocalName == "OriginalBatchID")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "OriginalBatchID(F)";
                                aRangeSchemaErr2.Value2 = "25";
                            }
                            else if (eRef.Name.LocalName == "ReasonOfRevision")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "ReasonOfRevision(F)";
                                aRangeSchemaErr2.Value2 = "26";
                            }
                            else if (eRef.Name.LocalName == "POEmail")
                            {
                                aRangeSchemaErr.Value2 = "ARFBAT";
                                aRangeSchemaErr1.Value2 = "POEmail(F)";
                                aRangeSchemaErr2.Value2 = "18";
                            }

                            else if (eRef.Parent.Name.LocalName == "POPhone")
                            {
                                // Telephone, Mobile and Fax are recognised only under POPhone; any
                                // other child of POPhone leaves the row unchanged.
                                if (eRef.Name.LocalName == "Telephone")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "Telephone(F)";
                                    aRangeSchemaErr2.Value2 = "15";
                                }
                                else if (eRef.Name.LocalName == "Mobile")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "Mobile(F)";
                                    aRangeSchemaErr2.Value2 = "16";
                                }
                                else if (eRef.Name.LocalName == "Fax")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "Fax(F)";
                                    aRangeSchemaErr2.Value2 = "17";
                                }

                            }
                            else if (eRef.Parent.Name.LocalName == "POAddress")
                            {
                                // Address fields are recognised only under POAddress and map to
                                // rows 10 to 14, from Address to CountryCode; other children leave
                                // the row unchanged.
                                if (eRef.Name.LocalName == "Address")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "Address(F)";
                                    aRangeSchemaErr2.Value2 = "10";
                                }
                                else if (eRef.Name.LocalName == "City")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "City(F)";
                                    aRangeSchemaErr2.Value2 = "11";
                                }
                                else if (eRef.Name.LocalName == "StateCode")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "StateCode(F)";
                                    aRangeSchemaErr2.Value2 = "12";
                                }
                                else if (eRef.Name.LocalName == "PinCode")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "PinCode(F)";
                                    aRangeSchemaErr2.Value2 = "13";
                                }
                                else if (eRef.Name.LocalName == "CountryCode")
                                {
                                    aRangeSchemaErr.Value2 = "ARFBAT";
                                    aRangeSchemaErr1.Value2 = "CountryCode(F)";
                                    aRangeSchemaErr2.Value2 = "14";
                                }

                            }

                            else if (eRef.Parent.Name.LocalName == "Report")
                            {
                                // The key is the ReportSerialNum sibling of the failing element;
                                // the first such sibling wins.
                                foreach (var report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "ReportSerialNum")
                                    {
                                        reptSrl = report.Value.ToString();
                                        break;
                                    }
                                }
                                string ArfRptRw = "";
                                // Searches column B of ARFRPT from row 6 to 1000, trimming each
                                // cell, for the serial number; the first match gives the row.
                                // Example: serial 7 found in B9 makes the row 9. Without a match
                                // the row stays an empty string.
                                for (int rpt = 6; rpt <= 1000; rpt++)
                                {
                                    arfRptRange = (Excel.Range)arfRptSheet.Cells[rpt, "B"];
                                    if (arfRptRange.Value2 != null)
                                    {
                                        if (reptSrl == arfRptRange.Value2.ToString().Trim())
                                        {
                                            ArfRptRw = rpt.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFRPT";
                                // Looks up the element's column label in ARFRPT.xml, in the Column
                                // Mapping folder under the folder named by the Path setting beside
                                // the application; an element absent from the file yields an empty
                                // label.
                                string ArfRpt = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFRPT.xml", eRef.Name.LocalName.ToString());
                                // D becomes the element name followed by its label in parentheses;
                                // e.g. an element X whose label is C gives X(C), and a missing
                                // label gives X().
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + ArfRpt + ")";
                                aRangeSchemaErr2.Value2 = ArfRptRw;

                            }
                            else if (eRef.Parent.Name.LocalName == "SuspicionDetails")
                            {
                                // For children of SuspicionDetails the serial number sits one
                                // level higher, beside SuspicionDetails inside the report, so the
                                // grandparent's children are searched.
                                foreach (XElement rep in eRef.Parent.Parent.Elements())
                                {
                                    if (rep.Name.LocalName == "ReportSerialNum")
                                    {
                                        reptSrl = rep.Value.ToString();
                                        break;
                                    }
                                }
                                string ArfRptRw = "";
                                for (int rpt = 6; rpt <= 1000; rpt++)
                                {
                                    arfRptRange = (Excel.Range)arfRptSheet.Cells[rpt, "B"];
                                    if (arfRptRange.Value2 != null)
                                    {
                                        if (reptSrl == arfRptRange.Value2.ToString().Trim())
                                        {
                                            ArfRptRw = rpt.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFRPT";
                                string ArfRpt = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFRPT.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + ArfRpt + ")";
                                aRangeSchemaErr2.Value2 = ArfRptRw;

                            }

                            else if (eRef.Parent.Name.LocalName == "AccountDetails")
                            {
                                // An account is identified by its AccountNumber sibling, searched
                                // in column D of ARFACC from row 6 with each cell trimmed.
                                string ArfAccBrcRef = "";
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "AccountNumber")
                                    {
                                        ArfAccBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string arfErrorLineNum = "";
                                for (int accRow = 6; accRow <= 1000; accRow++)
                                {
                                    // Empty cells are skipped, not treated as the end, so gaps in
                                    // the sheet do not stop the search before row 1000.
                                    arfAccRang = (Excel.Range)arfAccSheet.Cells[accRow, "D"];
                                    if (arfAccRang.Value2 != null)
                                    {
                                        if (ArfAccBrcRef == arfAccRang.Value2.ToString().Trim())
                                        {
                                            arfErrorLineNum = accRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFACC";
                                string arfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFACC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfElem + ")";
                                aRangeSchemaErr2.Value2 = arfErrorLineNum;

                            }

                            else if (eRef.Parent.Name.LocalName == "Branch")
                            {
                                // A branch is identified by its BranchRefNum sibling, matched in
                                // column C of ARFBRC without trimming, so a cell with trailing
                                // spaces does not match.
                                string ArfAccBrcRef = "";
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        ArfAccBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string arfErrorLineNum = "";
                                for (int BRow = 6; BRow <= 1000; BRow++)
                                {
                                    arfBrcRange = (Excel.Range)arfBrcSheet.Cells[BRow, "C"];
                                    if (arfBrcRange.Value2 != null)
                                    {
                                        if (ArfAccBrcRef == arfBrcRange.Value2.ToString())
                                        {
                                            arfErrorLineNum = BRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                // The row stays an empty string when no cell in C matches the
                                // reference.
                                aRangeSchemaErr.Value2 = "ARFBRC";
                                string arfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfElem + ")";
                                aRangeSchemaErr2.Value2 = arfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "Branch")
                            {
                                string ArfAccBrcRef = "";
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        ArfAccBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string arfErrorLineNum = "";
                                for (int BRow = 6; BRow <= 1000; BRow++)
                                {
                                    arfBrcRange = (Excel.Range)arfBrcSheet.Cells[BRow, "C"];
                                    if (arfBrcRange.Value2 != null)
                                    {
                                        if (ArfAccBrcRef == arfBrcRange.Value2.ToString())
                                        {
                                            arfErrorLineNum = BRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFBRC";
                                string arfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfElem + ")";
                                aRangeSchemaErr2.Value2 = arfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "BranchDetails")
                            {
                                // Children of BranchDetails reach BranchRefNum through the
                                // grandparent, the element that holds BranchDetails.
                                string ArfAccBrcRef = "";
                                foreach (XElement report in eRef.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        ArfAccBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string arfErrorLineNum = "";
                                for (int BRow = 6; BRow <= 1000; BRow++)
                                {
                                    arfBrcRange = (Excel.Range)arfBrcSheet.Cells[BRow, "C"];
                                    if (arfBrcRange.Value2 != null)
                                    {
                                        if (ArfAccBrcRef == arfBrcRange.Value2.ToString())
                                        {
                                            arfErrorLineNum = BRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFBRC";
                                string arfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfElem + ")";
                                aRangeSchemaErr2.Value2 = arfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "BranchAddress")
                            {
                                // BranchAddress sits one level deeper, inside BranchDetails, so
                                // BranchRefNum is sought among the great-grandparent's children
                                // before searching column C of ARFBRC.
                                string ArfAccBrcRef = "";
                                foreach (XElement report in eRef.Parent.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        ArfAccBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string arfErrorLineNum = "";
                                for (int BRow = 6; BRow <= 1000; BRow++)
                                {
                                    arfBrcRange = (Excel.Range)arfBrcSheet.Cells[BRow, "C"];
                                    if (arfBrcRange.Value2 != null)
                                    {
                                        if (ArfAccBrcRef == arfBrcRange.Value2.ToString())
                                        {
                                            arfErrorLineNum = BRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFBRC";
                                string arfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfElem + ")";
                                aRangeSchemaErr2.Value2 = arfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "BranchPhone")
                            {
                                // Same three-level climb as for BranchAddress, applied to the
                                // phone fields of a branch.
                                string ArfAccBrcRef = "";
                                foreach (XElement report in eRef.Parent.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        ArfAccBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string arfErrorLineNum = "";
                                for (int BRow = 6; BRow <= 1000; BRow++)
                                {
                                    arfBrcRange = (Excel.Range)arfBrcSheet.Cells[BRow, "C"];
                                    if (arfBrcRange.Value2 != null)
                                    {
                                        if (ArfAccBrcRef == arfBrcRange.Value2.ToString())
                                        {
                                            arfErrorLineNum = BRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFBRC";
                                string arfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfElem + ")";
                                aRangeSchemaErr2.Value2 = arfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "Transaction")
                            {
                                // flag records whether a TransactionID sibling was found; the
                                // search then uses column F of ARFTRN without trimming.
                                string ArfTRNRef = "";
                                int flag = 0;
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "TransactionID")
                                    {
                                        ArfTRNRef = report.Value.ToString();
                                        flag++;
                                        break;
                                    }
                                }
                                string arfErrorLineNum = "";
                                for (int AccRow = 6; AccRow <= 1000; AccRow++)
                                {
                                    arfTrnRange = (Excel.Range)arfTrnSheet.Cells[AccRow, "F"];
                                    if (arfTrnRange.Value2 != null)
                                    {
                                        if (ArfTRNRef == arfTrnRange.Value2.ToString())
                                        {
                                            arfErrorLineNum = AccRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFTRN";
                                string arfTrnElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFTRN.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfTrnElem + ")";
                                // With no TransactionID the row cell receives six spaces instead
                                // of a row number; with an id that matches no row it receives an
                                // empty string.
                                if (flag == 0)
                                {
                                    aRangeSchemaErr2.Value2 = "      ";
                                }
                                else
                                {
                                    aRangeSchemaErr2.Value2 = arfErrorLineNum;
                                }
                            }
                            else if (eRef.Parent.Name.LocalName == "ProductTransaction")
                            {
                                // For ProductTransaction children the TransactionID is a sibling
                                // of ProductTransaction, so the grandparent's children are
                                // searched; the row comes from column F of ARFTRN, as for a
                                // transaction.
                                string ArfTPNRef = "";
                                int flag = 0;
                                foreach (XElement report in eRef.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "TransactionID")
                                    {
                                        ArfTPNRef = report.Value.ToString();
                                        flag++;
                                        break;
                                    }
                                }
                                string arfErrLineNum = "";
                                for (int TPNRow = 6; TPNRow <= 1000; TPNRow++)
                                {
                                    arfTrnRange = (Excel.Range)arfTrnSheet.Cells[TPNRow, "F"];
                                    if (arfTrnRange.Value2 != null)
                                    {
                                        if (ArfTPNRef == arfTrnRange.Value2.ToString())
                                        {
                                            arfErrLineNum = TPNRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "ARFTRN";
                                string arfTPNElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFTRN.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfTPNElem + ")";
                                if (flag == 0)
                                {
                                    aRangeSchemaErr2.Value2 = "      ";
                                }
                                else
                                {
                                    aRangeSchemaErr2.Value2 = arfErrLineNum;
                                }
                            }
                            else if (eRef.Parent.Name.LocalName == "PersonDetails")
                            {
                                // Reads PersonName as the key and counts Individual and
                                // LegalPerson children. Unlike the other searches this loop does
                                // not stop early, so the last PersonName wins.
                                string ArfINpRef = "";
                                int indFlag = 0;
                                int lpFlag = 0;
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "PersonName")
                                    {
                                        ArfINpRef = report.Value.ToString();
                                    }
                                    else if (report.Name.LocalName == "LegalPerson")
                                    {
                                        lpFlag++;
                                    }
                                    else if (report.Name.LocalName == "Individual")
                                    {
                                        indFlag++;
                                    }
                                }
                                // A person with an Individual child is looked up in column E of
                                // ARFINP, otherwise one with a LegalPerson child in column E of
                                // ARFLPE; with neither, the row is left unchanged. If both exist,
                                // ARFINP is chosen.
                                if (indFlag > 0)
                                {
                                    string arfinpErrLineNum = "";
                                    for (int INPRow = 6; INPRow <= 1000; INPRow++)
                                    {
                                        arfINPRange = (Excel.Range)arfINPSheet.Cells[INPRow, "E"];
                                        if (arfINPRange.Value2 != null)
                                        {
                                            if (ArfINpRef == arfINPRange.Value2.ToString())
                                            {
                                                arfinpErrLineNum = INPRow.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    // The name match in column E is untrimmed and exact, so the
                                    // sheet must hold PersonName in the same form as the XML.
                                    aRangeSchemaErr.Value2 = "ARFINP";
                                    string arfINpElem = "";
                                    if (eRef.Parent.Name.LocalName == "CommunicationAddress" || eRef.Parent.Name.LocalName == "SecondAddress")
                                    {
                                        arfINpElem = getAddressInpLpe(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", eRef.Name.LocalName.ToString(), eRef.Parent.Name.LocalName.ToString());
                                    }
                                    else
                                    {
                                        arfINpElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", eRef.Name.LocalName.ToString());
                                    }
                                    aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfINpElem + ")";
                                    aRangeSchemaErr2.Value2 = arfinpErrLineNum;
                                }
                                else if (lpFlag > 0)
                                {
                                    string arflpErrLineNum = "";
                                    for (int LPRow = 6; LPRow <= 1000; LPRow++)
                                    {
                                        arfLPERange = (Excel.Range)arfLPESheet.Cells[LPRow, "E"];
                                        if (arfLPERange.Value2 != null)
                                        {
                                            if (ArfINpRef == arfLPERange.Value2.ToString())
                                            {
                                                arflpErrLineNum = LPRow.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    aRangeSchemaErr.Value2 = "ARFLPE";
                                    string arfLPEElem = "";
                                    if (eRef.Parent.Name.LocalName == "CommunicationAddress" || eRef.Parent.Name.LocalName == "SecondAddress")
                                    {
                                        arfLPEElem = getAddressInpLpe(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", eRef.Name.LocalName.ToString(), eRef.Parent.Name.LocalName.ToString());
                                    }
                                    else
                                    {
                                        arfLPEElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", eRef.Name.LocalName.ToString());
                                    }
                                    aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfLPEElem + ")";
                                    aRangeSchemaErr2.Value2 = arflpErrLineNum;
                                }
                            }
                            else if (eRef.Parent.Parent?.Name.LocalName == "PersonDetails")
                            {
                                // For elements one level below PersonDetails, such as fields of an
                                // address block, the key and both flags come from the
                                // grandparent's children.
                                string ArfINpRef = "";
                                int indFlag = 0;
                                int lpFlag = 0;
                                foreach (XElement report in eRef.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "PersonName")
                                    {
                                        ArfINpRef = report.Value.ToString();
                                    }
                                    else if (report.Name.LocalName == "LegalPerson")
                                    {
                                        lpFlag++;
                                    }
                                    else if (report.Name.LocalName == "Individual")
                                    {
                                        indFlag++;
                                    }
                                }
                                if (indFlag > 0)
                                {
                                    string arfinpErrLineNum = "";
                                    for (int INPRow = 6; INPRow <= 1000; INPRow++)
                                    {
                                        arfINPRange = (Excel.Range)arfINPSheet.Cells[INPRow, "E"];
                                        if (arfINPRange.Value2 != null)
                                        {
                                            if (ArfINpRef == arfINPRange.Value2.ToString())
                                            {
                                                arfinpErrLineNum = INPRow.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    aRangeSchemaErr.Value2 = "ARFINP";
                                    string arfINpElem = "";
                                    // Fields inside CommunicationAddress or SecondAddress are
                                    // looked up under that block's own node in the mapping file,
                                    // so the same field name takes the label stored for its block.
                                    if (eRef.Parent.Name.LocalName == "CommunicationAddress" || eRef.Parent.Name.LocalName == "SecondAddress")
                                    {
                                        arfINpElem = getAddressInpLpe(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", eRef.Name.LocalName.ToString(), eRef.Parent.Name.LocalName.ToString());
                                    }
                                    else
                                    {
                                        arfINpElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFINP.xml", eRef.Name.LocalName.ToString());
                                    }
                                    aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfINpElem + ")";
                                    aRangeSchemaErr2.Value2 = arfinpErrLineNum;
                                }
                                else if (lpFlag > 0)
                                {
                                    string arflpErrLineNum = "";
                                    for (int LPRow = 6; LPRow <= 1000; LPRow++)
                                    {
                                        // Legal persons are searched in column E of ARFLPE from
                                        // row 6, untrimmed, as individuals are in ARFINP.
                                        arfLPERange = (Excel.Range)arfLPESheet.Cells[LPRow, "E"];
                                        if (arfLPERange.Value2 != null)
                                        {
                                            if (ArfINpRef == arfLPERange.Value2.ToString())
                                            {
                                                arflpErrLineNum = LPRow.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    aRangeSchemaErr.Value2 = "ARFLPE";
                                    string arfLPEElem = "";
                                    if (eRef.Parent.Name.LocalName == "CommunicationAddress" || eRef.Parent.Name.LocalName == "SecondAddress")
                                    {
                                        arfLPEElem = getAddressInpLpe(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", eRef.Name.LocalName.ToString(), eRef.Parent.Name.LocalName.ToString());
                                    }
                                    else
                                    {
                                        arfLPEElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\ARFLPE.xml", eRef.Name.LocalName.ToString());
                                    }
                                    aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + arfLPEElem + ")";
                                    aRangeSchemaErr2.Value2 = arflpErrLineNum;
                                }
                            }
                            // Alerts are turned off so that SaveAs overwrites xlsTmpPath without
                            // asking; the workbook is saved after each mapped row.
                            newXmlAC.DisplayAlerts = false;
                            // The format argument is missing, so the saved file keeps the
                            // workbook's current format; the finally block removes a
                            // SchemaErrorExcel _files folder beside it if one was written.
                            xmlBook.SaveAs(xlsTmpPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                                Type.Missing, false, Type.Missing, Type.Missing, Type.Missing);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // Rebuilds the HTML list from the workbook still open in memory, so rows that were
                // not mapped are written as they stand.
                ErrorFileGen(xlsTmpPath,xmlBook);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing sheet or an unparsable line number, is shown in a
                // message box and swallowed; the method then returns normally to write and
                // ValidateXml.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
            finally
            {
                // The Excel processes are killed when both instances were created, and a lone first
                // instance is quit. Killing ends Excel without saving, so the readable list must
                // already be in the HTML file by now.
                if (!System.Object.ReferenceEquals(newXmlAC, null) && !System.Object.ReferenceEquals(newClientAC, null))
                {
                    xmlBook.EnableAutoRecover = false;
                    if (!System.Object.ReferenceEquals(xlsBook, null))
                        xlsBook.EnableAutoRecover = false;
                    ExcelKiller(newXmlAC, newClientAC);
                }
                else if (!System.Object.ReferenceEquals(newXmlAC, null))
                    newXmlAC.Quit();
                // Each range variable was reassigned many times in the loops, so only its last
                // object is released here; the earlier wrappers are left to the garbage collector,
                // which the repeated Collect calls below run.
                if (aRangeSchemaErr != null)
                    Marshal.ReleaseComObject(aRangeSchemaErr);
                if (aRangeSchemaErr1 != null)
                    Marshal.ReleaseComObject(aRangeSchemaErr1);
                if (aRangeSchemaErr2 != null)
                    Marshal.ReleaseComObject(aRangeSchemaErr2);
                if (newSheetSchemaErr != null)
                    Marshal.ReleaseComObject(newSheetSchemaErr);
                if (arfRptRange != null)
                    Marshal.ReleaseComObject(arfRptRange);
                if (arfAccRang != null)
                    Marshal.ReleaseComObject(arfAccRang);
                if (arfBrcRange != null)
                    Marshal.ReleaseComObject(arfBrcRange);
                if (arfTrnRange != null)
                    Marshal.ReleaseComObject(arfTrnRange);
                if (arfINPRange != null)
                    Marshal.ReleaseComObject(arfINPRange);
                if (arfLPERange != null)
                    Marshal.ReleaseComObject(arfLPERange);
                if (arfTrnSheet != null)
                    Marshal.ReleaseComObject(arfTrnSheet);
                if (arfINPSheet != null)
                    Marshal.ReleaseComObject(arfINPSheet);
                if (arfAccSheet != null)
                    Marshal.ReleaseComObject(arfAccSheet);
                if (arfBrcSheet != null)
                    Marshal.ReleaseComObject(arfBrcSheet);
                if (arfLPESheet != null)
                    Marshal.ReleaseComObject(arfLPESheet);
                if (arfRptSheet != null)
                    Marshal.ReleaseComObject(arfRptSheet);
                // The collections come after the processes are killed and let finalizers of the
                // remaining COM wrappers run.
                GC.Collect();
                GC.Collect();
                GC.Collect();
                GC.Collect();
                for (int j = 0; j <= 30; j++)
                {
                    GC.Collect();
                }
                // Only the three temporary files are removed; the XML, the client workbook and the
                // HTML list stay.
                if (File.Exists(xlsTmpPath))
                {
                    File.Delete(xlsTmpPath);
                }
                if (File.Exists(xmlTmpPath))
                {
                    File.Delete(xmlTmpPath);
                }
                if (File.Exists(InputClientExcelCpy))
                {
                    File.Delete(InputClientExcelCpy);
                }
                // When backups are enabled, the backup made by write still holds the raw
                // line-number list, so it is deleted and copied again from the rewritten HTML
                // file, its name rebuilt from shortname and the timestamp field.
                if (Boolean.Parse(ConfigurationManager.AppSettings["IsErrorBackUpEnabled"].Split('~')[0]))
                {
                    File.Delete(OutFilePath + "\\" + ConfigurationManager.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + shortname + "_Schema_Errors_" + timestamp + ".html");
                    string originalFile = OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html";
                    File.Copy(originalFile,(OutFilePath + "\\" + ConfigurationManager.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + shortname + "_Schema_Errors_" + timestamp + ".html"));
                }
                // Removes the companion folder named after xlsTmpPath's stem plus _files, with all
                // its contents.
                if (Directory.Exists(OutFilePath + "\\SchemaErrorExcel" + fileTimeStamp + "_files"))
                {
                    Directory.Delete(OutFilePath + "\\SchemaErrorExcel" + fileTimeStamp + "_files", true);
                }
            }
        }

        /// <summary>
        /// Maps the error list to the client workbook for report id 1001, in the same way as
        /// SchemaErrorResolver but against the sheets CRFBAT, CRFRPT, CRFBRC and CRFTRN.
        /// Transactions are keyed by CurrencySerialNum in column D of CRFTRN, and report summary
        /// fields by the ReportSerialNum beside ReportSummary.
        /// </summary>
        private void SchemaErrorResolverCcr(string xmlFilePath, string OriginalFileNm,string ClientExcel)
        {
            string Ext = getExt(ClientExcel);
            string OutPutExt = "";
            string providerStr1 = getConnStr1(Ext);
            string providerStr2 = getConnStr2(Ext);
            // Shared stamp for the temporary workbook's name and for both _files folders removed
            // at the end.
            string fileTimeStamp = DateTime.Now.ToString("dd_MM-yy_hh_mm_ss");
            string xlsTmpPath = OutFilePath + "\\SchemaErrorExcel" + fileTimeStamp + ".xls";
            string xmlTmpPath = OutFilePath + "\\New Microsoft Office Excel 97-2003 Worksheet" + DateTime.Now.ToString("dd_MM-yy_hh_mm_ss") + ".xls";
            string InputClientExcelCpy = OutFilePath + "\\InputClientExcelCpy" + DateTime.Now.ToString("dd_MM_yy_hh_mm_ss") + ".xls";
            // Both copies are made outside the try block, so a copy failure skips the cleanup and
            // reaches the caller.
            File.Copy(OriginalFileNm, xmlTmpPath);
            File.Copy(ClientExcels, InputClientExcelCpy);
            string reptSrl = "";
            XElement eRef = null;
            Excel.ApplicationClass newXmlAC = null;
            Excel.ApplicationClass newClientAC = null;
            Excel.Workbook xmlBook = null;
            Excel.Workbook xlsBook = null;
            Excel.Worksheet CrfTrnSheet = null;
            Excel.Worksheet CrfBrcSheet = null;
            Excel.Worksheet CrfRptSheet = null;
            Excel.Worksheet newSheetSchemaErr = null;
            Excel.Range aRangeSchemaErr = null;
            Excel.Range aRangeSchemaErr1 = null;
            Excel.Range aRangeSchemaErr2 = null;
            Excel.Range CrfRptRange = null;
            Excel.Range CrfBrcRang = null;
            Excel.Range crfTrnRange = null;
          
            try
            {
                newXmlAC = new Excel.ApplicationClass();
                xmlBook = newXmlAC.Workbooks.Open(xmlTmpPath, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);

                newClientAC = new Excel.ApplicationClass();
                xlsBook = newClientAC.Workbooks.Open(InputClientExcelCpy, 0, false, 5, "", "", true, Excel.XlPlatform.xlWindows, "\t", false, false, 0, true, null, null);
                // Only three client sheets are needed here; a missing one throws into the catch,
                // leaving the raw list in place.
                CrfTrnSheet = xlsBook.Sheets["CRFTRN"] as Excel.Worksheet;
                CrfBrcSheet = xlsBook.Sheets["CRFBRC"] as Excel.Worksheet;
                CrfRptSheet = xlsBook.Sheets["CRFRPT"] as Excel.Worksheet;
                newSheetSchemaErr = xmlBook.Sheets["New Microsoft Office Excel 97-2"] as Excel.Worksheet;
                // Same scan as the other resolver: rows 2 to 1000 of column C, stopping at the
                // first empty cell.
                for (int errorRow = 2; errorRow <= 1000; errorRow++)
                {
                    aRangeSchemaErr = (Excel.Range)newSheetSchemaErr.Cells[errorRow, "C"];
                    if (aRangeSchemaErr.Value2 != null)
                    {
                        int lineNum = int.Parse(aRangeSchemaErr.Value2.ToString());
                        aRangeSchemaErr1 = (Excel.Range)newSheetSchemaErr.Cells[errorRow, "D"];
                        aRangeSchemaErr2 = (Excel.Range)newSheetSchemaErr.Cells[errorRow, "E"];
                        // The XML is reloaded with line information for every row, so each element
                        // knows the line its start tag begins on.
                        var doc = XDocument.Load(xmlFilePath, LoadOptions.SetLineInfo);
                        var e = from x in doc.Descendants()
                                let l = (IXmlLineInfo)x
                                where l.LineNumber == lineNum
                                select x;
                        // Only a single element starting on the error line is mapped; otherwise C,
                        // D and E keep their raw values.
                        if (e.Count() == 1)
                        {
                            eRef = e.First();
                            // Batch header fields go to CRFBAT with F in the column slot and fixed
                            // rows; ReportType gives CRFBAT, ReportType(F) and 2.
                            if (eRef.Name.LocalName == "ReportType")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "ReportType(F)";
                                aRangeSchemaErr2.Value2 = "2";
                            }
                            else if (eRef.Name.LocalName == "ReportFormatType")
                            {
                            }
                            else if (eRef.Name.LocalName == "DataStructureVersion")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "DataStructureVersion(F)";
                                aRangeSchemaErr2.Value2 = "3";
                            }
                            else if (eRef.Name.LocalName == "GenerationUtilityVersion")
                            {
                            }
                            else if (eRef.Name.LocalName == "DataSource")
                            {
                            }
                            else if (eRef.Name.LocalName == "ReportingEntityName")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "ReportingEntityName(F)";
                                aRangeSchemaErr2.Value2 = "4";
                            }
                            else if (eRef.Name.LocalName == "ReportingEntityCategory")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "ReportingEntityCategory(F)";
                                aRangeSchemaErr2.Value2 = "5";
                            }
                            else if (eRef.Name.LocalName == "RERegistrationNumber")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "RERegistrationNumber(F)";
                                aRangeSchemaErr2.Value2 = "6";
                            }
                            else if (eRef.Name.LocalName == "FIUREID")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "FIUREID(F)";
                                aRangeSchemaErr2.Value2 = "7";
                            }
                            else if (eRef.Name.LocalName == "POName")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "POName(F)";
                                aRangeSchemaErr2.Value2 = "8";
                            }
                            else if (eRef.Name.LocalName == "PODesignation")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "PODesignation(F)";
                                aRangeSchemaErr2.Value2 = "9";
                            }
                            else if (eRef.Name.LocalName == "BatchNumber")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "BatchNumber(F)";
                                aRangeSchemaErr2.Value2 = "19";
                            }
                            else if (eRef.Name.LocalName == "BatchDate")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "BatchDate(F)";
                                aRangeSchemaErr2.Value2 = "20";
                            }
                            else if (eRef.Name.LocalName == "MonthOfReport")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "MonthOfReport(F)";
                                aRangeSchemaErr2.Value2 = "21";
                            }
                            else if (eRef.Name.LocalName == "YearOfReport")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "YearOfReport(F)";
                                aRangeSchemaErr2.Value2 = "22";
                            }
                            else if (eRef.Name.LocalName == "OperationalMode")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "OperationalMode(F)";
                                aRangeSchemaErr2.Value2 = "23";
                            }
                            else if (eRef.Name.LocalName == "BatchType")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "BatchType(F)";
                                aRangeSchemaErr2.Value2 = "24";
                            }
                            else if (eRef.Name.LocalName == "OriginalBatchID")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "OriginalBatchID(F)";
                                aRangeSchemaErr2.Value2 = "25";
                            }
                            else if (eRef.Name.LocalName == "ReasonOfRevision")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "ReasonOfRevision(F)";
                                aRangeSchemaErr2.Value2 = "26";
                            }
                            else if (eRef.Name.LocalName == "POEmail")
                            {
                                aRangeSchemaErr.Value2 = "CRFBAT";
                                aRangeSchemaErr1.Value2 = "POEmail(F)";
                                aRangeSchemaErr2.Value2 = "18";
                            }
                            else if (eRef.Parent.Name.LocalName == "POPhone")
                            {
                                // Phone fields are recognised only under POPhone and map to rows
                                // 15 to 17.
                                if (eRef.Name.LocalName == "Telephone")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "Telephone(F)";
                                    aRangeSchemaErr2.Value2 = "15";
                                }
                                else if (eRef.Name.LocalName == "Mobile")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "Mobile(F)";
                                    aRangeSchemaErr2.Value2 = "16";
                                }
                                else if (eRef.Name.LocalName == "Fax")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "Fax(F)";
                                    aRangeSchemaErr2.Value2 = "17";
                                }

                            }
                            else if (eRef.Parent.Name.LocalName == "POAddress")
                            {
                                // Address fields under POAddress map to rows 10 to 14, from
                                // Address to CountryCode.
                                if (eRef.Name.LocalName == "Address")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "Address(F)";
                                    aRangeSchemaErr2.Value2 = "10";
                                }
                                else if (eRef.Name.LocalName == "City")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "City(F)";
                                    aRangeSchemaErr2.Value2 = "11";
                                }
                                else if (eRef.Name.LocalName == "StateCode")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "StateCode(F)";
                                    aRangeSchemaErr2.Value2 = "12";
                                }
                                else if (eRef.Name.LocalName == "PinCode")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "PinCode(F)";
                                    aRangeSchemaErr2.Value2 = "13";
                                }
                                else if (eRef.Name.LocalName == "CountryCode")
                                {
                                    aRangeSchemaErr.Value2 = "CRFBAT";
                                    aRangeSchemaErr1.Value2 = "CountryCode(F)";
                                    aRangeSchemaErr2.Value2 = "14";
                                }

                            }
                          
                    
                            else if (eRef.Parent.Name.LocalName == "Report")
                            {
                                // The ReportSerialNum beside the failing element is the key; it is
                                // searched in column B of CRFRPT from row 6, each cell trimmed.
                                foreach (var report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "ReportSerialNum")
                                    {
                                        reptSrl = report.Value.ToString();
                                        break;
                                    }
                                }
                                string CrfRptRw = "";
                                for (int rpt = 6; rpt <= 1000; rpt++)
                                {
                                    CrfRptRange = (Excel.Range)CrfRptSheet.Cells[rpt, "B"];
                                    if (CrfRptRange.Value2 != null)
                                    {
                                        if (reptSrl == CrfRptRange.Value2.ToString().Trim())
                                        {
                                            CrfRptRw = rpt.ToString();
                                            break;
                                        }
                                    }
                                }
                                // The label comes from CRFRPT.xml in the Column Mapping folder; an
                                // element missing from that file gives an empty pair of
                                // parentheses in D.
                                aRangeSchemaErr.Value2 = "CRFRPT";
                                string CrfRpt = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFRPT.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfRpt + ")";
                                aRangeSchemaErr2.Value2 = CrfRptRw;

                            }
                            else if (eRef.Parent.Name.LocalName == "ReportSummary")
                            {
                                // Children of ReportSummary take the serial number from the
                                // enclosing report, one level up.
                                foreach (XElement rep in eRef.Parent.Parent.Elements())
                                {
                                    if (rep.Name.LocalName == "ReportSerialNum")
                                    {
                                        reptSrl = rep.Value.ToString();
                                        break;
                                    }
                                }
                                string CrfRptRw = "";
                                for (int rpt = 6; rpt <= 1000; rpt++)
                                {
                                    CrfRptRange = (Excel.Range)CrfRptSheet.Cells[rpt, "B"];
                                    if (CrfRptRange.Value2 != null)
                                    {
                                        if (reptSrl == CrfRptRange.Value2.ToString().Trim())
                                        {
                                            CrfRptRw = rpt.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "CRFRPT";
                                string CrfRpt = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFRPT.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfRpt + ")";
                                aRangeSchemaErr2.Value2 = CrfRptRw;

                            }

                            else if (eRef.Parent.Name.LocalName == "Branch")
                            {
                                // Branch records use BranchRefNum, matched untrimmed in column C
                                // of CRFBRC from row 6.
                                string CrfBrcRef = "";
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        CrfBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string CrfErrorLineNum = "";
                                for (int CrfBRow = 6; CrfBRow <= 1000; CrfBRow++)
                                {
                                    CrfBrcRang = (Excel.Range)CrfBrcSheet.Cells[CrfBRow, "C"];
                                    if (CrfBrcRang.Value2 != null)
                                    {
                                        if (CrfBrcRef == CrfBrcRang.Value2.ToString())
                                        {
                                            CrfErrorLineNum = CrfBRow.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "CRFBRC";
                                string CrfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfElem + ")";
                                aRangeSchemaErr2.Value2 = CrfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "Branch")
                            {
                                string CrfBrcRef = "";
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        CrfBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string CrfErrorLineNum = "";
                                for (int CrfBRow = 6; CrfBRow <= 1000; CrfBRow++)
                                {
                                    CrfBrcRang = (Excel.Range)CrfBrcSheet.Cells[CrfBRow, "C"];
                                    if (CrfBrcRang.Value2 != null)
                                    {
                                        if (CrfBrcRef == CrfBrcRang.Value2.ToString())
                                        {
                                            CrfErrorLineNum = CrfBRow.ToString();
                                            break;
                                        }

                                    }
                                }
                                aRangeSchemaErr.Value2 = "CRFBRC";
                                string CrfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfElem + ")";
                                aRangeSchemaErr2.Value2 = CrfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "BranchDetails")
                            {
                                string CrfBrcRef = "";
                                // Children of BranchDetails reach BranchRefNum through the
                                // grandparent; BranchAddress and BranchPhone below go one level
                                // further, to the great-grandparent.
                                foreach (XElement report in eRef.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        CrfBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string CrfErrorLineNum = "";
                                for (int CrfBRow = 6; CrfBRow <= 1000; CrfBRow++)
                                {
                                    CrfBrcRang = (Excel.Range)CrfBrcSheet.Cells[CrfBRow, "C"];
                                    if (CrfBrcRang.Value2 != null)
                                    {
                                        if (CrfBrcRef == CrfBrcRang.Value2.ToString())
                                        {
                                            CrfErrorLineNum = CrfBRow.ToString();
                                            break;
                                        }

                                    }
                                }
                                aRangeSchemaErr.Value2 = "CRFBRC";
                                string CrfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfElem + ")";
                                aRangeSchemaErr2.Value2 = CrfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "BranchAddress")
                            {
                                string CrfBrcRef = "";
                                // BranchAddress sits inside BranchDetails, so three Parent steps
                                // lead to the element holding BranchRefNum.
                                foreach (XElement report in eRef.Parent.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        CrfBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string CrfErrorLineNum = "";
                                for (int CrfBRow = 6; CrfBRow <= 1000; CrfBRow++)
                                {
                                    CrfBrcRang = (Excel.Range)CrfBrcSheet.Cells[CrfBRow, "C"];
                                    if (CrfBrcRang.Value2 != null)
                                    {
                                        if (CrfBrcRef == CrfBrcRang.Value2.ToString())
                                        {
                                            CrfErrorLineNum = CrfBRow.ToString();
                                            break;
                                        }

                                    }
                                }
                                aRangeSchemaErr.Value2 = "CRFBRC";
                                string CrfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfElem + ")";
                                aRangeSchemaErr2.Value2 = CrfErrorLineNum;
                            }
                            else if (eRef.Parent.Name.LocalName == "BranchPhone")
                            {
                                string CrfBrcRef = "";
                                foreach (XElement report in eRef.Parent.Parent.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "BranchRefNum")
                                    {
                                        CrfBrcRef = report.Value.ToString();
                                        break;
                                    }
                                }
                                string CrfErrorLineNum = "";
                                for (int CrfBRow = 6; CrfBRow <= 1000; CrfBRow++)
                                {
                                    CrfBrcRang = (Excel.Range)CrfBrcSheet.Cells[CrfBRow, "C"];
                                    if (CrfBrcRang.Value2 != null)
                                    {
                                        if (CrfBrcRef == CrfBrcRang.Value2.ToString())
                                        {
                                            CrfErrorLineNum = CrfBRow.ToString();
                                            break;
                                        }

                                    }
                                }
                                aRangeSchemaErr.Value2 = "CRFBRC";
                                string CrfElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFBRC.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfElem + ")";
                                aRangeSchemaErr2.Value2 = CrfErrorLineNum;
                            }

                            else if (eRef.Parent.Name.LocalName == "TransactionDetails")
                            {
                                // Transaction detail fields are keyed by their CurrencySerialNum
                                // sibling, matched untrimmed in column D of CRFTRN; a missing key
                                // or no match leaves the row as an empty string.
                                string CrfTrnRef = "";
                                int flag = 0;
                                foreach (XElement report in eRef.Parent.Elements())
                                {
                                    if (report.Name.LocalName == "CurrencySerialNum")
                                    {
                                        CrfTrnRef = report.Value.ToString();
                                        flag++;
                                        break;
                                    }
                                }
                                string CrfErrorLineNum = "";
                                for (int Rpt = 6; Rpt <= 1000; Rpt++)
                                {
                                    crfTrnRange = (Excel.Range)CrfTrnSheet.Cells[Rpt, "D"];
                                    if (crfTrnRange.Value2 != null)
                                    {
                                        if (CrfTrnRef == crfTrnRange.Value2.ToString())
                                        {
                                            CrfErrorLineNum = Rpt.ToString();
                                            break;
                                        }
                                    }
                                }
                                aRangeSchemaErr.Value2 = "CRFTRN";
                                string CrfTrnElem = GetcolumnName(AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + ConfigurationManager.AppSettings["Path"] + "\\Column Mapping\\CRFTRN.xml", eRef.Name.LocalName.ToString());
                                aRangeSchemaErr1.Value2 = eRef.Name.LocalName + "(" + CrfTrnElem + ")";
                                aRangeSchemaErr2.Value2 = CrfErrorLineNum;
                            }
                        }
                        // Saving happens here for every row that has a line number, mapped or not.
                        // The first Save writes the sheet back to xmlTmpPath; SaveAs then moves
                        // the workbook to xlsTmpPath, so later Save calls write there.
                        newXmlAC.DisplayAlerts = false;
                        xmlBook.Save();
                        xmlBook.SaveAs(xlsTmpPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                            Type.Missing, false, Type.Missing, Type.Missing, Type.Missing);
                    }
                    else
                    {
                        break;
                    }
                }
                // Writes the HTML list again from the open workbook's current cells.
                ErrorFileGen(xlsTmpPath, xmlBook);
            }
            catch (Exception ex)
            {
                // Failures are shown and swallowed, so the caller carries on with the list as far
                // as it was rewritten.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Both processes are killed when both instances started; a lone first one is quit.
                if (!System.Object.ReferenceEquals(newXmlAC, null) && !System.Object.ReferenceEquals(newClientAC, null))
                {
                    xmlBook.EnableAutoRecover = false;
                    if (!System.Object.ReferenceEquals(xlsBook, null))
                        xlsBook.EnableAutoRecover = false;
                    ExcelKiller(newXmlAC, newClientAC);
                }
                else if (!System.Object.ReferenceEquals(newXmlAC, null))
                    newXmlAC.Quit();
                if (aRangeSchemaErr != null)
                    Marshal.ReleaseComObject(aRangeSchemaErr);
                if (aRangeSchemaErr1 != null)
                    Marshal.ReleaseComObject(aRangeSchemaErr1);
                if (aRangeSchemaErr2 != null)
                    Marshal.ReleaseComObject(aRangeSchemaErr2);
                if (newSheetSchemaErr != null)
                    Marshal.ReleaseComObject(newSheetSchemaErr);
                if (CrfRptRange != null)
                    Marshal.ReleaseComObject(CrfRptRange);
                if (CrfBrcRang != null)
                    Marshal.ReleaseComObject(CrfBrcRang);
                if (crfTrnRange != null)
                    Marshal.ReleaseComObject(crfTrnRange);
                if (CrfTrnSheet != null)
                    Marshal.ReleaseComObject(CrfTrnSheet);
                if (CrfBrcSheet != null)
                    Marshal.ReleaseComObject(CrfBrcSheet);
                if (CrfRptSheet != null)
                    Marshal.ReleaseComObject(CrfRptSheet);
                // Collections after the kill let the finalizers of the COM wrappers not released
                // above run.
                GC.Collect();
                for (int j = 0; j <= 30; j++)
                {
                    GC.Collect();
                }
                // Temporary copies are deleted; the original inputs are left as they were.
                if (File.Exists(xlsTmpPath))
                {
                    File.Delete(xlsTmpPath);
                }
                if (File.Exists(xmlTmpPath))
                {
                    File.Delete(xmlTmpPath);
                }
                if (File.Exists(InputClientExcelCpy))
                {
                    File.Delete(InputClientExcelCpy);
                }

                // Rebuilds the backup from the rewritten list when backups are enabled, as the
                // other resolver does; the timestamp field must still hold the value set in write.
                if (Boolean.Parse(ConfigurationManager.AppSettings["IsErrorBackUpEnabled"].Split('~')[0]))
                {
                    File.Delete(OutFilePath + "\\" + ConfigurationManager.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + shortname + "_Schema_Errors_" + timestamp + ".html");
                    string originalFile = OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html";
                    File.Copy(originalFile, (OutFilePath + "\\" + ConfigurationManager.AppSettings["IsErrorBackUpEnabled"].Split('~')[1] + "\\" + shortname + "_Schema_Errors_" + timestamp + ".html"));
                }
                if (Directory.Exists(OutFilePath + "\\SchemaErrorExcel" + fileTimeStamp + "_files"))
                {
                    Directory.Delete(OutFilePath + "\\SchemaErrorExcel" + fileTimeStamp + "_files", true);
                }
                // The first Save wrote to xmlTmpPath, so a _files folder beside that copy is
                // removed as well; its name uses fileTimeStamp.
                if (Directory.Exists(OutFilePath + "\\New Microsoft Office Excel 97-2003 Worksheet" + fileTimeStamp + "_files"))
                {
                    Directory.Delete(OutFilePath + "\\New Microsoft Office Excel 97-2003 Worksheet" + fileTimeStamp + "_files", true);
                }
            }
        }
        /// <summary>
        /// Overwrites the _Schema_Errors.html file with the resolved table: a serial number, then
        /// columns B to E of the sheet, which now hold the description, sheet name, column label
        /// and row. Column A, the Warning or Error text, is dropped. The rows are read from the
        /// open workbook passed in.
        /// </summary>
        private void ErrorFileGen(string TempExcelPath,Excel.Workbook book)
        {            
                System.Data.DataTable dt = ErrorDataTable(book);
                // A StreamWriter without append replaces the raw list at the same path, so the
                // backup step in finally copies the rewritten file.
                StreamWriter writer = new StreamWriter(OutFilePath + "\\" + Path.GetFileNameWithoutExtension(OutFilePath + "\\" + XmlFileName) + "_Schema_Errors.html");
                writer.WriteLine("<html><table border=\"1\"><tr><th>Sr.No.</th><th>Description</th><th>Sheet Name</th><th>ColumnName</th><th>RowIndex</th></tr>");
                int SrNo = 1;
                foreach (DataRow x in dt.Rows)
                {
                    // Columns 1 to 4 of the table are B to E; e.g. a mapped row becomes 1, the
                    // message, ARFBRC, X(D) and 12.
                    writer.WriteLine("<tr>" + "<td>" + SrNo + "</td><td>"
                + System.Net.WebUtility.HtmlEncode(x[dt.Columns[1]].ToString()) + "</td><td>"
                + x[dt.Columns[2]].ToString() + "</td><td>"
                + x[dt.Columns[3]].ToString() + "</td><td>"
                + x[dt.Columns[4]].ToString() + "</td></tr>");
                    SrNo++;
                }

                writer.WriteLine("</table></html>");
                writer.Close();
        }

        /// <summary>
        /// Ends the two Excel instances by process id rather than through Quit. The Hwnd of each
        /// Application is its main window handle, turned into a process id with
        /// GetWindowThreadProcessId; only processes named Excel with one of those ids are closed
        /// and killed, so other Excel windows stay open.
        /// </summary>
        private void ExcelKiller(Excel.ApplicationClass eobj,Excel.ApplicationClass eClient)
        {
            // The handles must be read while both instances are still running, before either
            // process is killed.
            int xmlHwnd = eobj.Application.Hwnd;
            int clientHwnd = eClient.Application.Hwnd;
            uint procID, procID1;
            GetWindowThreadProcessId((IntPtr)xmlHwnd, out procID);
            GetWindowThreadProcessId((IntPtr)clientHwnd, out procID1);
            Process[] Ps = Process.GetProcessesByName("Excel");
            foreach (Process proc in Ps)
            {
                if (proc.Id == procID || proc.Id == procID1)
                {
                    // CloseMainWindow only asks the window to close; Kill then ends the process
                    // regardless, so an open prompt cannot keep it running.
                    proc.CloseMainWindow();
                    proc.Kill();
                }
            }
        }

        /// <summary>
        /// Kills every process named EXCEL whose main window title contains ErrorExcel, such as an
        /// instance showing a SchemaErrorExcel temporary workbook. The name test is case-sensitive,
        /// and unlike ExcelKiller it reaches any matching instance on the machine, not only the
        /// ones this class started.
        /// </summary>
        public void KillErrorExcelProcesses()
        {
            foreach (Process proc in System.Diagnostics.Process.GetProcesses())
            {
                if (proc.ProcessName == "EXCEL")
                {
                    if (proc.MainWindowTitle.ToString().Contains("ErrorExcel"))
                    {
                        proc.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the mapping XML at mappingFile and returns the text of the first root child whose
        /// local name equals tagName, which the callers fill with the failing element's name.
        /// Example: a root child &lt;Amount&gt;G&lt;/Amount&gt; with tagName Amount gives G.
        /// Returns an empty string when nothing matches; the file is loaded again on every call.
        /// </summary>
        private string GetcolumnName(string mappingFile, string tagName)
        {
            string val = "";
            XDocument doc = XDocument.Load(mappingFile);
            foreach (XElement xe in doc.Root.Elements())
            {
                if (xe.Name.LocalName == tagName)
                {
                    val = xe.Value.ToString();
                    break;
                }
            }
            return val;
        }

        /// <summary>
        /// Two-level lookup: finds root children named parentAddress and returns the text of their
        /// child named tagName. Example:
        /// &lt;CommunicationAddress&gt;&lt;City&gt;K&lt;/City&gt;&lt;/CommunicationAddress&gt; with
        /// tagName City gives K. The outer loop does not stop, so a later block of the same name
        /// overrides an earlier match; no match gives an empty string.
        /// </summary>
        private string getAddressInpLpe(string mappingFile, string tagName,string parentAddress)
        {
            string val = "";
            XDocument doc = XDocument.Load(mappingFile);
            foreach (XElement xe in doc.Root.Elements())
            {
                if (xe.Name.LocalName == parentAddress)
                {
                    foreach (XElement r in xe.Elements())
                    {
                        if (r.Name.LocalName == tagName)
                        {
                            val = r.Value.ToString();
                            break;
                        }
                    }
                }
            }
            return val;
        }


        /// <summary>
        /// Copies the error sheet into a table of five text columns named after sheet columns A to
        /// E, starting at row 2 and stopping at the first empty cell in column A or after row 1000.
        /// Every such row must also hold values in B to D, because each Value2 is converted with
        /// ToString and an empty cell makes that throw; an empty E, left by an unmapped row, gives
        /// an empty string.
        /// </summary>
        private System.Data.DataTable ErrorDataTable(Excel.Workbook book)
        {
            System.Data.DataTable dT = new System.Data.DataTable();
            dT.Columns.Add("A");
            dT.Columns.Add("B");
            dT.Columns.Add("C");
            dT.Columns.Add("D");
            dT.Columns.Add("E");
            DataRow dr;
            // The sheet name is the copied list's file name cut to 31 characters, the same one the
            // resolvers use.
            Excel.Worksheet worksheet = book.Sheets["New Microsoft Office Excel 97-2"] as Excel.Worksheet;
            for (int i = 2; i <= 1000; i++)
            {
                Excel.Range range = (Excel.Range)worksheet.Cells[i, "A"];
                if (range.Value2 != null)
                {
                    dr = dT.NewRow();
                    dr["A"] = range.Value2.ToString();
                    Excel.Range range1 = (Excel.Range)worksheet.Cells[i, "B"];
                    dr["B"] = range1.Value2.ToString();
                    Excel.Range range2 = (Excel.Range)worksheet.Cells[i, "C"];
                    dr["C"] = range2.Value2.ToString();
                    Excel.Range range3 = (Excel.Range)worksheet.Cells[i, "D"];
                    dr["D"] = range3.Value2.ToString();
                    Excel.Range range4 = (Excel.Range)worksheet.Cells[i, "E"];
                    dr["E"] = Convert.ToString(range4.Value2);
                    // Rows keep sheet order, which gives the serial numbers in ErrorFileGen.
                    dT.Rows.Add(dr);
                }
                else
                {
                    break;
                }
            }
            return dT;
        }


        /// <summary>
        /// Runs for every schema error or warning raised while ValidateXml reads. It marks the run
        /// invalid and stores the severity, a shortened message and the position. sender is the
        /// validating reader; its LineNumber and LinePosition properties are found by reflection,
        /// and First throws if the sender lacks either one.
        /// </summary>
        private static void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            // Set even for warnings, so a document with only warnings still makes ValidateXml
            // return false.
            isValid = false;
            // The property values are read as objects, turned to text and parsed with int.Parse to
            // fill the int fields of the entry.
            IList<PropertyInfo> props = new List<PropertyInfo>(sender.GetType().GetProperties());
            // A fixed schema namespace prefix and a fixed date type reference are removed from the
            // message text. The line number stored here is the key the resolvers use to find the
            // element in the XML.
            ErrorList.Add(new ClsError
            {
                PropPubBoolIsWarning = args.Severity == XmlSeverityType.Warning,
                PropPubStrDescription = args.Message.Replace("http://www.tempuri.com/test_xsd.xsd:", "").Replace("'http://www.w3.org/2001/XMLSchema:date'", ""),
                PropPubIntLineNumber = int.Parse(props.First(p => p.Name == "LineNumber").GetValue(sender, null).ToString()),
                PropPubIntLinePosition = int.Parse(props.First(p => p.Name == "LinePosition").GetValue(sender, null).ToString()),
            });
        }

    }
}
