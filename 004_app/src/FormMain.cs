/*
 * Shows one borderless window that holds either a sign-in panel or a main panel, and swaps between
 * them through RemovePanels so that at most one of them exists at a time. Engine and User raise
 * CloudRequest off the UI thread. OnCloudRequest hands each reply to CloudRequestDone with
 * BeginInvoke, which moves the login panel's ConnectState from Auth to Login to GetFileConfig and
 * then shows the main panel and asks for the baby list. A top strip holds the user name, the menu,
 * minimise and close. A user close either hides the window to the tray icon or exits after
 * ConfirmBusy; the _exiting flag lets the menu's exits skip that choice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using BELMEZA.NorriLor.Engine;

namespace app
{
    /// <summary>
    /// The main window: the welcome screen until the user is signed in, then the main screen.
    /// It moves the sign-in on as the cloud replies arrive.
    /// </summary>
    public class FormMain : BaseForm
    {
        /// <summary>
        /// At most one of the two panels is non-null; Panel_MouseDown and CloudRequestDone tell
        /// from this which screen is showing.
        /// </summary>
        private LoginPanel _loginPanel;
        private MainPanel _mainPanel;
        private Panel _topStrip;
        private Label _labelName;
        private ContextMenuStrip _menu;
        private ToolStripMenuItem _menuItemLogout;
        private NotifyIcon _notifyIcon;
        /// <summary>
        /// Set by ExitApp and CheckUpdate just before Close, so that OnFormClosing lets the window
        /// close instead of hiding it.
        /// </summary>
        private bool _exiting;
        /// <summary>
        /// A drag of the borderless window starts in Panel_MouseDown, moves it in Panel_MouseMove
        /// and ends when the panel's MouseUp clears the flag.
        /// </summary>
        private bool _isMouseDown;
        private Point _mouseOffset;

        public FormMain()
        {
            Text = Properties.Resources.AppName;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(800, 600);
            BackColor = Config.BackColorYellow;

            _menu = new ContextMenuStrip();
            _menu.Items.Add("设置", null, delegate { ShowSettings(); });
            _menu.Items.Add("检查更新", null, delegate { CheckUpdate(); });
            _menuItemLogout = (ToolStripMenuItem)_menu.Items.Add("退出登录", null, delegate { SignOut(); });
            _menu.Items.Add("退出", null, delegate { ExitApp(); });

            // The strip ends at the right edge of the 800-wide client area (570 + 230 = 800). The
            // 140-wide name label comes first, then the 30-wide buttons at x 140, 170 and 200.
            _topStrip = new Panel { Size = new Size(230, 30), Location = new Point(570, 0), BackColor = Config.BackColorYellow };
            _labelName = new Label { AutoSize = false, Size = new Size(140, 30), Location = new Point(0, 0), TextAlign = ContentAlignment.MiddleRight, ForeColor = Color.White };
            _topStrip.Controls.Add(_labelName);
            // The menu opens at the strip's (140, 30), which is the bottom-left corner of the ≡
            // button.
            AddStripButton("≡", 140, delegate { _menu.Show(_topStrip, new Point(140, 30)); });
            AddStripButton("—", 170, delegate { WindowState = FormWindowState.Minimized; });
            // × goes through Close, so OnFormClosing chooses between hiding to the tray and
            // exiting.
            AddStripButton("×", 200, delegate { Close(); });
            Controls.Add(_topStrip);

            ContextMenuStrip trayMenu = new ContextMenuStrip();
            trayMenu.Items.Add("显示", null, delegate { ShowFromTray(); });
            trayMenu.Items.Add("退出", null, delegate { ExitApp(); });
            _notifyIcon = new NotifyIcon { Icon = Properties.Resources.Icon, Text = Properties.Resources.AppName, ContextMenuStrip = trayMenu };
            _notifyIcon.DoubleClick += delegate { ShowFromTray(); };

            Engine engine = Engine.Instance;
            // Both sources are unsubscribed again in OnFormClosed.
            engine.CloudRequest += new EventHandler(OnCloudRequest);
            engine.User.CloudRequest += new EventHandler(OnCloudRequest);
            // For a session that is already signed in, the main panel shows the stored baby list
            // at once. The fresh list is applied when its ApiBabyListGet reply arrives.
            if (engine.IsLogin())
            {
                ShowMainPanel(false);
                engine.User.RequestBabyList();
            }
            else
            {
                ShowLoginPanel();
            }
        }

        public LoginPanel LoginPanel
        {
            get { return _loginPanel; }
        }

        public MainPanel MainPanel
        {
            get { return _mainPanel; }
        }

        private void AddStripButton(string text, int left, EventHandler click)
        {
            BTButton button = new BTButton { Text = text, Size = new Size(30, 30), Location = new Point(left, 0), ForeColor = Color.White, TabStop = false };
            button.FlatAppearance.BorderSize = 0;
            button.Click += click;
            _topStrip.Controls.Add(button);
        }

        #region 面板
        private void ShowLoginPanel()
        {
            RemovePanels();
            _loginPanel = new LoginPanel(Engine.Instance);
            ShowPanel(_loginPanel);
            _labelName.Text = "";
            _menuItemLogout.Visible = false;
        }

        /// <summary>
        /// loading is true after a fresh sign-in: the panel is marked FirstShow and the baby list
        /// is left for the ApiBabyListGet reply.
        /// </summary>
        private void ShowMainPanel(bool loading)
        {
            RemovePanels();
            _mainPanel = new MainPanel();
            _mainPanel.FirstShow = loading;
            ShowPanel(_mainPanel);
            _labelName.Text = Engine.Instance.User.TitleName;
            _menuItemLogout.Visible = true;
            if (!loading)
                ShowBabyList();
        }

        private void ShowPanel(UserControl panel)
        {
            panel.Location = new Point(0, 0);
            // The handlers are attached to each new panel, because RemovePanels disposes the old
            // panel together with its handlers.
            panel.MouseDown += new MouseEventHandler(Panel_MouseDown);
            panel.MouseMove += new MouseEventHandler(Panel_MouseMove);
            panel.MouseUp += delegate { _isMouseDown = false; };
            Controls.Add(panel);
            // Keeps the strip above the new panel so that its buttons stay reachable.
            _topStrip.BringToFront();
        }

        private void RemovePanels()
        {
            // Both fields are disposed and then cleared, not just the visible one, so the next
            // panel starts alone.
            foreach (UserControl panel in new UserControl[] { _loginPanel, _mainPanel })
            {
                if (panel != null)
                {
                    Controls.Remove(panel);
                    panel.Dispose();
                }
            }
            _loginPanel = null;
            _mainPanel = null;
        }

        private void ShowBabyList()
        {
            User user = Engine.Instance.User;
            List<Baby> babyList = user.BabyList;
            _mainPanel.SetBabyList(babyList);
            long babyID = user.DefaultBaby;
            // The default baby is kept only if the list contains it. For example, DefaultBaby 42
            // with list IDs 7 and 9 leads to SetCurrentBaby(0).
            if (babyList == null || babyList.Find(b => b.ID == babyID) == null)
                babyID = 0;
            _mainPanel.SetCurrentBaby(babyID);
        }

        private void Panel_MouseDown(object sender, MouseEventArgs e)
        {
            // A drag starts only from a press inside the login panel's navigation area or the main
            // panel's left panel.
            Rectangle bounds = _loginPanel != null ? _loginPanel.GetNavigationBound() : _mainPanel.GetLeftPanelBounds();
            if (e.Button == MouseButtons.Left && bounds.Contains(e.Location))
            {
                _isMouseDown = true;
                // The offset is the negated press point in panel coordinates. Because the panel
                // sits at (0, 0) in the form, adding it to the cursor's screen position gives the
                // form's new top-left. For example, a press at (20, 10) followed by the cursor at
                // (500, 300) moves the form to (480, 290).
                _mouseOffset = new Point(-e.X, -e.Y);
            }
        }

        private void Panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.Button == MouseButtons.Left)
            {
                Point mousePos = Control.MousePosition;
                mousePos.Offset(_mouseOffset.X, _mouseOffset.Y);
                Location = mousePos;
            }
        }
        #endregion

        #region 登录
        /// <summary>
        /// Raised on pool threads: the reply is handed to the UI thread.
        /// </summary>
        private void OnCloudRequest(object sender, EventArgs e)
        {
            CloudRequestEventArgs args = e as CloudRequestEventArgs;
            // BeginInvoke needs a window handle, so a reply that arrives while no handle exists is
            // dropped.
            if (args != null && IsHandleCreated)
                BeginInvoke(new Action<CloudRequestEventArgs>(CloudRequestDone), args);
        }

        private void CloudRequestDone(CloudRequestEventArgs args)
        {
            Engine engine = Engine.Instance;
            bool ok = args.Result.code == (int)DWERROR.S_OK;
            // This command is handled whatever its result code: the user is signed out, the
            // sign-in panel is shown, and the expiry is reported.
            if (args.Command == Constants.AcceptRequestLog)
            {
                engine.LoginOut();
                ShowLoginPanel();
                MessageBox.Show(Properties.Resources.LoginExpired, Properties.Resources.AppName);
                return;
            }
            // A baby-list reply matters only while the main panel exists, and a failed one is
            // ignored.
            if (args.Command == Constants.ApiBabyListGet)
            {
                if (ok && _mainPanel != null)
                    ShowBabyList();
                return;
            }
            // Every other command belongs to the sign-in, so it is ignored when no login panel is
            // showing.
            if (_loginPanel == null)
                return;
            ConnectionState state = _loginPanel.ConnectState;
            // A reply counts only if it answers the step the panel is waiting for, so a late reply
            // from an earlier step cannot advance the state. Either ApiLogin or ApiSNSLogin
            // completes the Login step.
            if (!(state == ConnectionState.Auth && args.Command == Constants.ApiAuth
                || state == ConnectionState.Login && (args.Command == Constants.ApiLogin || args.Command == Constants.ApiSNSLogin)
                || state == ConnectionState.GetFileConfig && args.Command == Constants.ApiFileConfigGet))
                return;
            // A failure at any step shows the server's message, or a generic one when that message
            // is empty, and resets the panel to Idle.
            if (!ok)
            {
                MessageBox.Show(string.IsNullOrEmpty(args.Result.message) ? Properties.Resources.LoginFailed : args.Result.message, Properties.Resources.AppName);
                _loginPanel.CancelLoginByRALLANOR();
                _loginPanel.ConnectState = ConnectionState.Idle;
                return;
            }
            switch (state)
            {
                case ConnectionState.Auth:
                    _loginPanel.Login();
                    break;
                case ConnectionState.Login:
                    // After login, the user data is saved and the file configuration and upload
                    // address are requested. Moving to GetFileConfig means only the
                    // ApiFileConfigGet reply is taken next.
                    engine.User.SaveUserData();
                    engine.UpdateFileConfig();
                    engine.GetUpLoadFileUrl();
                    _loginPanel.ConnectState = ConnectionState.GetFileConfig;
                    break;
                case ConnectionState.GetFileConfig:
                    // Passing true leaves the baby list to the RequestBabyList reply handled
                    // above.
                    ShowMainPanel(true);
                    engine.User.RequestBabyList();
                    break;
            }
        }
        #endregion

        #region 菜单
        private void ShowSettings()
        {
            using (FormSetting form = new FormSetting())
            {
                // The current baby's details are refreshed only when the settings dialog ends with
                // OK and the main panel is showing.
                if (form.ShowDialog(this) == DialogResult.OK && _mainPanel != null)
                    _mainPanel.UpdateCurrentBabyInfo();
            }
        }

        private void CheckUpdate()
        {
            using (FormUpdate form = new FormUpdate())
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // _exiting is set so that this Close ends the program instead of hiding the
                    // window.
                    Process.Start(form.AppFileName);
                    _exiting = true;
                    Close();
                }
            }
        }

        /// <summary>
        /// Asks first while a backup or an upload is running.
        /// </summary>
        private bool ConfirmBusy()
        {
            Engine engine = Engine.Instance;
            if (!engine.IsBackup() && !engine.IsUploading())
                return true;
            return MessageBox.Show(Properties.Resources.ConfirmBusy, Properties.Resources.AppName, MessageBoxButtons.OKCancel) == DialogResult.OK;
        }

        private void SignOut()
        {
            if (!ConfirmBusy())
                return;
            // The engine is signed out before the panels are swapped, so the new login panel
            // starts from a signed-out engine.
            Engine.Instance.LoginOut();
            ShowLoginPanel();
        }

        private void ExitApp()
        {
            if (!ConfirmBusy())
                return;
            _exiting = true;
            Close();
        }

        private void ShowFromTray()
        {
            // The tray icon shows only while the window is hidden.
            _notifyIcon.Visible = false;
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }
        #endregion

        /// <summary>
        /// Closing exits when the close action is 1, else the window hides to the notification
        /// area.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only user closes that did not come from ExitApp or CheckUpdate are intercepted; any
            // other close reason goes straight to the base.
            if (!_exiting && e.CloseReason == CloseReason.UserClosing)
            {
                if (Engine.Instance.CloseAction != 1)
                {
                    e.Cancel = true;
                    Hide();
                    _notifyIcon.Visible = true;
                    return;
                }
                // Even with the exit action, the user must confirm while a backup or an upload is
                // running, and cancelling keeps the window open.
                if (!ConfirmBusy())
                {
                    e.Cancel = true;
                    return;
                }
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // A new delegate for the same method and target compares equal to the one added in the
            // constructor, so both subscriptions are removed.
            Engine.Instance.CloudRequest -= new EventHandler(OnCloudRequest);
            Engine.Instance.User.CloudRequest -= new EventHandler(OnCloudRequest);
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            // Disposes whichever panel is still showing.
            RemovePanels();
            base.OnFormClosed(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The border is drawn after the base paint so that the paint does not cover it.
            DrawBorder(this);
        }
    }
}
