namespace app
{
    partial class FormUploadList
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUploadList));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new BTButton();
            this.label1 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pnl_listview = new System.Windows.Forms.Panel();
            this.listViewUpload = new ListViewEX();
            this.contextMenuUploadFailed = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemReupload = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnl_listview.SuspendLayout();
            this.contextMenuUploadFailed.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Config.BackColorYellow;
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(480, 320);
            this.panel1.TabIndex = 0;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // btnClose
            // 
            this.btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y;
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(445, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(30, 30);
            this.btnClose.TabIndex = 0;
            this.btnClose.TabStop = false;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            this.btnClose.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
            this.btnClose.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(16, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 19);
            this.label1.TabIndex = 1;
            this.label1.Text = "上传列表";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.panel2.Controls.Add(this.pnl_listview);
            this.panel2.Location = new System.Drawing.Point(0, 30);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(480, 290);
            this.panel2.TabIndex = 0;
            // 
            // pnl_listview
            // 
            this.pnl_listview.BackColor = System.Drawing.Color.LightGray;
            this.pnl_listview.Controls.Add(this.listViewUpload);
            this.pnl_listview.Location = new System.Drawing.Point(20, 20);
            this.pnl_listview.Name = "pnl_listview";
            this.pnl_listview.Size = new System.Drawing.Size(440, 250);
            this.pnl_listview.TabIndex = 1;
            // 
            // listViewUpload
            // 
            this.listViewUpload.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewUpload.ControlPadding = 4;
            this.listViewUpload.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.listViewUpload.FullRowSelect = true;
            this.listViewUpload.GridLines = true;
            this.listViewUpload.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewUpload.Location = new System.Drawing.Point(1, 1);
            this.listViewUpload.Margin = new System.Windows.Forms.Padding(0);
            this.listViewUpload.MultiSelect = false;
            this.listViewUpload.Name = "listViewUpload";
            this.listViewUpload.Size = new System.Drawing.Size(438, 248);
            this.listViewUpload.TabIndex = 1;
            this.listViewUpload.UseCompatibleStateImageBehavior = false;
            this.listViewUpload.View = System.Windows.Forms.View.Details;
            // 
            // contextMenuUploadFailed
            // 
            this.contextMenuUploadFailed.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemReupload,
            this.menuItemDelete});
            this.contextMenuUploadFailed.Name = "contextMenuUploadFailed";
            this.contextMenuUploadFailed.Size = new System.Drawing.Size(125, 48);
            this.contextMenuUploadFailed.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuUploadFailed_Closing);
            this.contextMenuUploadFailed.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuUploadFailed_Opening);
            this.contextMenuUploadFailed.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuUploadFailed_ItemClicked);
            // 
            // menuItemReupload
            // 
            this.menuItemReupload.Name = "menuItemReupload";
            this.menuItemReupload.Size = new System.Drawing.Size(124, 22);
            this.menuItemReupload.Text = "重新上传";
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Name = "menuItemDelete";
            this.menuItemDelete.Size = new System.Drawing.Size(124, 22);
            this.menuItemDelete.Text = "删除";
            // 
            // FormUploadList
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = Config.BackColorYellow;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(480, 320);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUploadList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "上传列表";
            this.Load += new System.EventHandler(this.FormUploadList_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.pnl_listview.ResumeLayout(false);
            this.contextMenuUploadFailed.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private BTButton btnClose;
        private System.Windows.Forms.ContextMenuStrip contextMenuUploadFailed;
        private System.Windows.Forms.ToolStripMenuItem menuItemReupload;
        private System.Windows.Forms.ToolStripMenuItem menuItemDelete;
        private System.Windows.Forms.Panel pnl_listview;
        private ListViewEX listViewUpload;
    }
}
