namespace CRI_Installer
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.VSDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.btnVSBrowse = new System.Windows.Forms.Button();
            this.txtVisualStudioDir = new System.Windows.Forms.TextBox();
            this.lblVSDir = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtRSDir = new System.Windows.Forms.TextBox();
            this.btnRSBrowse = new System.Windows.Forms.Button();
            this.btnInstallCRI2008 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.RSDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.InstallStatus = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.InstallProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.ProgressLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.InstallStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnVSBrowse
            // 
            this.btnVSBrowse.Location = new System.Drawing.Point(647, 78);
            this.btnVSBrowse.Name = "btnVSBrowse";
            this.btnVSBrowse.Size = new System.Drawing.Size(77, 22);
            this.btnVSBrowse.TabIndex = 0;
            this.btnVSBrowse.Text = "Browse";
            this.btnVSBrowse.UseVisualStyleBackColor = true;
            this.btnVSBrowse.Click += new System.EventHandler(this.btnVSBrowse_Click);
            // 
            // txtVisualStudioDir
            // 
            this.txtVisualStudioDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVisualStudioDir.Location = new System.Drawing.Point(33, 78);
            this.txtVisualStudioDir.Name = "txtVisualStudioDir";
            this.txtVisualStudioDir.Size = new System.Drawing.Size(608, 22);
            this.txtVisualStudioDir.TabIndex = 1;
            this.txtVisualStudioDir.TextChanged += new System.EventHandler(this.txtVisualStudioDir_TextChanged);
            // 
            // lblVSDir
            // 
            this.lblVSDir.AutoSize = true;
            this.lblVSDir.Location = new System.Drawing.Point(30, 62);
            this.lblVSDir.Name = "lblVSDir";
            this.lblVSDir.Size = new System.Drawing.Size(231, 13);
            this.lblVSDir.TabIndex = 2;
            this.lblVSDir.Text = "Visual Studio 2008 Private Assemblies Directory";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(30, 116);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Report Server Directory";
            // 
            // txtRSDir
            // 
            this.txtRSDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRSDir.Location = new System.Drawing.Point(33, 132);
            this.txtRSDir.Name = "txtRSDir";
            this.txtRSDir.Size = new System.Drawing.Size(608, 22);
            this.txtRSDir.TabIndex = 4;
            this.txtRSDir.TextChanged += new System.EventHandler(this.txtRSDir_TextChanged);
            // 
            // btnRSBrowse
            // 
            this.btnRSBrowse.Location = new System.Drawing.Point(647, 132);
            this.btnRSBrowse.Name = "btnRSBrowse";
            this.btnRSBrowse.Size = new System.Drawing.Size(77, 22);
            this.btnRSBrowse.TabIndex = 3;
            this.btnRSBrowse.Text = "Browse";
            this.btnRSBrowse.UseVisualStyleBackColor = true;
            this.btnRSBrowse.Click += new System.EventHandler(this.btnRSBrowse_Click);
            // 
            // btnInstallCRI2008
            // 
            this.btnInstallCRI2008.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnInstallCRI2008.Location = new System.Drawing.Point(51, 177);
            this.btnInstallCRI2008.Name = "btnInstallCRI2008";
            this.btnInstallCRI2008.Size = new System.Drawing.Size(264, 34);
            this.btnInstallCRI2008.TabIndex = 6;
            this.btnInstallCRI2008.Text = "Install CRI";
            this.btnInstallCRI2008.UseVisualStyleBackColor = true;
            this.btnInstallCRI2008.Click += new System.EventHandler(this.btnInstallCRI2008_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(29, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(462, 24);
            this.label3.TabIndex = 7;
            this.label3.Text = "Please ensure that the following directories are correct";
            // 
            // RSDialog
            // 
            this.RSDialog.Description = "Please Navigate to the Report Server Directory";
            // 
            // InstallStatus
            // 
            this.InstallStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.InstallProgressBar,
            this.ProgressLabel});
            this.InstallStatus.Location = new System.Drawing.Point(0, 226);
            this.InstallStatus.Name = "InstallStatus";
            this.InstallStatus.Size = new System.Drawing.Size(757, 22);
            this.InstallStatus.TabIndex = 9;
            this.InstallStatus.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(69, 17);
            this.toolStripStatusLabel1.Text = "Setup Status";
            // 
            // InstallProgressBar
            // 
            this.InstallProgressBar.Name = "InstallProgressBar";
            this.InstallProgressBar.Size = new System.Drawing.Size(250, 16);
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new System.Drawing.Size(175, 17);
            this.ProgressLabel.Text = "Installation Completed Successfully";
            this.ProgressLabel.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(757, 248);
            this.Controls.Add(this.InstallStatus);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnInstallCRI2008);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtRSDir);
            this.Controls.Add(this.btnRSBrowse);
            this.Controls.Add(this.lblVSDir);
            this.Controls.Add(this.txtVisualStudioDir);
            this.Controls.Add(this.btnVSBrowse);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "MidaDex.com CRI Installer";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.InstallStatus.ResumeLayout(false);
            this.InstallStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FolderBrowserDialog VSDialog;
        private System.Windows.Forms.Button btnVSBrowse;
        private System.Windows.Forms.TextBox txtVisualStudioDir;
        private System.Windows.Forms.Label lblVSDir;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtRSDir;
        private System.Windows.Forms.Button btnRSBrowse;
        private System.Windows.Forms.Button btnInstallCRI2008;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.FolderBrowserDialog RSDialog;
        private System.Windows.Forms.StatusStrip InstallStatus;
        private System.Windows.Forms.ToolStripProgressBar InstallProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel ProgressLabel;
    }
}
