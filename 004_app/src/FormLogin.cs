/*
 * A login dialog that collects a user name and password and raises Login only when both are
 * non-empty. It shows a loading image while a login is under way, and the caller must call
 * Form_CancelLogin to hide it again. The window is dragged through three mouse handlers wired to
 * the title picture: MouseDown starts the drag and records the offset, MouseMove repositions the
 * form, and MouseUp ends the drag. Pressing Esc clicks btnCancel, the CancelButton, whose
 * DialogResult is Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace app
{
    public class FormLogin : QBBUI.SkinMain
    {
        /// <summary>
        /// Set only by a left press inside the title strip and cleared by a left release, so
        /// MouseMove moves the form only during such a drag.
        /// </summary>
        private bool _isMouseDown;

        /// <summary>
        /// Holds the negated click point relative to picTitle, which sits at the form origin.
        /// Example: a press at (40,10) with the cursor at screen (500,300) gives Location
        /// (460,290), which keeps the grabbed point under the cursor.
        /// </summary>
        private Point _mouseOffset;

        private System.ComponentModel.IContainer components = null;
        private Button btnCancel;
        private Button btnClose;
        private Panel pnlContent;
        private PictureBox pbLoading;
        private Button btnLogin;
        private TextBox textBoxPassword;
        private TextBox textBoxUserName;
        private Label label2;
        private Label label3;
        private PictureBox picTitle;

        /// <summary>
        /// Raised only from btnLogin_Click, after both fields pass the non-empty check.
        /// </summary>
        public event EventHandler Login;

        public string UserName
        {
            set
            {
                this.textBoxUserName.Text = value;
            }
            get
            {
                return this.textBoxUserName.Text;
            }
        }

        public string Password
        {
            set
            {
                this.textBoxPassword.Text = value;
            }
            get
            {
                return this.textBoxPassword.Text;
            }
        }

        public FormLogin()
        {
            InitializeComponent();
            this.textBoxPassword.PasswordChar = '*';
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true); 

            this.pbLoading.Visible = false;
        }

        /// <summary>
        /// In the shown code, this is the only place that hides the loading image after Login has
        /// been raised.
        /// </summary>
        public void Form_CancelLogin()
        {
            this.pbLoading.Visible = false;
        }

        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            //只有顶层区域才可以拖动
            Rectangle titleRect = new Rectangle(0, 0, this.Size.Width, this.picTitle.Height);
            // e.X and e.Y are relative to picTitle, because the handlers are attached to that
            // control.
            if (e.Button == MouseButtons.Left && titleRect.Contains(e.X,e.Y))
            {
                _isMouseDown = true;
                _mouseOffset = new Point(-e.X, -e.Y);
            }
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.Button == MouseButtons.Left)
            {
                Point mousePos = Control.MousePosition;
                mousePos.Offset(_mouseOffset.X, _mouseOffset.Y);
                Location = mousePos;
            }
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _isMouseDown = false;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // Whitespace-only input counts as non-empty and passes this check.
            if (string.IsNullOrEmpty(this.UserName) || string.IsNullOrEmpty(this.Password))
            {
                MessageBox.Show(Properties.Resources.ErrorInputNameORPassword, Properties.Resources.AppName);
            }
            else
            {
                // With no subscriber, the click does nothing and the loading image stays hidden.
                if (Login != null)
                {
                    this.pbLoading.Visible = true;
                    Login(this, e);
                }
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLogin));
            this.btnCancel = new Button();
            this.pnlContent = new Panel();
            this.pbLoading = new PictureBox();
            this.textBoxPassword = new TextBox();
            this.btnLogin = new Button();
            this.textBoxUserName = new TextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.btnClose = new Button();
            this.picTitle = new PictureBox();
            this.pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTitle)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = SystemColors.Control;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.FlatStyle = FlatStyle.Flat;
            this.btnCancel.ForeColor = SystemColors.ButtonHighlight;
            this.btnCancel.Image = ((Image)(resources.GetObject("btnCancel.Image")));
            this.btnCancel.Location = new Point(190, 148);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(118, 43);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // pnlContent
            // 
            this.pnlContent.BackColor = SystemColors.ButtonHighlight;
            this.pnlContent.Controls.Add(this.pbLoading);
            this.pnlContent.Controls.Add(this.textBoxPassword);
            this.pnlContent.Controls.Add(this.btnLogin);
            this.pnlContent.Controls.Add(this.btnCancel);
            this.pnlContent.Controls.Add(this.textBoxUserName);
            this.pnlContent.Controls.Add(this.label2);
            this.pnlContent.Controls.Add(this.label3);
            this.pnlContent.Location = new Point(2, 65);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(343, 203);
            this.pnlContent.TabIndex = 4;
            // 
            // pbLoading
            // 
            this.pbLoading.Image = Properties.Resources.loading;
            this.pbLoading.Location = new Point(161, 73);
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Size = new Size(20, 20);
            this.pbLoading.TabIndex = 6;
            this.pbLoading.TabStop = false;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.BackColor = Color.FromArgb(230, 230, 230);
            this.textBoxPassword.Font = new Font("SimSun", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.textBoxPassword.Location = new Point(35, 104);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new Size(273, 22);
            this.textBoxPassword.TabIndex = 3;
            // 
            // btnLogin
            // 
            this.btnLogin.BackColor = Color.FromArgb(119, 201, 13);
            this.btnLogin.FlatAppearance.BorderSize = 0;
            this.btnLogin.FlatStyle = FlatStyle.Flat;
            this.btnLogin.ForeColor = SystemColors.ButtonHighlight;
            this.btnLogin.Image = Properties.Resources.login;
            this.btnLogin.Location = new Point(35, 148);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(118, 43);
            this.btnLogin.TabIndex = 4;
            this.btnLogin.UseVisualStyleBackColor = false;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.BackColor = Color.FromArgb(230, 230, 230);
            this.textBoxUserName.Font = new Font("SimSun", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(134)));
            this.textBoxUserName.Location = new Point(35, 37);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new Size(273, 22);
            this.textBoxUserName.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(35, 81);
            this.label2.Name = "label2";
            this.label2.Size = new Size(29, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "密码";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(35, 14);
            this.label3.Name = "label3";
            this.label3.Size = new Size(41, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "用户名";
            // 
            // btnClose
            // 
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.BackgroundImage = Properties.Resources.close;
            this.btnClose.BackgroundImageLayout = ImageLayout.Center;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Location = new Point(319, 0);
            this.btnClose.Margin = new Padding(0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(32, 32);
            this.btnClose.TabIndex = 2;
            this.btnClose.TabStop = false;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // picTitle
            // 
            this.picTitle.BackColor = SystemColors.Control;
            this.picTitle.Image = Properties.Resources.qbblogin;
            this.picTitle.InitialImage = ((Image)(resources.GetObject("picTitle.InitialImage")));
            this.picTitle.Location = new Point(0, 0);
            this.picTitle.Margin = new Padding(0);
            this.picTitle.Name = "picTitle";
            this.picTitle.Size = new Size(347, 65);
            this.picTitle.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picTitle.TabIndex = 5;
            this.picTitle.TabStop = false;
            this.picTitle.MouseDown += new MouseEventHandler(this.Form_MouseDown);
            this.picTitle.MouseMove += new MouseEventHandler(this.Form_MouseMove);
            this.picTitle.MouseUp += new MouseEventHandler(this.Form_MouseUp);
            // 
            // FormLogin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(245, 152, 46);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(347, 270);
            this.Controls.Add(this.picTitle);
            this.Controls.Add(this.pnlContent);
            this.Controls.Add(this.btnClose);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLogin";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "亲宝宝登录";
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picTitle)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
