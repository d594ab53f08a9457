using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using FIUReporting.Classes;
using Xunit;

// The runs share the program's static state (ClsValidateXml's error list) and the message boxes,
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FIUReporting.Tests
{
    //Runs FunPubGenerateXml as the main window does, on a workbook of the Workbooks folder and a
    //new output folder, and records what the run reports: each progress step and each message box,
    //which a watcher thread closes so that the run goes on.
    class ClsTestRun
    {
        public string PropPubStrOutputFolder { get; private set; }
        public List<int> PropPubLstProgress { get; } = new List<int>();
        public List<string> PropPubLstStatus { get; } = new List<string>();
        public List<string> PropPubLstMessages { get; } = new List<string>();

        public static ClsTestRun Generate(string Workbook, string ReportId, string OutputFolder = null)
        {
            ClsTestRun run = new ClsTestRun();
            run.PropPubStrOutputFolder = OutputFolder ?? Path.Combine(Path.GetTempPath(), "FIUReportingTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(run.PropPubStrOutputFolder);
            ClsReport report = new ClsReports().FunPubSelectByReportId(int.Parse(ReportId));
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.ProgressChanged += (s, e) => { run.PropPubLstProgress.Add(e.ProgressPercentage); run.PropPubLstStatus.Add(e.UserState as string); };
            bool done = false;
            Thread watcher = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToArray().Where(f => f.GetType().Name == "MessageBoxForm"))
                    {
                        lock (run.PropPubLstMessages)
                        {
                            run.PropPubLstMessages.Add(FunPriMessageText(box));
                        }
                        box.Invoke(new Action(box.Close));
                    }
                    Thread.Sleep(50);
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
            try
            {
                new ClsGenerateXml().FunPubGenerateXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workbooks", Workbook), run.PropPubStrOutputFolder, ReportId, report.PropPubStrXSDFile, report.PropPubStrXSLTFile, worker);
            }
            finally
            {
                Volatile.Write(ref done, true);
                watcher.Join();
            }
            return run;
        }

        //The text of a message box: Mono's message box form keeps it in a private field
        private static string FunPriMessageText(Form Box)
        {
            return (string)Box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Box);
        }

        //The files the run left in the output folder, by name
        public string[] FunPubFiles()
        {
            return Directory.GetFiles(PropPubStrOutputFolder, "*", SearchOption.AllDirectories).Select(f => f.Substring(PropPubStrOutputFolder.Length + 1)).OrderBy(f => f).ToArray();
        }

        public string FunPubRead(string FileName)
        {
            return File.ReadAllText(Path.Combine(PropPubStrOutputFolder, FileName));
        }

        //The error list <Name>_<Kind>_Errors.html of a failed step, after checking that the run left
        //it, the other files named and nothing else but, when IsErrorBackUpEnabled is on, one copy
        //with the same text in the folder that the setting names
        public string FunPubErrorList(string Name, string Kind, params string[] OtherFiles)
        {
            string[] files = FunPubFiles();
            string[] setting = ConfigurationManager.AppSettings["IsErrorBackUpEnabled"].Split('~');
            string copyName = string.Join("_", Name.Split('_').Take(2));
            string[] backups = files.Where(f => Regex.IsMatch(f, "^" + setting[1] + "/" + copyName + "_" + Kind + @"_Errors_\d\d-\d\d-\d{4} \d\d\.\d\d\.\d\d\.html$")).ToArray();
            Assert.Equal(bool.Parse(setting[0]) ? 1 : 0, backups.Length);
            Assert.Equal(OtherFiles.Concat(backups).Concat(new[] { Name + "_" + Kind + "_Errors.html" }).OrderBy(f => f), files);
            string list = FunPubRead(Name + "_" + Kind + "_Errors.html");
            Assert.All(backups, b => Assert.Equal(list, FunPubRead(b)));
            return list;
        }

        //Sets a setting of the program for the runs that follow, in the settings that Mono's
        //configuration system has read from the config file and keeps
        public static void FunPubSetSetting(string Key, string Value)
        {
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            ((Configuration)system.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system)).AppSettings.Settings[Key].Value = Value;
        }

        //The data cells of each row of an error list
        public static string[][] FunPubRows(string Html)
        {
            return Regex.Matches(Html, "<tr>(.*?)</tr>").Cast<Match>()
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>().Select(c => c.Groups[1].Value).ToArray())
                .Where(r => r.Length > 0).ToArray();
        }

        //The XML <Name>.xml of the run, after checking it against the report's XSD: without a
        //handler any schema error throws, and the sequences also check the child order
        public XDocument FunPubValidXml(string Name, string ReportId, string XsdFile)
        {
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            settings.Schemas.Add(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", ReportId, XsdFile));
            using (XmlReader reader = XmlReader.Create(Path.Combine(PropPubStrOutputFolder, Name + ".xml"), settings))
            {
                while (reader.Read()) ;
            }
            return XDocument.Load(Path.Combine(PropPubStrOutputFolder, Name + ".xml"));
        }
    }
}
