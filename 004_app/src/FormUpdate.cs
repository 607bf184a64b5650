/*
 * Shows a dialog that checks the cloud service for a newer app build and, if one exists, downloads
 * the installer to the temp folder. On load it either calls DoCheck right away or first triggers
 * authentication and calls DoCheck from AuthDone. Engine and downloader callbacks are passed to
 * the UI thread with BeginInvoke; _closed and _requestID make late or stale callbacks do nothing.
 * CheckUpdateDone sets _needUpdate, and the OK button, or a non-null _mode, starts DownloadApp. A
 * finished download sets DialogResult.OK and exposes the file through AppFileName. SetState is
 * where the phase, _mode and _needUpdate are turned into control text and visibility.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using BELMEZA.NorriLor.Engine;
using BELMEZA.NorriLor.Base;
using QBBUI;

namespace app
{
	public class FormUpdate:SkinMain
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panelContent;
		private BTButton btnClose;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.ProgressBar progressBarUpdate;
		private BTButton btnCancel;
		private BTButton btnOK;
		private System.Windows.Forms.TextBox textBoxDes;

		/// <summary>
		/// Current phase. Besides driving SetState, it decides what CloseForm cancels and whether
		/// AuthDone and btnOK_Click act at all.
		/// </summary>
		private CheckState _state;
		/// <summary>
		/// Reset on load and set by CheckUpdateDone from the server's versionCode.
		/// </summary>
		private bool _needUpdate;
		/// <summary>
		/// Set before Close so that callbacks already queued through BeginInvoke, or still raised
		/// by the downloader, return without touching disposed controls.
		/// </summary>
		private bool _closed;
		private string _currentVersion;
		private string _newVersion;
		private string _downloadUrl;
		private string _filename;
		private string _des;
		/// <summary>
		/// Null means the normal interactive dialog. Any non-null value set through changeMode
		/// hides the buttons and starts the download as soon as an update is found.
		/// </summary>
		private string _mode;
		/// <summary>
		/// Id of the outstanding check request. 0 means none, and callbacks carrying a different
		/// "requestID" parameter are ignored.
		/// </summary>
		private int _requestID;
		private FileDownloader _downloader;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUpdate));
			this.btnCancel = new BTButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.btnClose = new BTButton();
			this.panelContent = new System.Windows.Forms.Panel();
			this.progressBarUpdate = new System.Windows.Forms.ProgressBar();
			this.btnOK = new BTButton();
			this.labelTitle = new System.Windows.Forms.Label();
			this.textBoxDes = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.panelContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(162, 162, 162);
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 134);
			this.btnCancel.Location = new System.Drawing.Point(220, 165);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 26);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "下次再说";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Controls.Add(this.panelContent);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(320, 240);
			this.panel1.TabIndex = 0;
			this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormUpdate_MouseDown);
			this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormUpdate_MouseMove);
			this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FormUpdate_MouseUp);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 134);
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(16, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(61, 19);
			this.label1.TabIndex = 2;
			this.label1.Text = "检查更新";
			// 
			// btnClose
			// 
			this.btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y;
			this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnClose.FlatAppearance.BorderSize = 0;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Location = new System.Drawing.Point(288, 0);
			this.btnClose.Margin = new System.Windows.Forms.Padding(0);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(30, 30);
			this.btnClose.TabIndex = 1;
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			this.btnClose.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
			this.btnClose.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
			// 
			// panelContent
			// 
			this.panelContent.BackColor = System.Drawing.SystemColors.Control;
			this.panelContent.Controls.Add(this.progressBarUpdate);
			this.panelContent.Controls.Add(this.btnOK);
			this.panelContent.Controls.Add(this.btnCancel);
			this.panelContent.Controls.Add(this.labelTitle);
			this.panelContent.Controls.Add(this.textBoxDes);
			this.panelContent.Location = new System.Drawing.Point(0, 30);
			this.panelContent.Name = "panelContent";
			this.panelContent.Size = new System.Drawing.Size(320, 210);
			this.panelContent.TabIndex = 0;
			// 
			// progressBarUpdate
			// 
			this.progressBarUpdate.Location = new System.Drawing.Point(20, 95);
			this.progressBarUpdate.Name = "progressBarUpdate";
			this.progressBarUpdate.Size = new System.Drawing.Size(280, 10);
			this.progressBarUpdate.TabIndex = 5;
			// 
			// btnOK
			// 
			this.btnOK.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(162, 162, 162);
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnOK.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 134);
			this.btnOK.Location = new System.Drawing.Point(130, 165);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 26);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "立即更新";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// labelTitle
			// 
			this.labelTitle.AutoSize = true;
			this.labelTitle.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 134);
			this.labelTitle.Location = new System.Drawing.Point(59, 74);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(213, 17);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "发现新版本：1.3.0.0，更新内容如下：";
			// 
			// textBoxDes
			// 
			this.textBoxDes.BackColor = System.Drawing.Color.White;
			this.textBoxDes.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxDes.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 134);
			this.textBoxDes.Location = new System.Drawing.Point(20, 20);
			this.textBoxDes.Multiline = true;
			this.textBoxDes.Name = "textBoxDes";
			this.textBoxDes.ReadOnly = true;
			this.textBoxDes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDes.Size = new System.Drawing.Size(280, 125);
			this.textBoxDes.TabIndex = 8;
			// 
			// FormUpdate
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = Config.BackColorYellow;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 240);
			this.Controls.Add(this.panel1);
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormUpdate";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "版本更新";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormUpdate_FormClosing);
			this.Load += new System.EventHandler(this.FormUpdate_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panelContent.ResumeLayout(false);
			this.panelContent.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The form starts in the Checking state, so the checking text is already shown before Load
		/// sends the request.
		/// </summary>
		public FormUpdate()
		{
			InitializeComponent();
			btnClose.FlatAppearance.BorderColor = Config.BorderColor;
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseDownBackColor = Config.MouseDownBackColor;
            btnClose.FlatAppearance.MouseOverBackColor = Config.MouseOverBackColor;
            btnClose.FlatStyle = FlatStyle.Flat;

			BackColor = Config.BackColorYellow;
			panelContent.BackColor = Config.BackColorWhite;

			labelTitle.Text = string.Format(Properties.Resources.VersionTitle, 
					Properties.Resources.AppName);
			_downloader = null;
			_currentVersion = Application.ProductVersion;
			SetState(CheckState.Checking);
		}

        /// <summary>
        /// Full temp path of the downloaded installer. It is set only after a successful download,
        /// so a caller should read it only when the dialog returns OK.
        /// </summary>
        public string AppFileName
        {
            get
            {
                return _filename;
            }
        }
		/// <summary>
		/// Returns the executing assembly's first informational version attribute, or an empty
		/// string when it has none.
		/// </summary>
		public string AssemblyInformationalVersion
		{
			get
			{
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
				if (attributes.Length == 0)
				{
					return "";
				}
				return ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
			}
		}
		/// <summary>
		/// Falls back to defaultValue when the key is missing, the dictionary is null, the value is
		/// null, or the boxed value is not exactly an int, because unboxing a long as int throws.
		/// In each failing case the exception is caught and logged. A missing "requestID" therefore
		/// yields 0, which never matches a live request.
		/// </summary>
		private int GetInt32(Dictionary<string, object> cmdParams, string key, int defaultValue)
		{
			int value = defaultValue;
            try
            {
			    object obj = cmdParams[key];
			    if (obj != null)
			    {
				    value = (int)obj;
			    }
            }
            catch (Exception exp)
            {
                Console.WriteLine("{0} Exception caught.", exp);
            }
			return value;
		}
		private string GetNumeric(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return "";
			}
			int i = 0;
			for (; i < str.Length; i++)
			{
				if (!char.IsNumber(str, i))
				{
					break;
				}
			}
			if (i == 0)
			{
				return "";
			}
			return str.Substring(0, i);
		}
		private void CheckVersion()
		{
			if (string.IsNullOrEmpty(_currentVersion))
			{
				_needUpdate = true;
				return;
			}
			string[] oldVersions = _currentVersion.Split('.');
			string[] newVersions = _newVersion.Split('.');
			int[] oldys = { 0, 0, -1, -1 };
			int[] newys = { 0, 0, -1, -1 };
			for (int i = 0; i < oldVersions.Length && i<4; i++)
			{
                try
                {
				    string str = GetNumeric(oldVersions[i]);
				    oldys[i] = Convert.ToInt32(str);
                }
                catch (Exception exp)
                {
                    Console.WriteLine("{0} Exception caught.", exp);
                }
			}
			for (int i = 0; i < newVersions.Length && i < 4; i++)
			{
                try
                {
				    string str = GetNumeric(newVersions[i]);
				    newys[i] = Convert.ToInt32(str);
                }
                catch (Exception exp)
                {
                    Console.WriteLine("{0} Exception caught.", exp);
                }
			}
			for (int i = 0; i < 4; i++)
			{
				if (newys[i] >= 0 && newys[i]> oldys[i])
				{
					_needUpdate = true;
					return;
				}
			}
		}
		public delegate void CheckUpdateRequestDone(BTError result, AppVersionRes res);
		/// <summary>
		/// Runs on the UI thread. An update is considered only when version, downloadUrl and
		/// versionCode are all present. Clearing _requestID first makes any duplicate callback for
		/// the same request stop in CheckUpdateCallback.
		/// </summary>
		private void CheckUpdateDone(BTError result, AppVersionRes res)
		{
            if (_closed)
            {
                return;
            }
			_requestID = 0;
			if (ErrorCode.IsOK(result.code))
			{
				if (res != null && !string.IsNullOrEmpty(res.version)
						&& !string.IsNullOrEmpty(res.downloadUrl) && res.versionCode != null)
				{
                    _downloadUrl = res.downloadUrl;
					_newVersion = res.version;
					_des = res.des;
					// 使用_newVersion比较版本号可能不准确，
					// 因为服务端上传的版本号，不一定是期望的"20.16.39.41"这样的格式
                    if (res.versionCode.Value > 20)
                    {
                        _needUpdate = true;
                    }
                    else
                    {
                        _needUpdate = false;
                    }
				}
				else
				{
					_needUpdate = false;        // 没有新版本
				}
				// Waiting is set before DownloadApp because DownloadApp at once moves the state on
				// to Downloading or DownloadError.
				SetState(CheckState.Waiting);
                if (_needUpdate && _mode != null)
                {
                    DownloadApp();
                }
			}
			else
			{
				SetState(CheckState.CheckError);
			}
		}
		/// <summary>
		/// May be raised off the UI thread. It drops the result when no request is pending, when
		/// the id belongs to another request, or when the form is closing, and otherwise queues
		/// CheckUpdateDone.
		/// </summary>
		private void CheckUpdateCallback(string cmd, Dictionary<string, object> cmdParams, BTError result, object data)
		{
			if (_requestID == 0)
			{
				return;
			}
			int requestID = GetInt32(cmdParams, "requestID", 0);
			if (_requestID != requestID)
			{
				return;
			}
			if (_closed)
			{
				return;
			}
			BeginInvoke(new CheckUpdateRequestDone(CheckUpdateDone), result, data as AppVersionRes);
		}
		/// <summary>
		/// When _mode is set, the OK button and description box stay hidden as changeMode left
		/// them, and the Checking text is not shown. Downloading and the error states still show
		/// the title. The final branch covers CheckError and DownloadError.
		/// </summary>
		private void SetState(CheckState state)
		{
			_state = state;
            if (_mode == null)
            {
                btnOK.Visible = _state == CheckState.Waiting && _needUpdate;
            }
			if (_state == CheckState.Checking)
			{
				btnCancel.Text = Properties.Resources.Cancel;
                if (_mode == null)
                {
                    labelTitle.Text = Properties.Resources.CheckNewVersion1;
                    labelTitle.Visible = true;
                }
				textBoxDes.Visible = false;
				progressBarUpdate.Visible = false;
			}
			else if (_state == CheckState.Downloading)
			{
				btnCancel.Text = Properties.Resources.Cancel;       // 取消
				labelTitle.Text = Properties.Resources.DownloadNewVersion1;
				labelTitle.Visible = true;
				textBoxDes.Visible = false;
				progressBarUpdate.Visible = true;
			}
			else if (_state == CheckState.Waiting)
			{
				if (_needUpdate)
				{
					btnCancel.Text = Properties.Resources.AfterUpdate;
					labelTitle.Visible = false;
                    if (_mode == null)
                    {
                        textBoxDes.Visible = true;
                        textBoxDes.Text = _des;
                    }
				}
				else
                {
                    btnCancel.Text = Properties.Resources.OK;
                    labelTitle.Text = string.Format(Properties.Resources.CheckNewVersion3,
                        Properties.Resources.AppName);
                    labelTitle.Visible = true;
					textBoxDes.Visible = false;
				}
				progressBarUpdate.Visible = false;
			}
			else
			{
				btnCancel.Text = Properties.Resources.OK;
				if (_state == CheckState.DownloadError)
				{
					labelTitle.Text = Properties.Resources.DownloadNewVersion2;
				}
				else
				{
					labelTitle.Text = Properties.Resources.CheckNewVersion4;
				}
				labelTitle.Visible = true;
				progressBarUpdate.Visible = false;
			}
		}
		/// <summary>
		/// Reached from both the Cancel button (also the form's CancelButton) and the close button.
		/// During a check, clearing _requestID makes the pending callback void. During a download,
		/// the downloader is told to cancel and the reference is dropped.
		/// </summary>
		private void CloseForm()
		{
			_closed = true;
			if (_state == CheckState.Checking)
			{
				_requestID = 0;
			}
			else if (_state == CheckState.Downloading)
			{
				if (_downloader != null)
				{
					_downloader.Cancel = true;
					_downloader = null;
				}
			}
			Close();
		}
		public delegate void DownloadFinishedDone(int result, string filename);
		/// <summary>
		/// Results that are neither an error nor OK leave the form as it is. On success,
		/// DialogResult is set before Close so that a ShowDialog caller receives OK.
		/// </summary>
		private void AppDownloadFinished(int result, string filename)
		{
			if (_closed)
			{
				return;
			}
			if (ErrorCode.IsError(result))
			{
				SetState(CheckState.DownloadError);
				return;
			}
            if (ErrorCode.IsOK(result))
            {
                _filename = filename;
                DialogResult = DialogResult.OK;
                Close();
            }
		}
		private void DownloadFinished(object sender, FileDownloaderEventArgs e)
		{
			if (_closed)
			{
				return;
			}
			BeginInvoke(new DownloadFinishedDone(this.AppDownloadFinished), e.Result, e.Filename);
		}
		public delegate void DownloadProgressDone(int progress);
		/// <summary>
		/// Clamps to 0..100 because ProgressBar.Value throws outside Minimum..Maximum, which
		/// default to 0 and 100.
		/// </summary>
		private void ProgressDone(int progress)
		{
			if (_closed)
			{
				return;
			}
			if (progress > 100)
			{
				progress = 100;
			}
			if (progress < 0)
			{
				progress = 0;
			}
			progressBarUpdate.Value = progress;
		}
		private void DownloadProgress(object sender, FileDownloaderEventArgs e)
		{
			if (_closed)
			{
				return;
			}
			// Percentage of bytes received; for example, 2500 of 10000 gives 25.
			BeginInvoke(new DownloadProgressDone(this.ProgressDone), (int)(e.CompletedLength * 100.0 / e.Length));
		}
		/// <summary>
		/// The local file name is the part of the URL after its last '/'; for example,
		/// ".../dir/setup.exe" gives "setup.exe". A URL with no slash, or one ending in a slash,
		/// fails before any download starts.
		/// </summary>
		private void DownloadApp()
		{
			int startIndex = _downloadUrl.LastIndexOf('/');
			if (startIndex < 0 || startIndex >= _downloadUrl.Length - 1)
			{
				SetState(CheckState.DownloadError);
				return;
			}
			string filename = _downloadUrl.Substring(startIndex + 1);
            string tempPath = System.IO.Path.GetTempPath();
            string fullname = System.IO.Path.Combine(tempPath, filename);
			if (System.IO.File.Exists(fullname))
			{
                // If the old file cannot be deleted, the error is logged and the download still
                // goes ahead.
                try
                {
				    System.IO.File.Delete(fullname);
                }
                catch (Exception exp)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), exp);
                    Console.WriteLine("{0} Exception caught.", exp);
                }
			}
			// The state is switched before Start so that CloseForm sees Downloading and can cancel
			// the download.
			SetState(CheckState.Downloading);
			_downloader = new FileDownloader(_downloadUrl, fullname, null);
			_downloader.DownloadFinished += new DownloadFinishedEventHandler(DownloadFinished);
			_downloader.DownloadProgress += new DownloadProgressEventHandler(DownloadProgress);
			_downloader.Start();
		}
        /// <summary>
        /// Does nothing for null. Otherwise it hides every interactive control, including the close
        /// button, and sends the check at once.
        /// </summary>
        public void changeMode(string mode)
        {
            if (mode != null)
            {
                _mode = mode;
                this.labelTitle.Hide();
                this.textBoxDes.Hide();
                this.btnOK.Hide();
                this.btnCancel.Hide();
                this.btnClose.Hide();
                DoCheck();
            }
        }
		/// <summary>
		/// CheckUpdate returns the request id, and 0 is treated as the request not being sent.
		/// </summary>
		private void DoCheck()
		{
			_requestID = Engine.Instance.CheckUpdate(
							20, new CloudCommandCallback(this.CheckUpdateCallback));
			if (_requestID == 0)
			{
				SetState(CheckState.CheckError);
			}
			else
			{
				SetState(CheckState.Checking);
			}
		}
		/// <summary>
		/// Auth results that arrive after the form has left Checking are ignored. A result of 0 is
		/// treated as success.
		/// </summary>
		private void AuthDone(int result)
		{
			if (_state != CheckState.Checking)
			{
				return;
			}
			if (result == 0)
			{
				DoCheck();
			}
			else
			{
				SetState(CheckState.CheckError);
			}
		}
		public delegate void RequestDone(int result);
		/// <summary>
		/// Only the "/auth" command is handled; any other cloud request event is ignored.
		/// </summary>
		private void Engine_CloudRequestEvent(object sender, EventArgs e)
		{
			CloudRequestEventArgs e1 = e as CloudRequestEventArgs;
			if (e1 == null)
			{
				return;
			}
			string cmd = e1.Command;
			if (cmd != null && cmd.Equals("/auth"))
			{
				BeginInvoke(new RequestDone(AuthDone), e1.Result.code);
			}
		}
		private void btnOK_Click(object sender, EventArgs e)
		{
			// Repeats the visibility condition, so the click acts only while an update is waiting.
			if (_state == CheckState.Waiting && _needUpdate)
			{
				DownloadApp();
			}
		}
		private void btnCancel_Click(object sender, EventArgs e)
		{
			CloseForm();
		}
        private void btnClose_Click(object sender, EventArgs e)
		{
			CloseForm();
		}
        private void btnClose_MouseEnter(object sender, EventArgs e)
        {
            btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y_w_push;
        }
        private void btnClose_MouseLeave(object sender, EventArgs e)
        {
            btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y;
        }
		/// <summary>
		/// Both flags are reset here, so a reused form starts from scratch. If the engine is not
		/// authenticated, the check is deferred until the "/auth" event reaches AuthDone.
		/// </summary>
		private void FormUpdate_Load(object sender, EventArgs e)
		{
			_closed = false;
			_needUpdate = false;
            if (Engine.Instance.IsAuth())
			{
				DoCheck();
			}
			else
			{
				Engine.Instance.CloudRequest += new EventHandler(Engine_CloudRequestEvent);
				Engine.Instance.DoAuth();
			}
		}
        private void FormUpdate_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Detaches the auth listener so the engine no longer raises into a closed form.
			Engine.Instance.CloudRequest -= new EventHandler(Engine_CloudRequestEvent);
		}
		private bool _isMouseDown;
		private Point _mouseOffset;
		/// <summary>
		/// Dragging starts only in the strip above panelContent (y from 0 to 29). The negated grab
		/// point is stored so MouseMove can keep that point under the cursor.
		/// </summary>
		private void FormUpdate_MouseDown(object sender, MouseEventArgs e)
		{
			Rectangle rect = new Rectangle(0, 0, this.ClientSize.Width, this.panelContent.Location.Y);
			if (e.Button == MouseButtons.Left && rect.Contains(e.X, e.Y))
			{
				_isMouseDown = true;
				_mouseOffset = new Point(-e.X, -e.Y);
			}
		}
		private void FormUpdate_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isMouseDown && e.Button == MouseButtons.Left)
			{
				// For example, grabbing at (50,10) with the cursor at screen position (400,300)
				// puts the form at (350,290).
				Point mousePos = Control.MousePosition;
				mousePos.Offset(_mouseOffset.X, _mouseOffset.Y);
				this.Location = mousePos;
			}
		}
		private void FormUpdate_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				_isMouseDown = false;
			}
		}
	}
}
