namespace AutoUpdate
{
    partial class AutoUpdated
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoUpdated));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnExit = new System.Windows.Forms.Button();
            this.BtbColdUpdated = new System.Windows.Forms.Button();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.Confirm = new System.Windows.Forms.Button();
            this.tmrscan = new System.Windows.Forms.Timer(this.components);
            this.btnWarmUpdated = new System.Windows.Forms.Button();
            this.lblinfo = new System.Windows.Forms.Label();
            this.notifyAutoUpdate = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkStartCalvaLor = new System.Windows.Forms.CheckBox();
            this.checkStartAutoSendMail = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkStartS3M = new System.Windows.Forms.CheckBox();
            this.txtExit = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 100;
            this.toolTip1.AutoPopDelay = 20000;
            this.toolTip1.InitialDelay = 100;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 20;
            this.toolTip1.ToolTipTitle = "Tip:";
            // 
            // btnExit
            // 
            this.btnExit.BackColor = System.Drawing.Color.White;
            this.btnExit.Location = new System.Drawing.Point(244, 42);
            this.btnExit.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(36, 23);
            this.btnExit.TabIndex = 21;
            this.btnExit.Text = "Exit";
            this.toolTip1.SetToolTip(this.btnExit, "Thoát chương trình");
            this.btnExit.UseVisualStyleBackColor = false;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // BtbColdUpdated
            // 
            this.BtbColdUpdated.BackColor = System.Drawing.Color.White;
            this.BtbColdUpdated.Location = new System.Drawing.Point(7, 66);
            this.BtbColdUpdated.Name = "BtbColdUpdated";
            this.BtbColdUpdated.Size = new System.Drawing.Size(108, 23);
            this.BtbColdUpdated.TabIndex = 18;
            this.BtbColdUpdated.Text = "Cold Updated";
            this.toolTip1.SetToolTip(this.BtbColdUpdated, "Cập nhật Agas bằng tay");
            this.BtbColdUpdated.UseVisualStyleBackColor = false;
            this.BtbColdUpdated.Click += new System.EventHandler(this.BtbColdUpdated_Click);
            // 
            // btnAdvanced
            // 
            this.btnAdvanced.BackColor = System.Drawing.Color.White;
            this.btnAdvanced.Location = new System.Drawing.Point(231, 68);
            this.btnAdvanced.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(65, 22);
            this.btnAdvanced.TabIndex = 25;
            this.btnAdvanced.Text = "Advanced";
            this.toolTip1.SetToolTip(this.btnAdvanced, "Cài đặt Start up");
            this.btnAdvanced.UseVisualStyleBackColor = false;
            this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
            // 
            // Confirm
            // 
            this.Confirm.BackColor = System.Drawing.Color.White;
            this.Confirm.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Confirm.Location = new System.Drawing.Point(217, 18);
            this.Confirm.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Confirm.Name = "Confirm";
            this.Confirm.Size = new System.Drawing.Size(65, 25);
            this.Confirm.TabIndex = 24;
            this.Confirm.Text = "Confirm";
            this.toolTip1.SetToolTip(this.Confirm, "Xác nhận start up");
            this.Confirm.UseVisualStyleBackColor = false;
            this.Confirm.Click += new System.EventHandler(this.Confirm_Click);
            // 
            // tmrscan
            // 
            this.tmrscan.Tick += new System.EventHandler(this.tmrscan_Tick);
            // 
            // btnWarmUpdated
            // 
            this.btnWarmUpdated.Enabled = false;
            this.btnWarmUpdated.Location = new System.Drawing.Point(121, 66);
            this.btnWarmUpdated.Name = "btnWarmUpdated";
            this.btnWarmUpdated.Size = new System.Drawing.Size(105, 23);
            this.btnWarmUpdated.TabIndex = 19;
            this.btnWarmUpdated.Text = "WarmUpdated";
            this.btnWarmUpdated.Click += new System.EventHandler(this.btnWarmUpdated_Click);
            // 
            // lblinfo
            // 
            this.lblinfo.AllowDrop = true;
            this.lblinfo.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblinfo.ForeColor = System.Drawing.Color.White;
            this.lblinfo.Location = new System.Drawing.Point(9, 6);
            this.lblinfo.Name = "lblinfo";
            this.lblinfo.Size = new System.Drawing.Size(231, 51);
            this.lblinfo.TabIndex = 20;
            this.lblinfo.Text = "Cập nhật Agas tự động";
            // 
            // notifyAutoUpdate
            // 
            this.notifyAutoUpdate.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyAutoUpdate.BalloonTipText = "Phần mềm AutoUpdate";
            this.notifyAutoUpdate.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyAutoUpdate.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyAutoUpdate.Icon")));
            this.notifyAutoUpdate.Text = "Auto Update";
            this.notifyAutoUpdate.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.closeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(104, 48);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // checkStartCalvaLor
            // 
            this.checkStartCalvaLor.AutoSize = true;
            this.checkStartCalvaLor.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.checkStartCalvaLor.Location = new System.Drawing.Point(6, 18);
            this.checkStartCalvaLor.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.checkStartCalvaLor.Name = "checkStartCalvaLor";
            this.checkStartCalvaLor.Size = new System.Drawing.Size(213, 19);
            this.checkStartCalvaLor.TabIndex = 22;
            this.checkStartCalvaLor.Text = "Start  CalvaLor  with Windows";
            this.checkStartCalvaLor.UseVisualStyleBackColor = true;
            // 
            // checkStartAutoSendMail
            // 
            this.checkStartAutoSendMail.AutoSize = true;
            this.checkStartAutoSendMail.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.checkStartAutoSendMail.Location = new System.Drawing.Point(6, 38);
            this.checkStartAutoSendMail.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.checkStartAutoSendMail.Name = "checkStartAutoSendMail";
            this.checkStartAutoSendMail.Size = new System.Drawing.Size(213, 19);
            this.checkStartAutoSendMail.TabIndex = 23;
            this.checkStartAutoSendMail.Text = "Start  AutoSendMail  with Windows";
            this.checkStartAutoSendMail.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkStartS3M);
            this.groupBox1.Controls.Add(this.Confirm);
            this.groupBox1.Controls.Add(this.checkStartCalvaLor);
            this.groupBox1.Controls.Add(this.checkStartAutoSendMail);
            this.groupBox1.Font = new System.Drawing.Font("Arial", 9F);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupBox1.Location = new System.Drawing.Point(8, 105);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBox1.Size = new System.Drawing.Size(287, 79);
            this.groupBox1.TabIndex = 26;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Advanced options";
            // 
            // checkStartS3M
            // 
            this.checkStartS3M.AutoSize = true;
            this.checkStartS3M.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.checkStartS3M.Location = new System.Drawing.Point(6, 55);
            this.checkStartS3M.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.checkStartS3M.Name = "checkStartS3M";
            this.checkStartS3M.Size = new System.Drawing.Size(163, 19);
            this.checkStartS3M.TabIndex = 25;
            this.checkStartS3M.Text = "Start  S3M  with Windows";
            this.checkStartS3M.UseVisualStyleBackColor = true;
            this.checkStartS3M.Visible = false;
            // 
            // txtExit
            // 
            this.txtExit.Location = new System.Drawing.Point(159, 44);
            this.txtExit.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.txtExit.Name = "txtExit";
            this.txtExit.Size = new System.Drawing.Size(68, 20);
            this.txtExit.TabIndex = 27;
            this.txtExit.UseSystemPasswordChar = true;
            this.txtExit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtExit_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.label1.Location = new System.Drawing.Point(9, 47);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(141, 14);
            this.label1.TabIndex = 28;
            this.label1.Text = "Nhap Password de thoat";
            // 
            // AutoUpdated
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(53)))), ((int)(((byte)(87)))), ((int)(((byte)(124)))));
            this.ClientSize = new System.Drawing.Size(303, 96);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtExit);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnAdvanced);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.lblinfo);
            this.Controls.Add(this.BtbColdUpdated);
            this.Controls.Add(this.btnWarmUpdated);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(545, 314);
            this.Name = "AutoUpdated";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CalvaLor_Ktm v1.0.0.10";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutoUpdated_FormClosing);
            this.Load += new System.EventHandler(this.AutoUpdated_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Timer tmrscan;
        private System.Windows.Forms.Button btnWarmUpdated;
        private System.Windows.Forms.Button BtbColdUpdated;
        private System.Windows.Forms.Label lblinfo;
        private System.Windows.Forms.NotifyIcon notifyAutoUpdate;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.CheckBox checkStartCalvaLor;
        private System.Windows.Forms.CheckBox checkStartAutoSendMail;
        private System.Windows.Forms.Button btnAdvanced;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button Confirm;
        private System.Windows.Forms.TextBox txtExit;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkStartS3M;
    }
}
