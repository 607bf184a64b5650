/*
 * A maximized browser window that loads Url when it opens. It watches every navigation for an
 * "action=" command from the page, which either closes the window or opens BackupPhotoFolder
 * through the shell. Script errors are suppressed. A 1×1 button acts as CancelButton so that Esc
 * closes the form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace app
{
    public class FormPreview : QBBUI.SkinMain
    {
        private System.ComponentModel.IContainer components = null;

        private WebBrowser webBrowser;

        /// <summary>
        /// Sized 1×1 so it is barely visible; it exists to give the form a CancelButton for Esc.
        /// </summary>
        private Button btnClose;

        /// <summary>
        /// Must be set before the form loads, because the Load handler navigates to it.
        /// </summary>
        public string Url { get; set; }

        public string BackupPhotoFolder { get; set; }

        public FormPreview()
        {
            InitializeComponent();

            webBrowser.ScriptErrorsSuppressed = true;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPreview));
            this.webBrowser = new WebBrowser();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(284, 262);
            this.webBrowser.TabIndex = 1;
            this.webBrowser.Navigated += new WebBrowserNavigatedEventHandler(this.webBrowser_Navigated);
            this.webBrowser.Navigating += new WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
            this.webBrowser.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser_NewWindow);
            this.webBrowser.ProgressChanged += new WebBrowserProgressChangedEventHandler(this.webBrowser_ProgressChanged);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(0, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(1, 1);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // FormPreview
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.btnClose);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPreview";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "FormPreview";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.FormPreview_Load);
            this.ResumeLayout(false);
        }

        void FormPreview_Load(object sender, EventArgs e)
        {
            this.webBrowser.Navigate(this.Url);
        }

        void webBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {

        }


        void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string urlStr =e.Url.ToString();
            string substrAction="action=";
            int pos = urlStr.IndexOf(substrAction);
            if (pos > 0)
            {
                int pos2 = urlStr.IndexOf("close");
                if (pos2 > 0)
                {
                    if (pos2 == (pos + substrAction.Length))
                    {
                        Close();
                    }
                }
                else
                {
                    pos2 = urlStr.IndexOf("openFolder");
                    if (pos2 == (pos + substrAction.Length))
                    {
                        // The navigation itself is not cancelled here; the browser continues after
                        // the folder opens.
                        Process.Start(this.BackupPhotoFolder);
                    }
                }
            }
        }

        void webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
 
        }

        void webBrowser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {

        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
