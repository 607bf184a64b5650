/*
 * An 800×600 panel telling the user that the features are limited to space administrators. It
 * shows a title built from resources, non-editable notice text, a QR image and a download link.
 * ShowLoading swaps the notice content for a loading image. The link handler opens the site in
 * iexplore.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
namespace app
{
    public class NoBabyPanel : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private PictureBox pictureBox1;
        private LabelEx labelTitle;
        private Panel panel1;
        private PictureBox pictureBoxBanner;
        private RichTextBox richTextBox2;
        private RichTextBox richTextBox1;
        private PictureBox pictureBox2;
        private LinkLabel linkLabel1;
        private Label label6;

        public NoBabyPanel()
        {
            InitializeComponent();
            // Replaces the designer title with the resource welcome text followed by the app name.
            this.labelTitle.Text = Properties.Resources.welcome + Properties.Resources.AppName;

            //不允许任何用户给此文本输入
            Win32API.SetControlEnabled(this.richTextBox1, false);
            Win32API.SetControlEnabled(this.richTextBox2, false);

            // Colors the characters at indices 7 to 9 of the designer text green; editing that
            // text shifts which characters get highlighted.
            this.richTextBox1.Select(7, 3);
            this.richTextBox1.SelectionColor = Color.FromArgb(85, 169, 19);


        }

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
            this.pictureBox1 = new PictureBox();
            this.labelTitle = new LabelEx();
            this.panel1 = new Panel();
            this.pictureBoxBanner = new PictureBox();
            this.richTextBox2 = new RichTextBox();
            this.richTextBox1 = new RichTextBox();
            this.pictureBox2 = new PictureBox();
            this.linkLabel1 = new LinkLabel();
            this.label6 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBanner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Properties.Resources.nobaby;
            this.pictureBox1.Location = new Point(100, 140);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(190, 321);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.Font = new Font("Microsoft YaHei", 24F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.labelTitle.Location = new Point(0, 42);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(800, 30);
            this.labelTitle.TabIndex = 2;
            this.labelTitle.Text = "欢迎您";
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pictureBoxBanner);
            this.panel1.Controls.Add(this.richTextBox2);
            this.panel1.Controls.Add(this.richTextBox1);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Controls.Add(this.linkLabel1);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Location = new Point(375, 140);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(230, 321);
            this.panel1.TabIndex = 14;
            // 
            // pictureBoxBanner
            // 
            this.pictureBoxBanner.BackColor = SystemColors.Control;
            this.pictureBoxBanner.Cursor = Cursors.Hand;
            this.pictureBoxBanner.Image = Properties.Resources.t_img_qrc;
            this.pictureBoxBanner.ImageLocation = "";
            this.pictureBoxBanner.Location = new Point(71, 170);
            this.pictureBoxBanner.Name = "pictureBoxBanner";
            this.pictureBoxBanner.Size = new Size(88, 88);
            this.pictureBoxBanner.TabIndex = 19;
            this.pictureBoxBanner.TabStop = false;
            // 
            // richTextBox2
            // 
            this.richTextBox2.BackColor = Color.FromArgb(244, 244, 244);
            this.richTextBox2.BorderStyle = BorderStyle.None;
            this.richTextBox2.Font = new Font("Microsoft YaHei", 15F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.richTextBox2.ForeColor = Color.FromArgb(172, 172, 172);
            this.richTextBox2.Location = new Point(0, 70);
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.ScrollBars = RichTextBoxScrollBars.None;
            this.richTextBox2.Size = new Size(230, 56);
            this.richTextBox2.TabIndex = 18;
            this.richTextBox2.Text = "请联系管理员为您增加管理权限，或在手机客户端添加自己的宝宝。";
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = Color.FromArgb(244, 244, 244);
            this.richTextBox1.BorderStyle = BorderStyle.None;
            this.richTextBox1.Dock = DockStyle.Top;
            this.richTextBox1.Font = new Font("Microsoft YaHei", 18F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.richTextBox1.ForeColor = Color.FromArgb(110, 110, 110);
            this.richTextBox1.Location = new Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ScrollBars = RichTextBoxScrollBars.None;
            this.richTextBox1.Size = new Size(230, 67);
            this.richTextBox1.TabIndex = 17;
            this.richTextBox1.TabStop = false;
            this.richTextBox1.Text = "只有宝宝空间的管理员才能使用PC助手相关功能";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Properties.Resources.loading;
            this.pictureBox2.Location = new Point(105, 82);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(20, 20);
            this.pictureBox2.TabIndex = 16;
            this.pictureBox2.TabStop = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.ActiveLinkColor = Color.FromArgb(172, 172, 172);
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Font = new Font("Microsoft YaHei", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.linkLabel1.ForeColor = Color.FromArgb(172, 172, 172);
            this.linkLabel1.LinkColor = Color.FromArgb(172, 172, 172);
            this.linkLabel1.Location = new Point(114, 301);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new Size(97, 17);
            this.linkLabel1.TabIndex = 15;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "www.babyspace.example";
            this.linkLabel1.VisitedLinkColor = Color.FromArgb(172, 172, 172);
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("Microsoft YaHei", 12F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.label6.ForeColor = Color.FromArgb(172, 172, 172);
            this.label6.Location = new Point(13, 301);
            this.label6.Name = "label6";
            this.label6.Size = new Size(95, 17);
            this.label6.TabIndex = 14;
            this.label6.Text = "客户端下载地址:";
            // 
            // NoBabyPanel
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(244, 244, 244);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.pictureBox1);
            this.Margin = new Padding(0);
            this.Name = "NoBabyPanel";
            this.Size = new Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBanner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// labelTitle and pictureBoxBanner are not toggled, so they stay visible in both states.
        /// </summary>
        public void ShowLoading(bool loading)
        {
            this.pictureBox1.Visible = !loading;
            this.richTextBox1.Visible = !loading;
            this.richTextBox2.Visible = !loading;
            this.label6.Visible = !loading;
            this.linkLabel1.Visible = !loading;

            this.pictureBox2.Visible = loading;
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Starts iexplore explicitly rather than the default browser.
            System.Diagnostics.Process.Start("iexplore.exe", "www.babyspace.example");
        }

        private void pictureBoxBanner_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", "www.babyspace.example");
        }
    }
}
