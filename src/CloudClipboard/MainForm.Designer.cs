namespace CloudClipboard
{
    partial class MainForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.groupBoxLicense = new System.Windows.Forms.GroupBox();
            this.labelLicenseStatus = new System.Windows.Forms.Label();
            this.textBoxLicenseKey = new System.Windows.Forms.TextBox();
            this.buttonActivate = new System.Windows.Forms.Button();
            this.groupBoxCloud = new System.Windows.Forms.GroupBox();
            this.buttonGoogleDrive = new System.Windows.Forms.Button();
            this.buttonOneDrive = new System.Windows.Forms.Button();
            this.buttonDropbox = new System.Windows.Forms.Button();
            this.labelCloud = new System.Windows.Forms.Label();
            this.buttonSignOut = new System.Windows.Forms.Button();
            this.labelCloudStatus = new System.Windows.Forms.Label();
            this.groupBoxClipboard = new System.Windows.Forms.GroupBox();
            this.labelLastSent = new System.Windows.Forms.Label();
            this.labelLastReceived = new System.Windows.Forms.Label();
            this.labelSyncStatus = new System.Windows.Forms.Label();
            this.checkBoxAutoStart = new System.Windows.Forms.CheckBox();
            this.buttonCheckUpdates = new System.Windows.Forms.Button();
            this.labelUpdateStatus = new System.Windows.Forms.Label();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCheckUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.timerSync = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.groupBoxLicense.SuspendLayout();
            this.groupBoxCloud.SuspendLayout();
            this.groupBoxClipboard.SuspendLayout();
            this.contextMenuTray.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.Location = new System.Drawing.Point(12, 12);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new System.Drawing.Size(64, 64);
            this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxLogo.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this.labelTitle.Location = new System.Drawing.Point(88, 32);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Text = "CloudClipboard";
            // 
            // groupBoxLicense
            // 
            this.groupBoxLicense.Controls.Add(this.labelLicenseStatus);
            this.groupBoxLicense.Controls.Add(this.textBoxLicenseKey);
            this.groupBoxLicense.Controls.Add(this.buttonActivate);
            this.groupBoxLicense.Location = new System.Drawing.Point(12, 88);
            this.groupBoxLicense.Name = "groupBoxLicense";
            this.groupBoxLicense.Size = new System.Drawing.Size(436, 84);
            this.groupBoxLicense.Text = "Licence";
            // 
            // labelLicenseStatus
            // 
            this.labelLicenseStatus.Location = new System.Drawing.Point(10, 20);
            this.labelLicenseStatus.Name = "labelLicenseStatus";
            this.labelLicenseStatus.Size = new System.Drawing.Size(416, 20);
            // 
            // textBoxLicenseKey
            // 
            this.textBoxLicenseKey.Location = new System.Drawing.Point(10, 48);
            this.textBoxLicenseKey.Name = "textBoxLicenseKey";
            this.textBoxLicenseKey.Size = new System.Drawing.Size(320, 20);
            // 
            // buttonActivate
            // 
            this.buttonActivate.Location = new System.Drawing.Point(340, 46);
            this.buttonActivate.Name = "buttonActivate";
            this.buttonActivate.Size = new System.Drawing.Size(86, 24);
            this.buttonActivate.Text = "Activate";
            this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
            // 
            // groupBoxCloud
            // 
            this.groupBoxCloud.Controls.Add(this.buttonGoogleDrive);
            this.groupBoxCloud.Controls.Add(this.buttonOneDrive);
            this.groupBoxCloud.Controls.Add(this.buttonDropbox);
            this.groupBoxCloud.Controls.Add(this.labelCloud);
            this.groupBoxCloud.Controls.Add(this.buttonSignOut);
            this.groupBoxCloud.Controls.Add(this.labelCloudStatus);
            this.groupBoxCloud.Location = new System.Drawing.Point(12, 180);
            this.groupBoxCloud.Name = "groupBoxCloud";
            this.groupBoxCloud.Size = new System.Drawing.Size(436, 116);
            this.groupBoxCloud.Text = "Cloud";
            // 
            // buttonGoogleDrive
            // 
            this.buttonGoogleDrive.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonGoogleDrive.Location = new System.Drawing.Point(10, 20);
            this.buttonGoogleDrive.Name = "buttonGoogleDrive";
            this.buttonGoogleDrive.Size = new System.Drawing.Size(132, 32);
            this.buttonGoogleDrive.Text = "Google Drive";
            this.buttonGoogleDrive.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonGoogleDrive.Click += new System.EventHandler(this.buttonGoogleDrive_Click);
            // 
            // buttonOneDrive
            // 
            this.buttonOneDrive.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonOneDrive.Location = new System.Drawing.Point(152, 20);
            this.buttonOneDrive.Name = "buttonOneDrive";
            this.buttonOneDrive.Size = new System.Drawing.Size(132, 32);
            this.buttonOneDrive.Text = "OneDrive";
            this.buttonOneDrive.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonOneDrive.Click += new System.EventHandler(this.buttonOneDrive_Click);
            // 
            // buttonDropbox
            // 
            this.buttonDropbox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonDropbox.Location = new System.Drawing.Point(294, 20);
            this.buttonDropbox.Name = "buttonDropbox";
            this.buttonDropbox.Size = new System.Drawing.Size(132, 32);
            this.buttonDropbox.Text = "Dropbox";
            this.buttonDropbox.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonDropbox.Click += new System.EventHandler(this.buttonDropbox_Click);
            // 
            // labelCloud
            // 
            this.labelCloud.Location = new System.Drawing.Point(10, 60);
            this.labelCloud.Name = "labelCloud";
            this.labelCloud.Size = new System.Drawing.Size(320, 20);
            // 
            // buttonSignOut
            // 
            this.buttonSignOut.Location = new System.Drawing.Point(340, 58);
            this.buttonSignOut.Name = "buttonSignOut";
            this.buttonSignOut.Size = new System.Drawing.Size(86, 24);
            this.buttonSignOut.Text = "Sign out";
            this.buttonSignOut.Click += new System.EventHandler(this.buttonSignOut_Click);
            // 
            // labelCloudStatus
            // 
            this.labelCloudStatus.Location = new System.Drawing.Point(10, 86);
            this.labelCloudStatus.Name = "labelCloudStatus";
            this.labelCloudStatus.Size = new System.Drawing.Size(416, 20);
            // 
            // groupBoxClipboard
            // 
            this.groupBoxClipboard.Controls.Add(this.labelLastSent);
            this.groupBoxClipboard.Controls.Add(this.labelLastReceived);
            this.groupBoxClipboard.Controls.Add(this.labelSyncStatus);
            this.groupBoxClipboard.Location = new System.Drawing.Point(12, 304);
            this.groupBoxClipboard.Name = "groupBoxClipboard";
            this.groupBoxClipboard.Size = new System.Drawing.Size(436, 92);
            this.groupBoxClipboard.Text = "Clipboard";
            // 
            // labelLastSent
            // 
            this.labelLastSent.Location = new System.Drawing.Point(10, 20);
            this.labelLastSent.Name = "labelLastSent";
            this.labelLastSent.Size = new System.Drawing.Size(416, 20);
            this.labelLastSent.Text = "Last sent: never";
            // 
            // labelLastReceived
            // 
            this.labelLastReceived.Location = new System.Drawing.Point(10, 42);
            this.labelLastReceived.Name = "labelLastReceived";
            this.labelLastReceived.Size = new System.Drawing.Size(416, 20);
            this.labelLastReceived.Text = "Last received: never";
            // 
            // labelSyncStatus
            // 
            this.labelSyncStatus.Location = new System.Drawing.Point(10, 64);
            this.labelSyncStatus.Name = "labelSyncStatus";
            this.labelSyncStatus.Size = new System.Drawing.Size(416, 20);
            // 
            // checkBoxAutoStart
            // 
            this.checkBoxAutoStart.AutoSize = true;
            this.checkBoxAutoStart.Location = new System.Drawing.Point(14, 408);
            this.checkBoxAutoStart.Name = "checkBoxAutoStart";
            this.checkBoxAutoStart.Text = "Start with Windows";
            this.checkBoxAutoStart.CheckedChanged += new System.EventHandler(this.checkBoxAutoStart_CheckedChanged);
            // 
            // buttonCheckUpdates
            // 
            this.buttonCheckUpdates.Location = new System.Drawing.Point(318, 404);
            this.buttonCheckUpdates.Name = "buttonCheckUpdates";
            this.buttonCheckUpdates.Size = new System.Drawing.Size(130, 24);
            this.buttonCheckUpdates.Text = "Check for updates";
            this.buttonCheckUpdates.Click += new System.EventHandler(this.checkForUpdates_Click);
            // 
            // labelUpdateStatus
            // 
            this.labelUpdateStatus.Location = new System.Drawing.Point(12, 436);
            this.labelUpdateStatus.Name = "labelUpdateStatus";
            this.labelUpdateStatus.Size = new System.Drawing.Size(436, 20);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuTray;
            this.notifyIcon.Text = "CloudClipboard";
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // contextMenuTray
            // 
            this.contextMenuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemOpen,
            this.menuItemCheckUpdates,
            this.menuItemExit});
            this.contextMenuTray.Name = "contextMenuTray";
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Text = "Open";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemCheckUpdates
            // 
            this.menuItemCheckUpdates.Name = "menuItemCheckUpdates";
            this.menuItemCheckUpdates.Text = "Check for updates";
            this.menuItemCheckUpdates.Click += new System.EventHandler(this.checkForUpdates_Click);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Name = "menuItemExit";
            this.menuItemExit.Text = "Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // timerSync
            // 
            this.timerSync.Interval = 3000;
            this.timerSync.Tick += new System.EventHandler(this.timerSync_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 466);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.groupBoxLicense);
            this.Controls.Add(this.groupBoxCloud);
            this.Controls.Add(this.groupBoxClipboard);
            this.Controls.Add(this.checkBoxAutoStart);
            this.Controls.Add(this.buttonCheckUpdates);
            this.Controls.Add(this.labelUpdateStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CloudClipboard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.groupBoxLicense.ResumeLayout(false);
            this.groupBoxLicense.PerformLayout();
            this.groupBoxCloud.ResumeLayout(false);
            this.groupBoxClipboard.ResumeLayout(false);
            this.contextMenuTray.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.GroupBox groupBoxLicense;
        private System.Windows.Forms.Label labelLicenseStatus;
        private System.Windows.Forms.TextBox textBoxLicenseKey;
        private System.Windows.Forms.Button buttonActivate;
        private System.Windows.Forms.GroupBox groupBoxCloud;
        private System.Windows.Forms.Button buttonGoogleDrive;
        private System.Windows.Forms.Button buttonOneDrive;
        private System.Windows.Forms.Button buttonDropbox;
        private System.Windows.Forms.Label labelCloud;
        private System.Windows.Forms.Button buttonSignOut;
        private System.Windows.Forms.Label labelCloudStatus;
        private System.Windows.Forms.GroupBox groupBoxClipboard;
        private System.Windows.Forms.Label labelLastSent;
        private System.Windows.Forms.Label labelLastReceived;
        private System.Windows.Forms.Label labelSyncStatus;
        private System.Windows.Forms.CheckBox checkBoxAutoStart;
        private System.Windows.Forms.Button buttonCheckUpdates;
        private System.Windows.Forms.Label labelUpdateStatus;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuTray;
        private System.Windows.Forms.ToolStripMenuItem menuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem menuItemCheckUpdates;
        private System.Windows.Forms.ToolStripMenuItem menuItemExit;
        private System.Windows.Forms.Timer timerSync;
    }
}
