namespace Torretia.LanBrowseWindow
{
    partial class frmBrowse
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
            this.components = new System.ComponentModel.Container();
            this.lvNetDev = new System.Windows.Forms.ListView();
            this.chIp = new System.Windows.Forms.ColumnHeader();
            this.chDevice = new System.Windows.Forms.ColumnHeader();
            this.chSerial = new System.Windows.Forms.ColumnHeader();
            this.chSoftVersion = new System.Windows.Forms.ColumnHeader();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.lblUnused = new System.Windows.Forms.Label();
            this.lblServer = new System.Windows.Forms.Label();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.stBar = new System.Windows.Forms.StatusStrip();
            this.stStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.stProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.progressTimer = new System.Windows.Forms.Timer(this.components);
            this.stBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvNetDev
            // 
            this.lvNetDev.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chIp,
            this.chDevice,
            this.chSerial,
            this.chSoftVersion});
            this.lvNetDev.FullRowSelect = true;
            this.lvNetDev.Location = new System.Drawing.Point(12, 34);
            this.lvNetDev.MultiSelect = false;
            this.lvNetDev.Name = "lvNetDev";
            this.lvNetDev.Size = new System.Drawing.Size(497, 141);
            this.lvNetDev.TabIndex = 0;
            this.lvNetDev.UseCompatibleStateImageBehavior = false;
            this.lvNetDev.View = System.Windows.Forms.View.Details;
            this.lvNetDev.SelectedIndexChanged += new System.EventHandler(this.lvNetDev_SelectedIndexChanged);
            this.lvNetDev.DoubleClick += new System.EventHandler(this.lvNetDev_DoubleClick);
            this.lvNetDev.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvNetDev_ItemSelectionChanged);
            // 
            // chIp
            // 
            this.chIp.Text = "IP Address";
            this.chIp.Width = 120;
            // 
            // chDevice
            // 
            this.chDevice.Text = "Device";
            this.chDevice.Width = 120;
            // 
            // chSerial
            // 
            this.chSerial.Text = "Serial No.";
            this.chSerial.Width = 120;
            // 
            // chSoftVersion
            // 
            this.chSoftVersion.Text = "FW Version";
            this.chSoftVersion.Width = 120;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(515, 34);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(515, 63);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 3;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnSelect
            // 
            this.btnSelect.Enabled = false;
            this.btnSelect.Location = new System.Drawing.Point(515, 152);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(75, 23);
            this.btnSelect.TabIndex = 4;
            this.btnSelect.Text = "Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // lblUnused
            // 
            this.lblUnused.Location = new System.Drawing.Point(12, 177);
            this.lblUnused.Name = "lblUnused";
            this.lblUnused.Size = new System.Drawing.Size(489, 13);
            this.lblUnused.TabIndex = 5;
            this.lblUnused.Text = "Unsed Yet";
            this.lblUnused.Visible = false;
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(9, 9);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(41, 13);
            this.lblServer.TabIndex = 6;
            this.lblServer.Text = "Server:";
            this.lblServer.Visible = false;
            // 
            // tbServer
            // 
            this.tbServer.Location = new System.Drawing.Point(56, 6);
            this.tbServer.Name = "tbServer";
            this.tbServer.Size = new System.Drawing.Size(100, 20);
            this.tbServer.TabIndex = 7;
            this.tbServer.Visible = false;
            // 
            // stBar
            // 
            this.stBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stStatusLabel,
            this.stProgressBar});
            this.stBar.Location = new System.Drawing.Point(0, 189);
            this.stBar.Name = "stBar";
            this.stBar.Size = new System.Drawing.Size(600, 22);
            this.stBar.SizingGrip = false;
            this.stBar.TabIndex = 8;
            // 
            // stStatusLabel
            // 
            this.stStatusLabel.AutoSize = false;
            this.stStatusLabel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.stStatusLabel.Name = "stStatusLabel";
            this.stStatusLabel.Size = new System.Drawing.Size(495, 17);
            this.stStatusLabel.Text = "stStatusLabel";
            this.stStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.stStatusLabel.Visible = false;
            // 
            // stProgressBar
            // 
            this.stProgressBar.AutoSize = false;
            this.stProgressBar.Name = "stProgressBar";
            this.stProgressBar.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.stProgressBar.Size = new System.Drawing.Size(95, 16);
            // 
            // progressTimer
            // 
            this.progressTimer.Enabled = true;
            this.progressTimer.Interval = 500;
            this.progressTimer.Tick += new System.EventHandler(this.progressTimer_Tick);
            // 
            // frmBrowse
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 211);
            this.Controls.Add(this.stBar);
            this.Controls.Add(this.tbServer);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.lblUnused);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lvNetDev);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmBrowse";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Browse";
            this.Load += new System.EventHandler(this.frmBrowse_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmBrowse_FormClosing);
            this.stBar.ResumeLayout(false);
            this.stBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView lvNetDev;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Label lblUnused;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.StatusStrip stBar;
        private System.Windows.Forms.ToolStripProgressBar stProgressBar;
        private System.Windows.Forms.ColumnHeader chIp;
        private System.Windows.Forms.ColumnHeader chDevice;
        private System.Windows.Forms.ColumnHeader chSerial;
        private System.Windows.Forms.ColumnHeader chSoftVersion;
        private System.Windows.Forms.ToolStripStatusLabel stStatusLabel;
        protected System.Windows.Forms.Timer progressTimer;


    }
}
