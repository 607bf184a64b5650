namespace app
{
	partial class LoginPanel
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel pnlLogin;
		private System.Windows.Forms.Button btnSina;
		private System.Windows.Forms.Button btnQQ;
		private System.Windows.Forms.Button btnPrev;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.PictureBox pic_qrcode;
		private System.Windows.Forms.PictureBox picTitle;
		private System.Windows.Forms.LinkLabel lnkRALLANORLogin;
		private NavigationView navigationView;
		private NavigationView naviTextView;
		private System.Windows.Forms.PictureBox picSeparate;
		private System.Windows.Forms.Label lbl_scan;
		private System.Windows.Forms.Label lbl_downloadapp;
		private System.Windows.Forms.PictureBox pic_line_account;
		private System.Windows.Forms.Panel pnl_account;
		private System.Windows.Forms.Label lbl_account;
		private System.Windows.Forms.TextBox txt_account;
		private BTButton btn_login;
		private System.Windows.Forms.PictureBox pic_line_password;
		private System.Windows.Forms.Panel pnl_password;
		private System.Windows.Forms.Label lbl_password;
		private System.Windows.Forms.TextBox txt_password;
		private System.Windows.Forms.Label lbl_login_1;
		private System.Windows.Forms.Label lbl_login_2;
		
		/// <summary>
		/// Disposing resources.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginPanel));
			this.pnlLogin = new System.Windows.Forms.Panel();
			this.btn_login = new BTButton();
			this.pic_line_password = new System.Windows.Forms.PictureBox();
			this.pnl_password = new System.Windows.Forms.Panel();
			this.lbl_password = new System.Windows.Forms.Label();
			this.txt_password = new System.Windows.Forms.TextBox();
			this.pic_line_account = new System.Windows.Forms.PictureBox();
			this.pnl_account = new System.Windows.Forms.Panel();
			this.lbl_account = new System.Windows.Forms.Label();
			this.txt_account = new System.Windows.Forms.TextBox();
			this.lbl_downloadapp = new System.Windows.Forms.Label();
			this.lbl_scan = new System.Windows.Forms.Label();
			this.pic_qrcode = new System.Windows.Forms.PictureBox();
			this.picTitle = new System.Windows.Forms.PictureBox();
			this.lnkRALLANORLogin = new System.Windows.Forms.LinkLabel();
			this.btnQQ = new System.Windows.Forms.Button();
			this.btnSina = new System.Windows.Forms.Button();
			this.btnPrev = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.picSeparate = new System.Windows.Forms.PictureBox();
			this.lbl_login_1 = new System.Windows.Forms.Label();
			this.lbl_login_2 = new System.Windows.Forms.Label();
			this.navigationView = new NavigationView();
			this.naviTextView = new NavigationView();
			this.pnlLogin.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pic_line_password)).BeginInit();
			this.pnl_password.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pic_line_account)).BeginInit();
			this.pnl_account.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pic_qrcode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picTitle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picSeparate)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlLogin
			// 
			this.pnlLogin.BackColor = System.Drawing.Color.White;
			this.pnlLogin.Controls.Add(this.btn_login);
			this.pnlLogin.Controls.Add(this.pic_line_password);
			this.pnlLogin.Controls.Add(this.pnl_password);
			this.pnlLogin.Controls.Add(this.pic_line_account);
			this.pnlLogin.Controls.Add(this.pnl_account);
			this.pnlLogin.Controls.Add(this.lbl_downloadapp);
			this.pnlLogin.Controls.Add(this.lbl_scan);
			this.pnlLogin.Controls.Add(this.pic_qrcode);
			this.pnlLogin.Controls.Add(this.picTitle);
			this.pnlLogin.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlLogin.Location = new System.Drawing.Point(480, 0);
			this.pnlLogin.Margin = new System.Windows.Forms.Padding(0);
			this.pnlLogin.Name = "pnlLogin";
			this.pnlLogin.Size = new System.Drawing.Size(320, 600);
			this.pnlLogin.TabIndex = 2;
			// 
			// btn_login
			// 
			this.btn_login.BackColor = System.Drawing.Color.FromArgb(132, 207, 44);
			this.btn_login.FlatAppearance.BorderSize = 0;
			this.btn_login.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(126, 197, 42);
			this.btn_login.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(126, 197, 42);
			this.btn_login.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btn_login.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.btn_login.ForeColor = System.Drawing.Color.White;
			this.btn_login.Location = new System.Drawing.Point(60, 305);
			this.btn_login.Name = "btn_login";
			this.btn_login.Size = new System.Drawing.Size(200, 30);
			this.btn_login.TabIndex = 22;
			this.btn_login.Text = "登录";
			this.btn_login.UseVisualStyleBackColor = false;
			this.btn_login.Click += new System.EventHandler(this.btn_login_Click);
			// 
			// pic_line_password
			// 
			this.pic_line_password.BackgroundImage = app.Properties.Resources.t_line;
			this.pic_line_password.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.pic_line_password.Location = new System.Drawing.Point(60, 265);
			this.pic_line_password.Name = "pic_line_password";
			this.pic_line_password.Size = new System.Drawing.Size(200, 1);
			this.pic_line_password.TabIndex = 21;
			this.pic_line_password.TabStop = false;
			// 
			// pnl_password
			// 
			this.pnl_password.Controls.Add(this.lbl_password);
			this.pnl_password.Controls.Add(this.txt_password);
			this.pnl_password.Location = new System.Drawing.Point(60, 235);
			this.pnl_password.Name = "pnl_password";
			this.pnl_password.Size = new System.Drawing.Size(200, 30);
			this.pnl_password.TabIndex = 20;
			// 
			// lbl_password
			// 
			this.lbl_password.AutoSize = true;
			this.lbl_password.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.lbl_password.ForeColor = System.Drawing.Color.Black;
			this.lbl_password.Location = new System.Drawing.Point(-3, 6);
			this.lbl_password.Name = "lbl_password";
			this.lbl_password.Size = new System.Drawing.Size(35, 19);
			this.lbl_password.TabIndex = 15;
			this.lbl_password.Text = "密码";
			// 
			// txt_password
			// 
			this.txt_password.BackColor = System.Drawing.Color.White;
			this.txt_password.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txt_password.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.txt_password.Location = new System.Drawing.Point(50, 7);
			this.txt_password.Name = "txt_password";
			this.txt_password.PasswordChar = '*';
			this.txt_password.Size = new System.Drawing.Size(145, 18);
			this.txt_password.TabIndex = 16;
			this.txt_password.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_password_KeyPressed);
			// 
			// pic_line_account
			// 
			this.pic_line_account.BackgroundImage = app.Properties.Resources.t_line;
			this.pic_line_account.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.pic_line_account.Location = new System.Drawing.Point(60, 225);
			this.pic_line_account.Name = "pic_line_account";
			this.pic_line_account.Size = new System.Drawing.Size(200, 1);
			this.pic_line_account.TabIndex = 19;
			this.pic_line_account.TabStop = false;
			// 
			// pnl_account
			// 
			this.pnl_account.Controls.Add(this.lbl_account);
			this.pnl_account.Controls.Add(this.txt_account);
			this.pnl_account.Location = new System.Drawing.Point(60, 195);
			this.pnl_account.Name = "pnl_account";
			this.pnl_account.Size = new System.Drawing.Size(200, 30);
			this.pnl_account.TabIndex = 18;
			// 
			// lbl_account
			// 
			this.lbl_account.AutoSize = true;
			this.lbl_account.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.lbl_account.ForeColor = System.Drawing.Color.Black;
			this.lbl_account.Location = new System.Drawing.Point(-3, 6);
			this.lbl_account.Name = "lbl_account";
			this.lbl_account.Size = new System.Drawing.Size(35, 19);
			this.lbl_account.TabIndex = 15;
			this.lbl_account.Text = "帐号";
			// 
			// txt_account
			// 
			this.txt_account.BackColor = System.Drawing.Color.White;
			this.txt_account.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txt_account.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.txt_account.Location = new System.Drawing.Point(50, 7);
			this.txt_account.Name = "txt_account";
			this.txt_account.Size = new System.Drawing.Size(145, 18);
			this.txt_account.TabIndex = 16;
			this.txt_account.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_account_KeyPressed);
			// 
			// lbl_downloadapp
			// 
			this.lbl_downloadapp.AutoSize = true;
			this.lbl_downloadapp.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.lbl_downloadapp.ForeColor = System.Drawing.Color.FromArgb(100, 100, 100);
			this.lbl_downloadapp.Location = new System.Drawing.Point(115, 553);
			this.lbl_downloadapp.Name = "lbl_downloadapp";
			this.lbl_downloadapp.Size = new System.Drawing.Size(91, 17);
			this.lbl_downloadapp.TabIndex = 14;
			this.lbl_downloadapp.Text = "下载亲宝宝app";
			// 
			// lbl_scan
			// 
			this.lbl_scan.AutoSize = true;
			this.lbl_scan.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.lbl_scan.ForeColor = System.Drawing.Color.FromArgb(100, 100, 100);
			this.lbl_scan.Location = new System.Drawing.Point(126, 533);
			this.lbl_scan.Name = "lbl_scan";
			this.lbl_scan.Size = new System.Drawing.Size(68, 17);
			this.lbl_scan.TabIndex = 13;
			this.lbl_scan.Text = "扫描二维码";
			// 
			// pic_qrcode
			// 
			this.pic_qrcode.BackColor = System.Drawing.SystemColors.Control;
			this.pic_qrcode.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.pic_qrcode.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pic_qrcode.Image = app.Properties.Resources.t_img_qrc;
			this.pic_qrcode.ImageLocation = "";
			this.pic_qrcode.Location = new System.Drawing.Point(116, 425);
			this.pic_qrcode.Margin = new System.Windows.Forms.Padding(0);
			this.pic_qrcode.Name = "pic_qrcode";
			this.pic_qrcode.Size = new System.Drawing.Size(88, 88);
			this.pic_qrcode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pic_qrcode.TabIndex = 11;
			this.pic_qrcode.TabStop = false;
			this.pic_qrcode.Click += new System.EventHandler(this.pictureBoxBanner_Click);
			// 
			// picTitle
			// 
			this.picTitle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.picTitle.Image = app.Properties.Resources.t_img_logo;
			this.picTitle.Location = new System.Drawing.Point(84, 100);
			this.picTitle.Name = "picTitle";
			this.picTitle.Size = new System.Drawing.Size(152, 45);
			this.picTitle.TabIndex = 12;
			this.picTitle.TabStop = false;
			// 
			// lnkRALLANORLogin
			// 
			this.lnkRALLANORLogin.AutoSize = true;
			this.lnkRALLANORLogin.ForeColor = System.Drawing.SystemColors.ButtonFace;
			this.lnkRALLANORLogin.LinkColor = System.Drawing.Color.Gray;
			this.lnkRALLANORLogin.Location = new System.Drawing.Point(297, 532);
			this.lnkRALLANORLogin.Name = "lnkRALLANORLogin";
			this.lnkRALLANORLogin.Size = new System.Drawing.Size(107, 12);
			this.lnkRALLANORLogin.TabIndex = 12;
			this.lnkRALLANORLogin.TabStop = true;
			this.lnkRALLANORLogin.Text = "亲宝宝帐号登录 >>";
			this.lnkRALLANORLogin.Visible = false;
			this.lnkRALLANORLogin.VisitedLinkColor = System.Drawing.Color.FromArgb(245, 152, 46);
			this.lnkRALLANORLogin.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkRALLANORLogin_LinkClicked);
			// 
			// btnQQ
			// 
			this.btnQQ.BackColor = System.Drawing.Color.Transparent;
			this.btnQQ.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnQQ.Cursor = System.Windows.Forms.Cursors.Default;
			this.btnQQ.FlatAppearance.BorderSize = 0;
			this.btnQQ.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnQQ.Image = ((System.Drawing.Image)(resources.GetObject("btnQQ.Image")));
			this.btnQQ.Location = new System.Drawing.Point(13, 563);
			this.btnQQ.Name = "btnQQ";
			this.btnQQ.Size = new System.Drawing.Size(217, 35);
			this.btnQQ.TabIndex = 10;
			this.btnQQ.UseVisualStyleBackColor = false;
			this.btnQQ.Visible = false;
			this.btnQQ.Click += new System.EventHandler(this.btnQQ_Click);
			// 
			// btnSina
			// 
			this.btnSina.BackColor = System.Drawing.Color.Transparent;
			this.btnSina.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSina.BackgroundImage")));
			this.btnSina.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnSina.FlatAppearance.BorderSize = 0;
			this.btnSina.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSina.Location = new System.Drawing.Point(247, 563);
			this.btnSina.Name = "btnSina";
			this.btnSina.Size = new System.Drawing.Size(217, 35);
			this.btnSina.TabIndex = 9;
			this.btnSina.UseVisualStyleBackColor = false;
			this.btnSina.Visible = false;
			this.btnSina.Click += new System.EventHandler(this.btnSina_Click);
			// 
			// btnPrev
			// 
			this.btnPrev.BackColor = System.Drawing.Color.Transparent;
			this.btnPrev.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnPrev.BackgroundImage")));
			this.btnPrev.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnPrev.FlatAppearance.BorderSize = 0;
			this.btnPrev.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnPrev.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnPrev.Location = new System.Drawing.Point(24, 519);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Size = new System.Drawing.Size(41, 41);
			this.btnPrev.TabIndex = 4;
			this.btnPrev.TabStop = false;
			this.btnPrev.UseVisualStyleBackColor = false;
			this.btnPrev.Visible = false;
			this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
			// 
			// btnNext
			// 
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
			this.btnNext.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnNext.BackgroundImage")));
			this.btnNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.btnNext.FlatAppearance.BorderSize = 0;
			this.btnNext.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.btnNext.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnNext.Location = new System.Drawing.Point(410, 514);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(41, 41);
			this.btnNext.TabIndex = 5;
			this.btnNext.TabStop = false;
			this.btnNext.UseVisualStyleBackColor = false;
			this.btnNext.Visible = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// picSeparate
			// 
			this.picSeparate.Image = ((System.Drawing.Image)(resources.GetObject("picSeparate.Image")));
			this.picSeparate.Location = new System.Drawing.Point(470, 0);
			this.picSeparate.Margin = new System.Windows.Forms.Padding(0);
			this.picSeparate.Name = "picSeparate";
			this.picSeparate.Size = new System.Drawing.Size(10, 600);
			this.picSeparate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picSeparate.TabIndex = 15;
			this.picSeparate.TabStop = false;
			this.picSeparate.Visible = false;
			// 
			// lbl_login_1
			// 
			this.lbl_login_1.AutoSize = true;
			this.lbl_login_1.Font = new System.Drawing.Font("Microsoft YaHei", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.lbl_login_1.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.lbl_login_1.Location = new System.Drawing.Point(71, 505);
			this.lbl_login_1.Name = "lbl_login_1";
			this.lbl_login_1.Size = new System.Drawing.Size(192, 27);
			this.lbl_login_1.TabIndex = 16;
			this.lbl_login_1.Text = "一人上传，全家共享";
			this.lbl_login_1.Visible = false;
			// 
			// lbl_login_2
			// 
			this.lbl_login_2.AutoSize = true;
			this.lbl_login_2.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.lbl_login_2.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.lbl_login_2.Location = new System.Drawing.Point(60, 532);
			this.lbl_login_2.Name = "lbl_login_2";
			this.lbl_login_2.Size = new System.Drawing.Size(191, 19);
			this.lbl_login_2.TabIndex = 17;
			this.lbl_login_2.Text = "让爷爷奶奶在电视上看宝宝照片";
			this.lbl_login_2.Visible = false;
			// 
			// navigationView
			// 
			this.navigationView.BackColor = Config.BackColorYellow;
			this.navigationView.BackgroundImage = app.Properties.Resources.welcome_1;
			this.navigationView.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.navigationView.ForeColor = System.Drawing.SystemColors.ControlText;
			this.navigationView.Location = new System.Drawing.Point(40, 100);
			this.navigationView.Margin = new System.Windows.Forms.Padding(0);
			this.navigationView.Name = "navigationView";
			this.navigationView.Size = new System.Drawing.Size(400, 300);
			this.navigationView.TabIndex = 14;
			this.navigationView.TabStop = false;
			this.navigationView.Text = "navigationView";
			// 
			// naviTextView
			// 
			this.naviTextView.BackColor = Config.BackColorYellow;
			this.naviTextView.BackgroundImage = app.Properties.Resources.t_welcome_txt_1;
			this.naviTextView.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.naviTextView.ForeColor = System.Drawing.SystemColors.ControlText;
			this.naviTextView.Location = new System.Drawing.Point(140, 410);
			this.naviTextView.Margin = new System.Windows.Forms.Padding(0);
			this.naviTextView.Name = "naviTextView";
			this.naviTextView.Size = new System.Drawing.Size(200, 52);
			this.naviTextView.TabIndex = 0;
			this.naviTextView.TabStop = false;
			this.naviTextView.Text = "naviTextView";
			// 
			// LoginPanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = Config.BackColorYellow;
			this.Controls.Add(this.lbl_login_2);
			this.Controls.Add(this.lbl_login_1);
			this.Controls.Add(this.lnkRALLANORLogin);
			this.Controls.Add(this.picSeparate);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnQQ);
			this.Controls.Add(this.navigationView);
			this.Controls.Add(this.naviTextView);
			this.Controls.Add(this.btnPrev);
			this.Controls.Add(this.btnSina);
			this.Controls.Add(this.pnlLogin);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "LoginPanel";
			this.Size = new System.Drawing.Size(800, 600);
			this.Disposed += new System.EventHandler(this.LoginPanel_Disposed);
			this.pnlLogin.ResumeLayout(false);
			this.pnlLogin.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pic_line_password)).EndInit();
			this.pnl_password.ResumeLayout(false);
			this.pnl_password.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pic_line_account)).EndInit();
			this.pnl_account.ResumeLayout(false);
			this.pnl_account.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pic_qrcode)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picTitle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picSeparate)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
