namespace app
{
    partial class FormSetting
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSetting));
            this.btnCancel = new BTButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbl_title = new System.Windows.Forms.Label();
            this.btnClose = new BTButton();
            this.panelContent = new System.Windows.Forms.Panel();
            this.gpb_close = new System.Windows.Forms.Panel();
            this.pic_line_close = new System.Windows.Forms.PictureBox();
            this.lbl_close_title = new System.Windows.Forms.Label();
            this.rbExit = new System.Windows.Forms.RadioButton();
            this.rbTaskBar = new System.Windows.Forms.RadioButton();
            this.cbDesktopLNK = new System.Windows.Forms.CheckBox();
            this.btnOK = new BTButton();
            this.cbAutoStart = new System.Windows.Forms.CheckBox();
            this.lbl_timespan = new System.Windows.Forms.Label();
            this.btnChangeFolder = new BTButton();
            this.textBoxFolder = new System.Windows.Forms.TextBox();
            this.lbl_backup = new System.Windows.Forms.Label();
            this.pnl_combo = new System.Windows.Forms.Panel();
            this.comboBoxTime = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.panelContent.SuspendLayout();
            this.gpb_close.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_close)).BeginInit();
            this.pnl_combo.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(162, 162, 162);
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnCancel.Location = new System.Drawing.Point(375, 247);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 26);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = Config.BackColorYellow;
            this.panel1.Controls.Add(this.lbl_title);
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.panelContent);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(475, 323);
            this.panel1.TabIndex = 0;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // lbl_title
            // 
            this.lbl_title.AutoSize = true;
            this.lbl_title.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_title.ForeColor = System.Drawing.Color.White;
            this.lbl_title.Location = new System.Drawing.Point(16, 6);
            this.lbl_title.Name = "lbl_title";
            this.lbl_title.Size = new System.Drawing.Size(35, 19);
            this.lbl_title.TabIndex = 1;
            this.lbl_title.Text = "设置";
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BackgroundImage = global::app.Properties.Resources.t_icon_close_32_y;
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(445, 0);
            this.btnClose.Margin = new System.Windows.Forms.Padding(0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(30, 30);
            this.btnClose.TabIndex = 0;
            this.btnClose.TabStop = false;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            this.btnClose.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
            this.btnClose.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
            // 
            // panelContent
            // 
            this.panelContent.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.panelContent.Controls.Add(this.gpb_close);
            this.panelContent.Controls.Add(this.cbDesktopLNK);
            this.panelContent.Controls.Add(this.btnCancel);
            this.panelContent.Controls.Add(this.btnOK);
            this.panelContent.Controls.Add(this.cbAutoStart);
            this.panelContent.Controls.Add(this.lbl_timespan);
            this.panelContent.Controls.Add(this.btnChangeFolder);
            this.panelContent.Controls.Add(this.textBoxFolder);
            this.panelContent.Controls.Add(this.lbl_backup);
            this.panelContent.Controls.Add(this.pnl_combo);
            this.panelContent.Location = new System.Drawing.Point(0, 30);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(475, 293);
            this.panelContent.TabIndex = 0;
            // 
            // gpb_close
            // 
            this.gpb_close.Controls.Add(this.pic_line_close);
            this.gpb_close.Controls.Add(this.lbl_close_title);
            this.gpb_close.Controls.Add(this.rbExit);
            this.gpb_close.Controls.Add(this.rbTaskBar);
            this.gpb_close.Location = new System.Drawing.Point(18, 154);
            this.gpb_close.Name = "gpb_close";
            this.gpb_close.Size = new System.Drawing.Size(437, 87);
            this.gpb_close.TabIndex = 8;
            // 
            // pic_line_close
            // 
            this.pic_line_close.BackgroundImage = global::app.Properties.Resources.t_line;
            this.pic_line_close.Location = new System.Drawing.Point(134, 8);
            this.pic_line_close.Name = "pic_line_close";
            this.pic_line_close.Size = new System.Drawing.Size(303, 1);
            this.pic_line_close.TabIndex = 5;
            this.pic_line_close.TabStop = false;
            // 
            // lbl_close_title
            // 
            this.lbl_close_title.AutoSize = true;
            this.lbl_close_title.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_close_title.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.lbl_close_title.Location = new System.Drawing.Point(0, 0);
            this.lbl_close_title.Name = "lbl_close_title";
            this.lbl_close_title.Size = new System.Drawing.Size(139, 19);
            this.lbl_close_title.TabIndex = 4;
            this.lbl_close_title.Text = "点击窗体关闭隐藏按钮";
            // 
            // rbExit
            // 
            this.rbExit.AutoSize = true;
            this.rbExit.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.rbExit.ForeColor = System.Drawing.Color.Black;
            this.rbExit.Location = new System.Drawing.Point(1, 48);
            this.rbExit.Margin = new System.Windows.Forms.Padding(0);
            this.rbExit.Name = "rbExit";
            this.rbExit.Size = new System.Drawing.Size(98, 21);
            this.rbExit.TabIndex = 1;
            this.rbExit.TabStop = true;
            this.rbExit.Text = "直接退出程序";
            this.rbExit.UseVisualStyleBackColor = true;
            // 
            // rbTaskBar
            // 
            this.rbTaskBar.AutoSize = true;
            this.rbTaskBar.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.rbTaskBar.ForeColor = System.Drawing.Color.Black;
            this.rbTaskBar.Location = new System.Drawing.Point(1, 24);
            this.rbTaskBar.Margin = new System.Windows.Forms.Padding(0);
            this.rbTaskBar.Name = "rbTaskBar";
            this.rbTaskBar.Size = new System.Drawing.Size(218, 21);
            this.rbTaskBar.TabIndex = 0;
            this.rbTaskBar.TabStop = true;
            this.rbTaskBar.Text = "隐藏到任务栏通知区域，不退出程序";
            this.rbTaskBar.UseVisualStyleBackColor = true;
            // 
            // cbDesktopLNK
            // 
            this.cbDesktopLNK.AutoSize = true;
            this.cbDesktopLNK.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.cbDesktopLNK.ForeColor = System.Drawing.Color.Black;
            this.cbDesktopLNK.Location = new System.Drawing.Point(19, 96);
            this.cbDesktopLNK.Name = "cbDesktopLNK";
            this.cbDesktopLNK.Size = new System.Drawing.Size(207, 21);
            this.cbDesktopLNK.TabIndex = 3;
            this.cbDesktopLNK.Text = "备份后在桌面创建宝宝相册的图标";
            this.cbDesktopLNK.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnOK.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(162, 162, 162);
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnOK.Location = new System.Drawing.Point(285, 247);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 26);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cbAutoStart
            // 
            this.cbAutoStart.AutoSize = true;
            this.cbAutoStart.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.cbAutoStart.ForeColor = System.Drawing.Color.Black;
            this.cbAutoStart.Location = new System.Drawing.Point(19, 120);
            this.cbAutoStart.Name = "cbAutoStart";
            this.cbAutoStart.Size = new System.Drawing.Size(162, 21);
            this.cbAutoStart.TabIndex = 4;
            this.cbAutoStart.Text = "开机时启动亲宝宝PC助手";
            this.cbAutoStart.UseVisualStyleBackColor = true;
            // 
            // lbl_timespan
            // 
            this.lbl_timespan.AutoSize = true;
            this.lbl_timespan.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_timespan.ForeColor = System.Drawing.Color.Black;
            this.lbl_timespan.Location = new System.Drawing.Point(16, 67);
            this.lbl_timespan.Name = "lbl_timespan";
            this.lbl_timespan.Size = new System.Drawing.Size(104, 17);
            this.lbl_timespan.TabIndex = 3;
            this.lbl_timespan.Text = "自动备份时间间隔";
            // 
            // btnChangeFolder
            // 
            this.btnChangeFolder.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(162, 162, 162);
            this.btnChangeFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnChangeFolder.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnChangeFolder.Location = new System.Drawing.Point(375, 20);
            this.btnChangeFolder.Name = "btnChangeFolder";
            this.btnChangeFolder.Size = new System.Drawing.Size(80, 26);
            this.btnChangeFolder.TabIndex = 1;
            this.btnChangeFolder.Text = "更改...";
            this.btnChangeFolder.UseVisualStyleBackColor = true;
            this.btnChangeFolder.Click += new System.EventHandler(this.btnChangeFolder_Click);
            // 
            // textBoxFolder
            // 
            this.textBoxFolder.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.textBoxFolder.ForeColor = System.Drawing.Color.Black;
            this.textBoxFolder.Location = new System.Drawing.Point(88, 22);
            this.textBoxFolder.Name = "textBoxFolder";
            this.textBoxFolder.Size = new System.Drawing.Size(277, 23);
            this.textBoxFolder.TabIndex = 0;
            // 
            // lbl_backup
            // 
            this.lbl_backup.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_backup.ForeColor = System.Drawing.Color.Black;
            this.lbl_backup.Location = new System.Drawing.Point(16, 24);
            this.lbl_backup.Name = "lbl_backup";
            this.lbl_backup.Size = new System.Drawing.Size(71, 18);
            this.lbl_backup.TabIndex = 0;
            this.lbl_backup.Text = "备份文件夹";
            // 
            // pnl_combo
            // 
            this.pnl_combo.BackColor = System.Drawing.Color.LightGray;
            this.pnl_combo.Controls.Add(this.comboBoxTime);
            this.pnl_combo.Location = new System.Drawing.Point(130, 62);
            this.pnl_combo.Name = "pnl_combo";
            this.pnl_combo.Size = new System.Drawing.Size(122, 27);
            this.pnl_combo.TabIndex = 9;
            // 
            // comboBoxTime
            // 
            this.comboBoxTime.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.comboBoxTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxTime.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.comboBoxTime.ForeColor = System.Drawing.Color.Black;
            this.comboBoxTime.FormattingEnabled = true;
            this.comboBoxTime.Location = new System.Drawing.Point(1, 1);
            this.comboBoxTime.Margin = new System.Windows.Forms.Padding(0);
            this.comboBoxTime.Name = "comboBoxTime";
            this.comboBoxTime.Size = new System.Drawing.Size(120, 25);
            this.comboBoxTime.TabIndex = 3;
            // 
            // FormSetting
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(245, 152, 46);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(475, 323);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSetting";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "设置";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.gpb_close.ResumeLayout(false);
            this.gpb_close.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_close)).EndInit();
            this.pnl_combo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panelContent;
        private BTButton btnClose;
        private System.Windows.Forms.Label lbl_title;
        private System.Windows.Forms.Label lbl_backup;
        private System.Windows.Forms.Label lbl_timespan;
        private BTButton btnChangeFolder;
        private System.Windows.Forms.TextBox textBoxFolder;
        private System.Windows.Forms.CheckBox cbAutoStart;
        private BTButton btnCancel;
        private BTButton btnOK;
        private System.Windows.Forms.CheckBox cbDesktopLNK;
        private System.Windows.Forms.Panel gpb_close;
        private System.Windows.Forms.RadioButton rbExit;
        private System.Windows.Forms.RadioButton rbTaskBar;
        private System.Windows.Forms.PictureBox pic_line_close;
        private System.Windows.Forms.Label lbl_close_title;
        private System.Windows.Forms.Panel pnl_combo;
        private System.Windows.Forms.ComboBox comboBoxTime;
    }
}
