namespace FIUReporting
{
    partial class FrmCreateXml
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblReport = new System.Windows.Forms.Label();
            this.cmbReport = new System.Windows.Forms.ComboBox();
            this.lblInputFile = new System.Windows.Forms.Label();
            this.txtInputFile = new System.Windows.Forms.TextBox();
            this.btnBrowseInput = new System.Windows.Forms.Button();
            this.lblOutputFolder = new System.Windows.Forms.Label();
            this.txtOutputFolder = new System.Windows.Forms.TextBox();
            this.btnBrowseOutput = new System.Windows.Forms.Button();
            this.btnGenerate = new System.Windows.Forms.Button();
            this.pbStatus = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.bgwGenerate = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            //
            // lblReport
            //
            this.lblReport.AutoSize = true;
            this.lblReport.Location = new System.Drawing.Point(12, 15);
            this.lblReport.Name = "lblReport";
            this.lblReport.Text = "Report";
            //
            // cmbReport
            //
            this.cmbReport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbReport.Location = new System.Drawing.Point(120, 12);
            this.cmbReport.Name = "cmbReport";
            this.cmbReport.Size = new System.Drawing.Size(360, 21);
            //
            // lblInputFile
            //
            this.lblInputFile.AutoSize = true;
            this.lblInputFile.Location = new System.Drawing.Point(12, 45);
            this.lblInputFile.Name = "lblInputFile";
            this.lblInputFile.Text = "Client workbook";
            //
            // txtInputFile
            //
            this.txtInputFile.Location = new System.Drawing.Point(120, 42);
            this.txtInputFile.Name = "txtInputFile";
            this.txtInputFile.Size = new System.Drawing.Size(360, 20);
            //
            // btnBrowseInput
            //
            this.btnBrowseInput.Location = new System.Drawing.Point(490, 40);
            this.btnBrowseInput.Name = "btnBrowseInput";
            this.btnBrowseInput.Size = new System.Drawing.Size(80, 23);
            this.btnBrowseInput.Text = "Browse...";
            this.btnBrowseInput.Click += new System.EventHandler(this.btnBrowseInput_Click);
            //
            // lblOutputFolder
            //
            this.lblOutputFolder.AutoSize = true;
            this.lblOutputFolder.Location = new System.Drawing.Point(12, 75);
            this.lblOutputFolder.Name = "lblOutputFolder";
            this.lblOutputFolder.Text = "Output folder";
            //
            // txtOutputFolder
            //
            this.txtOutputFolder.Location = new System.Drawing.Point(120, 72);
            this.txtOutputFolder.Name = "txtOutputFolder";
            this.txtOutputFolder.Size = new System.Drawing.Size(360, 20);
            //
            // btnBrowseOutput
            //
            this.btnBrowseOutput.Location = new System.Drawing.Point(490, 70);
            this.btnBrowseOutput.Name = "btnBrowseOutput";
            this.btnBrowseOutput.Size = new System.Drawing.Size(80, 23);
            this.btnBrowseOutput.Text = "Browse...";
            this.btnBrowseOutput.Click += new System.EventHandler(this.btnBrowseOutput_Click);
            //
            // btnGenerate
            //
            this.btnGenerate.Location = new System.Drawing.Point(120, 105);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(100, 25);
            this.btnGenerate.Text = "Generate";
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            //
            // pbStatus
            //
            this.pbStatus.Location = new System.Drawing.Point(12, 145);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(558, 20);
            //
            // lblStatus
            //
            this.lblStatus.Location = new System.Drawing.Point(12, 172);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(558, 40);
            //
            // bgwGenerate
            //
            this.bgwGenerate.WorkerReportsProgress = true;
            this.bgwGenerate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwGenerate_DoWork);
            this.bgwGenerate.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwGenerate_ProgressChanged);
            this.bgwGenerate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwGenerate_RunWorkerCompleted);
            //
            // FrmCreateXml
            //
            this.ClientSize = new System.Drawing.Size(584, 221);
            this.Controls.Add(this.lblReport);
            this.Controls.Add(this.cmbReport);
            this.Controls.Add(this.lblInputFile);
            this.Controls.Add(this.txtInputFile);
            this.Controls.Add(this.btnBrowseInput);
            this.Controls.Add(this.lblOutputFolder);
            this.Controls.Add(this.txtOutputFolder);
            this.Controls.Add(this.btnBrowseOutput);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.pbStatus);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmCreateXml";
            this.Text = "FIU Reporting - Create XML";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblReport;
        private System.Windows.Forms.ComboBox cmbReport;
        private System.Windows.Forms.Label lblInputFile;
        private System.Windows.Forms.TextBox txtInputFile;
        private System.Windows.Forms.Button btnBrowseInput;
        private System.Windows.Forms.Label lblOutputFolder;
        private System.Windows.Forms.TextBox txtOutputFolder;
        private System.Windows.Forms.Button btnBrowseOutput;
        private System.Windows.Forms.Button btnGenerate;
        private System.Windows.Forms.ProgressBar pbStatus;
        private System.Windows.Forms.Label lblStatus;
        private System.ComponentModel.BackgroundWorker bgwGenerate;
    }
}
