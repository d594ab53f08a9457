/*
 * Runs the main window, which lists the reports from Reports.xml and passes the chosen report's
 * id, XSD and XSLT names, the workbook path and the output folder to ClsGenerateXml on a
 * background worker. The Generate button stays disabled from the start of a run until the worker
 * completes, while the generator's progress reports update the bar and status line.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FIUReporting.Classes;

namespace FIUReporting
{
    //The main window: choose a report, the client workbook and the output folder, then generate
    public partial class FrmCreateXml : Form
    {
        public FrmCreateXml()
        {
            InitializeComponent();
            // Each item is a ClsReport whose ToString gives the text the list shows, so
            // SelectedItem casts back to the report.
            foreach (ClsReport objReport in new ClsReports().FunPubSelectAll())
            {
                cmbReport.Items.Add(objReport);
            }
            if (cmbReport.Items.Count > 0)
            {
                cmbReport.SelectedIndex = 0;
            }
        }

        private void btnBrowseInput_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlgInput = new OpenFileDialog())
            {
                dlgInput.Filter = "Excel workbooks (*.xlsx;*.xlsm;*.xls)|*.xlsx;*.xlsm;*.xls|All files (*.*)|*.*";
                if (dlgInput.ShowDialog(this) == DialogResult.OK)
                {
                    txtInputFile.Text = dlgInput.FileName;
                }
            }
        }

        private void btnBrowseOutput_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlgOutput = new FolderBrowserDialog())
            {
                if (dlgOutput.ShowDialog(this) == DialogResult.OK)
                {
                    txtOutputFolder.Text = dlgOutput.SelectedPath;
                }
            }
        }

        //Generation runs on the background worker, which reports each step to the progress bar and status line
        private void btnGenerate_Click(object sender, EventArgs e)
        {
            ClsReport objReport = (ClsReport)cmbReport.SelectedItem;
            // Disabling prevents a second RunWorkerAsync while the worker is busy, which would
            // throw InvalidOperationException.
            btnGenerate.Enabled = false;
            pbStatus.Value = 0;
            lblStatus.Text = "";
            // The text boxes are read here on the UI thread, and the array's order must match the
            // argument order used in DoWork.
            bgwGenerate.RunWorkerAsync(new string[] { txtInputFile.Text, txtOutputFolder.Text, objReport.PropPubIntReportId.ToString(), objReport.PropPubStrXSDFile, objReport.PropPubStrXSLTFile });
        }

        private void bgwGenerate_DoWork(object sender, DoWorkEventArgs e)
        {
            string[] args = (string[])e.Argument;
            // The worker is passed on so the generator can call ReportProgress.
            new ClsGenerateXml().FunPubGenerateXml(args[0], args[1], args[2], args[3], args[4], bgwGenerate);
        }

        private void bgwGenerate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The default bar range is 0 to 100, and a percentage outside it throws.
            pbStatus.Value = e.ProgressPercentage;
            lblStatus.Text = e.UserState as string;
        }

        private void bgwGenerate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork arrives here as e.Error.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.ToString());
            }
            btnGenerate.Enabled = true;
            //Closes error list windows that Excel may have left open
            new ClsValidateXml().KillErrorExcelProcesses();
        }
    }
}
