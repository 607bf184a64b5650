/*
 * A WinForms user control that shows a vertical stack of BabyControl rows built from a list of
 * Baby objects, tracks which row is selected, and raises BabyChanged when a click or next/previous
 * request changes the selection. SetBabyList filters each Baby into a BabyInfo under a lock,
 * starts an avatar download for each kept entry, then rebuilds the child rows. Download
 * completions can arrive on another thread; they are marshalled to the UI thread, stored in the
 * matching BabyInfo and pushed to the matching row. The context menu's refresh item calls
 * RequestBabyList on the engine's user object.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Engine;

#endregion

namespace app
{
    /// <summary>
    /// Registers itself as an application message filter in the constructor and removes itself in
    /// Dispose; PreFilterMessage returns false, so every message still reaches its normal target.
    /// </summary>
    public class BabyListControl : UserControl, IMessageFilter
    {
        #region Constructors

        public BabyListControl()
        {
            InitializeComponent();

            // Rows are stacked downward with no height limit, so scrolling is how rows below the
            // visible area are reached.
            AutoScroll = true;
            VScroll = true;

            ContextMenuStrip = contextMenuStrip;

            // Must stay paired with RemoveMessageFilter in Dispose, or the application's filter
            // list keeps a reference to this control after disposal.
            Application.AddMessageFilter(this);

            DoubleBuffered = true;
        }

        #endregion Constructors

        #region Public Events

        /// <summary>
        /// Raised only from babyControl_BabyClick, which next/previous also go through; setting
        /// CurrentBaby or calling ChangeCurrentBaby directly does not raise it.
        /// </summary>
        public event BabyChangedEventHandler BabyChanged;

        #endregion Public Events

        #region Private Fields

        /// <summary>
        /// Guards replacing, adding to and searching _babiesInfo, because download callbacks call
        /// FindBabyInfo off the UI thread path.
        /// </summary>
        private readonly object _babyLock = new object();

        private List<BabyInfo> _babiesInfo;

        /// <summary>
        /// Zero means no selection; a row is checked only when this is nonzero and equal to the
        /// row's BabyID.
        /// </summary>
        private long _currentBabyID;

        private IContainer components;

        private ContextMenuStrip contextMenuStrip;

        private ToolStripMenuItem menuItemRefresh;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Counts the entries kept by SetBabyList, which may be fewer than the Baby objects passed
        /// in; it is 0 before the first call.
        /// </summary>
        public int BabyNum
        {
            get
            {
                lock (_babyLock)
                {
                    if (_babiesInfo == null)
                        return 0;
                    return _babiesInfo.Count;
                }
            }
        }

        public long CurrentBaby
        {
            get { return _currentBabyID; }
            set
            {
                // Zero means "pick the first entry": with kept IDs [42, 7], setting 0 selects 42.
                // With an empty list, 0 stays and every row is unchecked.
                long index = value;

                if (index == 0 && _babiesInfo != null && _babiesInfo.Count > 0)
                {
                    index = _babiesInfo[0].babyID;
                }

                ChangeCurrentBaby(index);
            }
        }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// True for NT major version 5 with any minor version other than 0.
        /// </summary>
        private bool IsXpOr2003
        {
            get
            {
                OperatingSystem osInfo = Environment.OSVersion;
                Version version = osInfo.Version;
                return osInfo.Platform == PlatformID.Win32NT && version.Major == 5 && version.Minor != 0;
            }
        }

        #endregion Private Properties

        #region Protected Properties

        /// <summary>
        /// WS_EX_COMPOSITED makes Windows paint this window and its children together with double
        /// buffering, which together with DoubleBuffered reduces flicker when rows are rebuilt or
        /// scrolled.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000; // WS_EX_COMPOSITED
                return cp;
            }
        }

        #endregion Protected Properties

        #region Public Methods

        /// <summary>
        /// Finds the row matching the current selection, not the sender, and selects the next
        /// child, wrapping past the end: with three rows and the third selected, the first is
        /// chosen. If no row matches, for example when nothing is selected, nothing happens.
        /// </summary>
        public void babyControl_NextBaby(object sender, EventArgs e)
        {
            BabyControl sel = sender as BabyControl;
            if (sel == null)
            {
                return;
            }

            Control ctrl = null;
            for (int i = 0; i < Controls.Count; i++)
            {
                BabyControl control = Controls[i] as BabyControl;
                if (control != null && control.BabyID == _currentBabyID)
                {
                    if (i + 1 < Controls.Count)
                    {
                        ctrl = Controls[i + 1];
                        break;
                    }
                    else
                    {
                        ctrl = Controls[0];
                        break;
                    }
                }
            }

            if (ctrl != null)
            {
                babyControl_BabyClick(ctrl, e);
            }
        }

        /// <summary>
        /// Mirror of babyControl_NextBaby: the row before the selected one is chosen, and index 0
        /// wraps to the last child.
        /// </summary>
        public void babyControl_PrevBaby(object sender, EventArgs e)
        {
            BabyControl sel = sender as BabyControl;
            if (sel == null)
            {
                return;
            }

            Control ctrl = null;
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                BabyControl control = Controls[i] as BabyControl;
                if (control != null && control.BabyID == _currentBabyID)
                {
                    if (i >= 1)
                    {
                        ctrl = Controls[i - 1];
                        break;
                    }
                    else
                    {
                        ctrl = Controls[Controls.Count - 1];
                        break;
                    }
                }
            }

            if (ctrl != null)
            {
                babyControl_BabyClick(ctrl, e);
            }
        }

        public bool PreFilterMessage(ref Message message)
        {
            return false;
        }

        /// <summary>
        /// Replaces the whole list, so a null input leaves no entries and no rows. The current
        /// selection is not reset, so a row whose ID is still present comes back checked.
        /// </summary>
        public void SetBabyList(List<Baby> babyList)
        {
            lock (_babyLock)
            {
                _babiesInfo = new List<BabyInfo>();
            }
            if (babyList != null)
            {
                foreach (Baby baby in babyList)
                {
                    // Entries without a Baby, BabyData or bid are dropped because every later
                    // lookup goes by bid.
                    if (baby == null || baby.BabyData == null || !baby.BabyData.bid.HasValue)
                        continue;

                    BabyInfo info = new BabyInfo();

                    BabyData bd = baby.BabyData;
                    info.name = bd.nickName;
                    info.babyID = bd.bid.Value;
                    info.isGuardian = bd.guardian.HasValue ? bd.guardian.Value : false;
                    // When right is absent it defaults to 1 for guardians and 2 otherwise, so a
                    // non-guardian with no right is kept only when the engine reports an admin.
                    if (bd.right.HasValue)
                    {
                        info.right = bd.right.Value;
                    }
                    else
                    {
                        if (info.isGuardian)
                            info.right = 1;
                        else
                            info.right = 2;
                    }
                    if (info.right == 1 || Engine.Instance.isAdmin)
                    {
                        if (bd.birthday.HasValue)
                        {
                            DateTime dt = Utils.UNIXTimeToDateTime(bd.birthday.Value);
                            info.birthday = dt.ToString("yyyy.MM.dd");
                        }
                        else
                            info.birthday = "";
                        if (bd.actiNum.HasValue)
                        {
                            info.recorder = string.Format(Properties.Resources.BabyActiNum, bd.actiNum.Value);
                        }
                        else
                            info.recorder = "";
                        lock (_babyLock)
                        {
                            _babiesInfo.Add(info);
                        }

                        // The handler is attached before DownloadAvatar starts, so a completion
                        // raised during that call is still handled. The handler detaches itself
                        // once it runs.
                        baby.DownloadAvatarFinished += AvatarDownloadFinished;
                        baby.DownloadAvatar(Engine.Instance.LocalAppDataPath);
                    }
                }
            }

            CreateBabyControls();
        }

        #endregion Public Methods

        #region Private Methods

        #region Application Callback

        /// <summary>
        /// Linear scan under the lock; returns the first entry with that ID, or null when none
        /// matches or no list was set yet.
        /// </summary>
        private BabyInfo FindBabyInfo(long babyID)
        {
            lock (_babyLock)
            {
                if (_babiesInfo == null)
                {
                    return null;
                }

                foreach (BabyInfo info in _babiesInfo)
                {
                    if (info.babyID == babyID)
                        return info;
                }
            }

            return null;
        }

        /// <summary>
        /// Signature matches AvatarDownloadDone so it can be passed to BeginInvoke.
        /// </summary>
        public delegate void DownloadDone(long babyID, int result, string filename);
        /// <summary>
        /// Runs on the UI thread. Storing the filename in the BabyInfo lets rows created by a later
        /// rebuild show the avatar; the live row, if any, is updated at once. An ID of 0 never
        /// matches a row.
        /// </summary>
        private void AvatarDownloadDone(long babyID, int result, string filename)
        {

            BabyInfo babyInfo = FindBabyInfo(babyID);
            if (babyInfo != null)
            {
                babyInfo.avatar = filename;
            }

            for (int i = 0; i < Controls.Count; i++)
            {
                BabyControl control = Controls[i] as BabyControl;
                if (control != null && babyID != 0 && babyID == control.BabyID)
                {
                    control.Avatar = filename;
                    return;
                }
            }
        }

        /// <summary>
        /// Completion handler for Baby.DownloadAvatarFinished. It detaches itself on each path
        /// where the sender is a Baby, so a later SetBabyList on the same object adds one
        /// subscription again rather than a second.
        /// </summary>
        private void AvatarDownloadFinished(object sender, FileDownloaderEventArgs e)
        {
            Baby baby = sender as Baby;
            if (baby == null || baby.BabyData == null || !baby.BabyData.bid.HasValue)
            {
                if (baby != null)
                    baby.DownloadAvatarFinished -= AvatarDownloadFinished;
                return;
            }

            if (InvokeRequired)
            {
                // This runs on the downloader's thread. BeginInvoke needs a window handle, so it
                // spins until one exists, or until the control is disposed and the result dropped.
                while (!IsHandleCreated && !IsDisposed)
                {
                    System.Threading.Thread.Sleep(10);
                }
                // If the control was disposed before it got a handle, the result is dropped and
                // only the BabyInfo remains unchanged.
                if (IsHandleCreated)
                    BeginInvoke(new DownloadDone(AvatarDownloadDone), new object[] { baby.BabyData.bid.Value, e.Result, e.Filename });
            }
            else
            {
                AvatarDownloadDone(baby.BabyData.bid.Value, e.Result, e.Filename);
            }

            baby.DownloadAvatarFinished -= AvatarDownloadFinished;
        }

        #endregion Application Callback

        /// <summary>
        /// Compares the ID before and after the change, so clicking the row that is already
        /// selected raises no event.
        /// </summary>
        private void babyControl_BabyClick(object sender, EventArgs e)
        {
            BabyControl baby = sender as BabyControl;
            if (baby == null)
            {
                return;
            }

            long oid = _currentBabyID;
            ChangeCurrentBaby(baby.BabyID);

            if (oid != _currentBabyID)
            {
                if (BabyChanged != null)
                {
                    BabyChanged(this, new BabyChangedEventArgs(oid, _currentBabyID));
                }
            }
        }

        /// <summary>
        /// Setting the same ID returns early. Otherwise every row's Checked is recomputed, and an
        /// ID with no matching row is still stored while all rows are unchecked.
        /// </summary>
        private void ChangeCurrentBaby(long babyID)
        {
            if (_currentBabyID == babyID)
            {
                return;
            }

            for (int i = 0; i < Controls.Count; i++)
            {
                BabyControl control = Controls[i] as BabyControl;
                if (control != null)
                {
                    control.Checked = (babyID != 0 && babyID == control.BabyID);
                }
            }
            _currentBabyID = babyID;
        }

        private void contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items are matched by Name, which InitializeComponent sets to the same string as this
            // case.
            switch (e.ClickedItem.Name)
            {
                case "menuItemRefresh":
                    Engine.Instance.User.RequestBabyList();
                    break;
            }
        }

        /// <summary>
        /// Disposing a child also removes it from Controls, which is what ends this loop; Clear
        /// then covers anything still listed.
        /// </summary>
        private void CreateBabyControls()
        {
            while (Controls.Count > 0)
                Controls[0].Dispose();
            Controls.Clear();

            SuspendLayout();
            {
                if (_babiesInfo != null)
                {
                    int offset = 0;
                    for (int n = 0; n < _babiesInfo.Count; n++)
                    {
                        BabyInfo info = _babiesInfo[n];
                        BabyControl control = new BabyControl();
                        control.SuspendLayout();
                        control.Anchor = AnchorStyles.Top;
                        control.Location = new Point(0, offset);
                        control.Name = "BabyControl" + n;
                        control.BabyName = info.name;
                        control.Birthday = info.birthday;
                        control.Recorder = info.recorder;
                        control.BabyID = info.babyID;
                        // Restores the checkmark for the selection kept across rebuilds.
                        control.Checked = (_currentBabyID != 0 && _currentBabyID == info.babyID);
                        control.Avatar = info.avatar;
                        control.TabIndex = 0;
                        control.TabStop = false;
                        control.BabyClick += babyControl_BabyClick;
                        control.NextControl += babyControl_NextBaby;
                        control.PrevControl += babyControl_PrevBaby;

                        Controls.Add(control);
                        control.ResumeLayout();
                        // Each row starts below the previous one: rows 60 pixels high are placed
                        // at 0, 60 and 120.
                        offset += control.Height;
                    }
                }
            }
            ResumeLayout();
        }

        /// <summary>
        /// Detaches the message filter before disposing the designer components and the base
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Application.RemoveMessageFilter(this);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu with its single refresh item. It also sets no automatic scaling,
        /// a transparent background, zero margin and a 267 by 188 size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemRefresh});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(109, 28);
            this.contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip_ItemClicked);
            // 
            // menuItemRefresh
            // 
            this.menuItemRefresh.Name = "menuItemRefresh";
            this.menuItemRefresh.Size = new System.Drawing.Size(108, 24);
            this.menuItemRefresh.Text = "刷新";
            // 
            // BabyListControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BabyListControl";
            this.Size = new System.Drawing.Size(267, 188);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion Private Methods
	}
		
    #region BabyInfo, BabyChangedEventArgs

    /// <summary>
    /// Display data for one kept baby. The avatar is null until its download completes, and right
    /// is 1 or 2 when defaulted, otherwise taken from the source value.
    /// </summary>
    public class BabyInfo
    {
        public long babyID;
        public string name;
        public string avatar;
        public bool isGuardian;
        public int right;
        public string birthday;
        public string recorder;
    }

    /// <summary>
    /// Carries the selected ID before and after a user-driven change; OldBabyId is 0 when nothing
    /// was selected.
    /// </summary>
    public class BabyChangedEventArgs : EventArgs
    {
        public readonly long OldBabyId;
        public readonly long NewBabyId;

        public BabyChangedEventArgs(long oldId, long newId)
        {
            OldBabyId = oldId;
            NewBabyId = newId;
        }
    }

#endregion
}
