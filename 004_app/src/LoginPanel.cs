/*
 * The panel shows a rotating welcome slideshow beside a right-docked sign-in column, and starts
 * sign-in by account and password, Sina Weibo or QQ. Every sign-in path goes through
 * loginPanel_Login, which asks the engine to authorise first, signs in once authorised, and
 * fetches file configuration once signed in. _connState, exposed through ConnectState, records
 * which step was last started. For Weibo and QQ, DoLogin shows an OAuth dialog, copies its token
 * into a per-network agency object and asks that agency to check it; the agency's reply is moved
 * to the UI thread with BeginInvoke before the engine login runs. A timer steps both slideshow
 * views together every three seconds until the panel is disposed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using BELMEZA.NorriLor.Engine;
using System.Timers;

namespace app
{
	public partial class LoginPanel : UserControl
	{
		/// <summary>
		/// Shared by the Weibo and QQ agencies; created on the first social sign-in and reused
		/// after that.
		/// </summary>
		AgencySNS _agencySNS;
		AgencyWeibo _agencyWeibo;
		AgencyQQ _agencyQQ;
		/// <summary>
		/// Null once ReleaseNavigationTimer has run.
		/// </summary>
		System.Timers.Timer tmNavigation;
		/// <summary>
		/// Set to Idle on a failed, cancelled or logged-out sign-in, and to Auth, Login or
		/// GetFileConfig as each step starts.
		/// </summary>
		ConnectionState _connState;
		Engine _engine;
		/// <summary>
		/// Kept so CancelLoginByRALLANOR and the Disposed handler can reach the account dialog;
		/// replaced on each link click.
		/// </summary>
		FormLogin frmLogin;
		/// <summary>
		/// Chooses the branch in DoLogin, so every handler sets it before a sign-in starts.
		/// </summary>
		LoginType _loginType;
		/// <summary>
		/// Raised by the social buttons; the constructor subscribes loginPanel_Login to it.
		/// </summary>
		public event EventHandler LoginHandler;
		/// <summary>
		/// Reads and writes the text box directly; DoLogin sends this value and the password to the
		/// engine.
		/// </summary>
		public string mAccount
		{
			get {
				return txt_account.Text;
			}
			set {
				txt_account.Text = value;
			}
		}
		public string mPassword
		{
			get {
				return txt_password.Text;
			}
			set {
				txt_password.Text = value;
			}
		}
		public ConnectionState ConnectState {
			get {
				return _connState;
			}
			set {
				_connState = value;
			}
		}

		public LoginType LoginType {
			get {
				return _loginType;
			}
		}

		public LoginPanel(Engine engine)
		{
			InitializeComponent();
			//初始化自定义的按钮
			this.SetControlLocation(pnlLogin);
			
			// Hover, leave and press swap the image, giving the QQ and Weibo buttons three visual
			// states; leaving restores the normal image.
			this.btnQQ.MouseHover += delegate(object sender, EventArgs e) {
				((Button)sender).Image = Properties.Resources.qqhover;
			};
			this.btnQQ.MouseLeave += delegate(object sender, EventArgs e) {
				((Button)sender).Image = Properties.Resources.qqlogin;
			};
			this.btnQQ.MouseDown += delegate(object sender, MouseEventArgs e) {
				((Button)sender).Image = Properties.Resources.qqclick;
			};
			this.btnSina.MouseHover += delegate(object sender, EventArgs e) {
				((Button)sender).Image = Properties.Resources.weibohover;
			};
			this.btnSina.MouseLeave += delegate(object sender, EventArgs e) {
				((Button)sender).Image = Properties.Resources.weibologin;
			};
			this.btnSina.MouseDown += delegate(object sender, MouseEventArgs e) {
				((Button)sender).Image = Properties.Resources.weiboclick;
			};
			//初始化浏览信息
			this.navigationView.AddImage(app.Properties.Resources.welcome_1);
			this.navigationView.AddImage(app.Properties.Resources.welcome_2);
			this.navigationView.AddImage(app.Properties.Resources.welcome_3);
			
			// Both views get three images, so stepping them together keeps each picture matched
			// with its caption; navieDot is turned off for the text view only.
			this.naviTextView.AddImage(app.Properties.Resources.t_welcome_txt_1);
			this.naviTextView.AddImage(app.Properties.Resources.t_welcome_txt_2);
			this.naviTextView.AddImage(app.Properties.Resources.t_welcome_txt_3);
			naviTextView.navieDot = false;
			SetupNavigationTimer();
			
			this.LoginHandler += new EventHandler(this.loginPanel_Login);
			this._engine = engine;
			
		}
		
		/// <summary>
		/// Centres each control across the container: Left = (container width - control width) / 2,
		/// so a 200-wide button in the 320-wide column gets Left 60.
		/// </summary>
		private void SetControlLocation(Control container)
		{
			int cWidth = container.Width;
			
			picTitle.Left = (cWidth - picTitle.Width) / 2;
			pnl_account.Left = (cWidth - pnl_account.Width) / 2;
			pnl_password.Left = (cWidth - pnl_password.Width) / 2;
			btn_login.Left = (cWidth - btn_login.Width) / 2;
			pic_qrcode.Left = (cWidth - pic_qrcode.Width) / 2;
			lbl_scan.Left = (cWidth - lbl_scan.Width) / 2;
			lbl_downloadapp.Left = (cWidth - lbl_downloadapp.Width) / 2;
		}
		
		/// <summary>
		/// Stops the slideshow timer, and closes the account dialog if one was ever opened.
		/// </summary>
		private void LoginPanel_Disposed(object sender, EventArgs e)
		{
			ReleaseNavigationTimer();
			if (frmLogin != null)
			{
				frmLogin.Close();
			}
		}
		#region 引导页面
		/// <summary>
		/// 得到引导所占用的区域
		/// </summary>
		/// <returns></returns>
		public Rectangle GetNavigationBound()
		{
			// The area left of the sign-in column: with 800 by 600 and a 320-wide column this is
			// 480 by 600 from the origin.
			return new Rectangle(0, 0, this.Width - pnlLogin.Width, this.Height);
		}
		#region navigation of LoginPanel
		/// <summary>
		/// 初始化TIMER
		/// </summary> 
		private void SetupNavigationTimer()
		{
			// AutoReset makes the 3000 ms tick repeat until the timer is stopped.
			this.tmNavigation = new System.Timers.Timer();
			this.tmNavigation.Enabled = true;
			this.tmNavigation.AutoReset = true;
			this.tmNavigation.Interval = 3000d;
			// Elapsed runs on this panel's UI thread, as the views it steps are controls.
			this.tmNavigation.SynchronizingObject = this;
			this.tmNavigation.Elapsed += new ElapsedEventHandler(this.OnNavigationChange);
			this.tmNavigation.Start();
		}
		/// <summary>
		/// 引导页面切换时间到
		/// </summary>
		private void OnNavigationChange(Object sender, ElapsedEventArgs e)
		{
			this.navigationView.Next();
			this.naviTextView.Next();
		}
		/// <summary>
		/// 释放引导的timer
		/// </summary> 
		private void ReleaseNavigationTimer()
		{
			// The null check and the reset to null make a second call do nothing.
			if (this.tmNavigation != null)
			{
				this.tmNavigation.Stop();		//先停止
				this.tmNavigation.Close();
				this.tmNavigation.Dispose();		//最后释放资源
				this.tmNavigation = null;
			}
		}
		#region 控件事件
		void btnPrev_Click(object sender, EventArgs e)
		{
			this.navigationView.Previous();
			this.naviTextView.Previous();
			// Arrow visibility follows navigationView's position: the left arrow hides on the
			// first image, the right arrow on the last.
			this.btnPrev.Visible = !this.navigationView.IsFirst;
			this.btnNext.Visible = !this.navigationView.IsLast;
		}
		void btnNext_Click(object sender, EventArgs e)
		{
			this.navigationView.Next();
			this.naviTextView.Next();
			this.btnPrev.Visible = !this.navigationView.IsFirst;
			this.btnNext.Visible = !this.navigationView.IsLast;
		}
		#endregion
		#endregion
		#endregion
		#region 登陆
		private void pictureBoxBanner_Click(object sender, EventArgs e)
		{
			// Clicking the QR picture starts an external browser process on a fixed address.
			System.Diagnostics.Process.Start("iexplore.exe", "www.rallanor6.example");
		}
		/// <summary>
		/// Uses whichever _loginType was last set.
		/// </summary>
		public void Login()
		{
			this.DoLogin();
		}
		
		/// <summary>
		/// Only resets the state; the engine is not told here.
		/// </summary>
		public void Logout()
		{
			_connState = ConnectionState.Idle;
		}
		#region 新浪微博和QQ登录
		private void btnSina_Click(object sender, EventArgs e)
		{
			this._loginType = LoginType.SinaWeibo;
			// The constructor wires LoginHandler to loginPanel_Login, which reaches DoLogin once
			// authorised. _loginType is set first so DoLogin can read it.
			if (LoginHandler != null)
				LoginHandler(this, e);
		}
		private void btnQQ_Click(object sender, EventArgs e)
		{
			this._loginType = LoginType.QQ;
			if (LoginHandler != null)
				LoginHandler(this, e);
		}
		
		/// <summary>
		/// Runs on the UI thread through LoginByQQCallback. An empty or unparseable openID drops
		/// the state to Idle. Otherwise snsType 2 marks QQ, and expiry is the stamped OAuth time
		/// plus the lifetime, e.g. 1000000 + 7200 = 1007200.
		/// </summary>
		private void LoginByQQ(string openID)
		{
			if (string.IsNullOrEmpty(openID) || _agencyQQ.ParseOpenID(openID) == false)
			{
				_connState = ConnectionState.Idle;
				return;
			}
			BELMEZA.NorriLor.Base.SnsAccount snsAccount = new BELMEZA.NorriLor.Base.SnsAccount();
			snsAccount.snsUid = _agencyQQ.UID;
			snsAccount.snsType = 2;
			snsAccount.snsToken = _agencyQQ.AccessToken;
			snsAccount.expireDate = _agencyQQ.OAuthTime + _agencyQQ.ExpiresIn;
			_engine.User.Login(snsAccount);
		}
		
		private void LoginByQQCallback(string openID)
		{
			// BeginInvoke queues the call and returns at once, so the agency's reply can arrive on
			// any thread.
			BeginInvoke(new SNSRequestDone(this.LoginByQQ), new Object[]{openID});
		}
		
		/// <summary>
		/// Same as LoginByQQ, with snsType 1, and a null from ParseUserInfo counting as failure.
		/// </summary>
		private void LoginByWeibo(string userInfo)
		{
			if (string.IsNullOrEmpty(userInfo) || _agencyWeibo.ParseUserInfo(userInfo) == null)
			{
				_connState = ConnectionState.Idle;
				return;
			}
			BELMEZA.NorriLor.Base.SnsAccount snsAccount = new BELMEZA.NorriLor.Base.SnsAccount();
			snsAccount.snsUid = _agencyWeibo.UID;
			snsAccount.snsType = 1;
			snsAccount.snsToken = _agencyWeibo.AccessToken;
			snsAccount.expireDate = _agencyWeibo.OAuthTime + _agencyWeibo.ExpiresIn;
			_engine.User.Login(snsAccount);
		}
			
		private void LoginByWeiboCallback(string userInfo)
		{
			BeginInvoke(new SNSRequestDone(this.LoginByWeibo), new Object[]{userInfo});
		}
		#endregion
		
		/// <summary>
		/// ShowDialog blocks until the dialog closes; its Login event reaches loginPanel_Login with
		/// the dialog as sender.
		/// </summary>
		private void lnkRALLANORLogin_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this._loginType = LoginType.Account;
			if (this.frmLogin != null)
				this.frmLogin.Dispose();
			this.frmLogin = new FormLogin();
			this.frmLogin.Login += new EventHandler(this.loginPanel_Login);
			this.frmLogin.ShowDialog();
		}
		/// <summary>
		/// 取消登录中，如果使用密码登录
		/// </summary>
		public void CancelLoginByRALLANOR()
		{
			// Does nothing if the account dialog was never opened.
			if (this.frmLogin != null)
			{
				this.frmLogin.Form_CancelLogin();
			}
		}
		#region privates
		/// <summary>
		/// Any dialog result other than OK ends the attempt with the state set to Idle.
		/// </summary>
		private void DoLogin()
		{
			if (this._loginType == LoginType.SinaWeibo || this._loginType == LoginType.QQ)
			{
				FormOAuth frmOAuth = new FormOAuth();
				frmOAuth.LoginType = this._loginType;
				DialogResult result = frmOAuth.ShowDialog();
				// The token fields below stay readable once the form is disposed.
				frmOAuth.Dispose();
				if (result != DialogResult.OK)
				{
					_connState = ConnectionState.Idle;
					return;
				}
				//如果授权成功了
				this._connState = ConnectionState.Login;
				// Each sign-in overwrites the agency's token fields before asking for the check.
				if (_agencySNS == null)
				{
					_agencySNS = new BELMEZA.NorriLor.Engine.AgencySNS();
				}
				if (this._loginType == LoginType.SinaWeibo)
				{
					if (_agencyWeibo == null)
					{
						_agencyWeibo = new BELMEZA.NorriLor.Engine.AgencyWeibo(this._agencySNS);
					}
					this._agencyWeibo.AccessToken = frmOAuth.AccessToken;
					this._agencyWeibo.ExpiresIn = frmOAuth.ExpiresIn;
					// Stamped now so LoginByWeibo can later add ExpiresIn to get the expiry.
					this._agencyWeibo.OAuthTime = BELMEZA.NorriLor.Engine.Utils.GetCurrentUNIXTime();
					this._agencyWeibo.UID = frmOAuth.UID;
					_agencyWeibo.AccessWeiboToken(new BELMEZA.NorriLor.Engine.AgencySNSCallback(this.LoginByWeiboCallback));
				}
				else if (this._loginType == LoginType.QQ)
				{
					if (_agencyQQ == null)
					{
						_agencyQQ = new BELMEZA.NorriLor.Engine.AgencyQQ(this._agencySNS);
					}
					this._agencyQQ.AccessToken = frmOAuth.AccessToken;
					this._agencyQQ.ExpiresIn = frmOAuth.ExpiresIn;
					this._agencyQQ.OAuthTime = BELMEZA.NorriLor.Engine.Utils.GetCurrentUNIXTime();
					_agencyQQ.AccessQQToken(new BELMEZA.NorriLor.Engine.AgencySNSCallback(this.LoginByQQCallback));
				}
			}
			else
			{
				// The engine call runs first, then the state becomes Login.
				this._engine.User.Login(this.mAccount, this.mPassword);
				_connState = ConnectionState.Login;
			}
		}
		#endregion
		#endregion
		#region 额外连接
		//亲宝宝登录
		private void loginPanel_Login(object sender, EventArgs e)
		{
			// The account dialog signs in with the name and password typed there.
			FormLogin form = sender as FormLogin;
			// Copies the dialog's credentials into the text boxes, because DoLogin reads them from
			// there.
			if (form != null)
			{
				this.mAccount = form.UserName;
				this.mPassword = form.Password;
			}
			//回调
			if (this._engine.IsAuth())
			{
				// Already signed in only refreshes file configuration; authorised but not signed
				// in goes on to DoLogin.
				if (this._engine.IsLogin())
				{
					this._engine.UpdateFileConfig();
					this._connState = ConnectionState.GetFileConfig;
				}
				else
				{
					this.DoLogin();
				}
			}
			else
			{
				// Only authorisation is requested here; no sign-in is tried in this call.
				this._engine.DoAuth();
				this._connState = ConnectionState.Auth;
			}
		}
		#endregion
		#region 登录
		void btn_login_Click(object sender, EventArgs e)
		{
			// Returns before _loginType changes when either field is empty.
			if (string.IsNullOrEmpty(this.mAccount) || string.IsNullOrEmpty(this.mPassword))
			{
				MessageBox.Show(Properties.Resources.ErrorInputNameORPassword, Properties.Resources.AppName);
				return;
			}
			this._loginType = LoginType.Account;
			// The busy cursor shows only while the synchronous loginPanel_Login call runs.
			this.Cursor = Cursors.AppStarting;
			this.loginPanel_Login(sender, e);
			this.Cursor = Cursors.Arrow;
		}
		
		void txt_account_KeyPressed(object sender, KeyPressEventArgs e)
		{
			// Enter in the account box moves focus to the password box.
			if (e.KeyChar == '\r')
			{
				txt_password.Focus();
			}
		}
		void txt_password_KeyPressed(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				// Enter in the password box acts like clicking the login button, including its
				// empty-field check.
				btn_login_Click(sender, e);
			}
		}
		#endregion
		
		/// <summary>
		/// Matches the one-string callbacks so they can be queued through BeginInvoke.
		/// </summary>
		public delegate void SNSRequestDone(string result);
	}
}
