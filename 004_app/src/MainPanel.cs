/*
 * Drives the main window's per-child screen: a child list on the left, and on the right a cover
 * picture, a photo upload section and a local backup section. The current child in babyListControl
 * is the hub of the screen. When it changes, backup event handlers are moved from the old child to
 * the new one, and ShowCurrentBabyInfo reloads the cover, the backup status and the upload
 * progress. Engine, upload and backup events can arrive off the UI thread, so each handler queues
 * its work onto the UI thread with BeginInvoke and drops it if the control has no window handle
 * yet. A five-minute timer runs AutoBackup, which starts at most one backup per pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using System.Drawing.Drawing2D;

using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Engine;
using System.Drawing;

namespace app {
    public class MainPanel : UserControl {
        /// <summary>
        /// Animated dot suffixes shown after the backup percentage; _dotNum picks the frame,
        /// one-based, and wraps back to the first frame after the last.
        /// </summary>
        private string[] _progressStr = {
					 ".  ",
					".. ",
					"...",
					"....",
					".....",
					"......",
		};
        /// <summary>
        /// Colors used by the EnabledChanged handlers to restyle the upload-list and preview
        /// buttons when they are enabled or disabled.
        /// </summary>
        private Color _btnUploadForeColor_Enable = Color.FromArgb(50, 50, 50);
        private Color _btnUploadForeColor_Disable = Color.FromArgb(150, 150, 150);
        private Color _btnBackColor_Disable = Color.FromArgb(255, 217, 217, 217);
        private Color _btnUploadBackColor_Enable = Color.FromArgb(255, 109, 180, 242);
        private Color _btnBackupBackColor_Enable = Color.FromArgb(255, 132, 207, 44);

        /// <summary>
        /// One-based index into _progressStr. It is set to the last frame when a backup starts or
        /// the UI is refreshed, then advanced by each progress callback.
        /// </summary>
        private int _dotNum;
        /// <summary>
        /// Created on first need by ShowNoBabyPanel and afterwards only shown or hidden; null until
        /// then, which ShowLoading and panelRight_Paint check for.
        /// </summary>
        private NoBabyPanel _noBabyPanel;
        private bool _firstShow;
        private System.Timers.Timer _autoBackupTimer;
        /// <summary>
        /// Designer color of labelBackup, kept so UpdateUI can restore it after painting the
        /// low-disk-space warning red.
        /// </summary>
        private Color _clrLabelBackup;

        /// <summary>
        /// Builds the designer controls, then prepares the progress bars (0 to 100) and hides the
        /// upload and backup status labels until a child is selected.
        /// </summary>
        public MainPanel() {
            InitializeComponent();
            SetControlLocation(pnl_left);
            pnl_left.BackColor = Config.BackColorGray;

            _clrLabelBackup = this.labelBackup.ForeColor;
            this.progressBarUpload.Maximum = 100;
            this.progressBarUpload.Minimum = 0;
            this.progressBarUpload.Visible = false;
            this.labelTip.Visible = false;
            this.labelBackup.Visible = false;
            this.progressBarBackup.Maximum = 100;
            this.progressBarBackup.Minimum = 0;

            // A failure to scale the default cover is logged and the designer image stays in
            // place.
            try {
                this.pic_cover.Image = ImageUtil.ResizeToFitOut(app.Properties.Resources.t_cover_1, this.pic_cover.Size);
            } catch (Exception e) {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                Console.WriteLine("{0} Exception caught.", e);
            }
            Engine engine = Engine.Instance;
            ActivityUploader uploader = engine.ActivityUploader;
            // Both subscriptions last for the life of the control. BabyChanged moves the backup
            // handlers between children, and upload progress is filtered to the current child in
            // ProgressDone.
            babyListControl.BabyChanged += new BabyChangedEventHandler(this.CurrentBabyChanged);
            uploader.UploadProgress += new UploadProgressEventHandler(this.UploadProgress);

            _autoBackupTimer = new System.Timers.Timer(300000);			// 每5分钟后触发
            _autoBackupTimer.AutoReset = true;
            _autoBackupTimer.Enabled = true;
            // Elapsed runs on a thread-pool thread, so its handler only queues AutoBackup onto the
            // UI thread.
            _autoBackupTimer.Elapsed += new ElapsedEventHandler(_autoBackupTimer_Elapsed);
            // Starts with the no-child overlay visible and not loading, until SetBabyList reports
            // the real list.
            ShowNoBabyPanel();
            ShowLoading(false);
        }


        /// <summary>
        /// Centers the two labels horizontally in the container. For example, a 200-pixel panel and
        /// a 68-pixel label give Left = (200 - 68) / 2 = 66.
        /// </summary>
        private void SetControlLocation(Control container) {
            int containerWidth = container.Width;
            this.lbl_scan.Left = (containerWidth - this.lbl_scan.Width) / 2;
            this.lbl_downloadapp.Left = (containerWidth - this.lbl_downloadapp.Width) / 2;
        }

        /// <summary>
        /// Returns the left panel's area in its own coordinates, so the origin is always (0, 0).
        /// </summary>
        public Rectangle GetLeftPanelBounds() {
            return new Rectangle(0, 0, pnl_left.Width, pnl_left.Height);
        }

        /// <summary>
        /// Hands the list to the list control, then shows the overlay if no child is left (BabyNum
        /// of zero or less) and hides it otherwise. The loading indicator is always turned off
        /// afterwards.
        /// </summary>
        public void SetBabyList(List<Baby> babyList) {
            this.babyListControl.SetBabyList(babyList);
            if (this.babyListControl.BabyNum <= 0) {
                ShowNoBabyPanel();
            } else {
                HideNoBabyPanel();
            }
            _firstShow = false;
            ShowLoading(_firstShow);
        }

        /// <summary>
        /// Write-only. It only stores the flag; SetBabyList resets it to false before it is passed
        /// to ShowLoading.
        /// </summary>
        public bool FirstShow {
            set {
                this._firstShow = value;
            }
        }

        /// <summary>
        /// Reselecting the child that is already current (a nonzero ID) does nothing. Otherwise
        /// backup handlers move from the old child to the new one and the right side is redrawn.
        /// </summary>
        public void SetCurrentBaby(long babyID) {
            babyListControl.Focus();
            if (this.babyListControl.CurrentBaby != 0 && this.babyListControl.CurrentBaby == babyID) {
                return;
            }
            long oldBabyID = babyListControl.CurrentBaby;
            this.babyListControl.CurrentBaby = babyID;
            // The ID is read back from the list control, so handlers attach to whatever the
            // control now holds as current.
            long newBabyID = babyListControl.CurrentBaby;
            Baby oldBaby, newBaby;
            oldBaby = FindBaby(oldBabyID);
            if (oldBaby != null) {
                // Removal with a new delegate works because delegates compare equal when they have
                // the same target and method.
                oldBaby.Backup -= new BackupEventHandler(Baby_Backup);
                oldBaby.OnBackupInfo -= new BackupInfoEventHandler(Baby_BackupInfo);
            }
            newBaby = FindBaby(newBabyID);
            if (newBaby != null) {
                newBaby.Backup += new BackupEventHandler(Baby_Backup);
                newBaby.OnBackupInfo += new BackupInfoEventHandler(Baby_BackupInfo);
            }
            ShowCurrentBabyInfo();
        }

        private void ShowLoading(bool loading) {
            if (_noBabyPanel != null) _noBabyPanel.ShowLoading(loading);
        }


        /// <summary>
        /// Creates the overlay once at (0, 0) and moves it to child index 0, the top of the
        /// z-order, so it covers the other panels. Later calls only make it visible again.
        /// </summary>
        private void ShowNoBabyPanel() {
            if (_noBabyPanel != null) {
                _noBabyPanel.Visible = true;
                return;
            }
            _noBabyPanel = new NoBabyPanel();
            _noBabyPanel.SuspendLayout();
            _noBabyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            _noBabyPanel.Location = new Point(0, 0);
            this.Controls.Add(_noBabyPanel);
            this.Controls.SetChildIndex(_noBabyPanel, 0);
            _noBabyPanel.ResumeLayout();
        }

        private void HideNoBabyPanel() {
            if (_noBabyPanel != null) {
                _noBabyPanel.Visible = false;
            }
        }

        /// <summary>
        /// Two branches. While a backup runs, it shows the bar, a Stop button and the stage text
        /// with the last dot frame. Otherwise it shows, in order of priority: a red low-space
        /// warning, the failure text, the no-backup text, or the last backup time.
        /// </summary>
        private void UpdateUI(Baby baby) {
            if (baby.IsBackup()) {
                String strProgress;
                this.labelBackup.Visible = false;
                this.progressBarBackup.Visible = true;
                this.progressBarBackup.Value = baby.Progress;
                this.btnBackup.Text = app.Properties.Resources.backup_stop;
                this.btnBackup.Enabled = true;
                this.labelBackupInfo.Visible = true;
                if (baby.BackupData) {
                    strProgress = app.Properties.Resources.backup_data;
                } else {
                    strProgress = app.Properties.Resources.backup_db;
                }
                // Resets the animation to the last frame so the next callback wraps it to the
                // first; with six frames, 6 + 1 > 6 gives frame 1.
                this._dotNum = _progressStr.Length;
                strProgress += baby.Progress + "%" + _progressStr[_dotNum - 1];
                this.labelBackupInfo.Text = strProgress;
                return;
            }
            this.labelBackup.Visible = true;
            this.progressBarBackup.Visible = false;
            this.btnBackup.Text = app.Properties.Resources.backup_start;
            this.btnBackup.Enabled = true;
            this.labelBackupInfo.Visible = false;
            Int64 freeSize = Utils.GetAvailableFreeSpace(Engine.Instance.BackupPath);
            // 500 * 1024 * 1024 is 524,288,000 bytes, which still fits in int arithmetic. Below
            // that, the warning replaces every other status text.
            if (freeSize < 500 * 1024 * 1024) {
                this.labelBackup.ForeColor = Color.FromArgb(255, 0, 0);
                String strFreeSize = string.Format(app.Properties.Resources.PoorFreeSpace, 500);
                this.labelBackup.Text = strFreeSize;
                return;
            } else {
                this.labelBackup.ForeColor = _clrLabelBackup;
            }
            if (baby.State == BabyBackupState.Failed) {
                this.labelBackup.Text = app.Properties.Resources.backup_failed;
                return;
            }
            Int64 ticks = baby.GetLastBackupTime();
            if (ticks <= 0) {
                this.labelBackup.Text = app.Properties.Resources.backup_none;
                return;
            }
            // Stored ticks are UTC; they are converted to local time only for display.
            DateTime backupDt = new DateTime(ticks, DateTimeKind.Utc);
            String strBackupDT = backupDt.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            this.labelBackup.Text = String.Format(app.Properties.Resources.backup_done, strBackupDT);
        }


        /// <summary>
        /// Refreshes only the backup section for the current child. Unlike ShowCurrentBabyInfo, it
        /// leaves the cover, the checkbox and the upload state alone.
        /// </summary>
        public void UpdateCurrentBabyInfo() {
            Engine engine = Engine.Instance;
            User user = engine.User;
            if (user == null || babyListControl.CurrentBaby == 0) return;
            Baby baby = user.FindBaby(babyListControl.CurrentBaby);
            if (baby == null) return;
            UpdateUI(baby);
        }

        /// <summary>
        /// Returns null for ID 0, for a missing user, and for an ID the user does not have, so
        /// callers only need one null check.
        /// </summary>
        private Baby FindBaby(long bid) {
            if (0 == bid) {
                return null;
            }
            User user = Engine.Instance.User;
            if (user == null) {
                return null;
            }
            Baby baby = user.FindBaby(bid);
            return baby;
        }

        /// <summary>
        /// Returns false, and changes nothing, when there is no user, no current child, or the
        /// child is not found. CurrentBabyChanged uses that result to decide whether to save the
        /// default child.
        /// </summary>
        private bool ShowCurrentBabyInfo() {
            Engine engine = Engine.Instance;
            User user = engine.User;
            if (user == null || this.babyListControl.CurrentBaby == 0) return false;
            Baby baby = user.FindBaby(this.babyListControl.CurrentBaby);
            if (baby == null) return false;
            UpdateUI(baby);
            this.cbAutoBackup.Checked = engine.GetAutoBackup(this.babyListControl.CurrentBaby);
            // Subscribes before starting the download. CoverDownloadFinished unsubscribes itself,
            // so each download gets one handling.
            baby.DownloadCoverFinished += new DownloadFinishedEventHandler(CoverDownloadFinished);
            baby.DownloadCover(Engine.Instance.LocalAppDataPath);
            long bid = babyListControl.CurrentBaby;
            ActivityUploader uploader = engine.ActivityUploader;
            // If uploads for this child are still pending, the progress bar takes the place of the
            // summary tip; otherwise the tip shows counts from earlier uploads.
            if (uploader.GetUploadingCount(bid) > 0) {
                this.progressBarUpload.Visible = true;
                this.progressBarUpload.Value = uploader.GetProgress(bid);
                this.labelTip.Visible = false;
            } else {
                this.progressBarUpload.Visible = false;
                this.labelTip.Visible = true;
                ShowUploadTipInfo(bid);
            }
            btnPreview.Enabled = IsPreviewEnable();
            btnUploadList.Enabled = IsListEnable();
            return true;
        }

        /// <summary>
        /// Raised by the list control. It moves backup handlers from the old child to the new one,
        /// and saves the new child as the user's default only if its info could be shown.
        /// </summary>
        private void CurrentBabyChanged(object sender, BabyChangedEventArgs e) {
            Baby baby = FindBaby(e.OldBabyId);
            if (baby != null) {
                baby.Backup -= new BackupEventHandler(Baby_Backup);
                baby.OnBackupInfo -= new BackupInfoEventHandler(Baby_BackupInfo);
            }
            baby = FindBaby(e.NewBabyId);
            if (baby != null) {
                baby.Backup += new BackupEventHandler(Baby_Backup);
                baby.OnBackupInfo += new BackupInfoEventHandler(Baby_BackupInfo);
            }
            if (ShowCurrentBabyInfo()) {
                User user = Engine.Instance.User;
                user.DefaultBaby = this.babyListControl.CurrentBaby;
            }
        }


        public delegate void DownloadDone(long babyID, Image image);
        /// <summary>
        /// Runs on the UI thread. It discards the image if the user switched to another child while
        /// the download was running.
        /// </summary>
        private void CoverDownloadDone(long babyID, Image image) {
            if (this.babyListControl.CurrentBaby != babyID) {
                return;
            }
            this.pic_cover.Image = image;
        }

        /// <summary>
        /// Download callback that can run off the UI thread. It unsubscribes itself on each path
        /// where the child is non-null. The downloaded file is used if it loads; otherwise a
        /// built-in cover is picked by age.
        /// </summary>
        private void CoverDownloadFinished(object sender, FileDownloaderEventArgs e) {
            Baby baby = sender as Baby;
            if (baby == null || baby.BabyData == null || !baby.BabyData.bid.HasValue) {
                if (baby != null) {
                    baby.DownloadCoverFinished -= new DownloadFinishedEventHandler(CoverDownloadFinished);
                }
                return;
            }
            // Covers for a child that is no longer current are ignored, so a late download cannot
            // replace the picture of the newly selected child.
            if ((0 == baby.BabyData.bid && null != baby.BabyData.bid) 
                || this.babyListControl.CurrentBaby != baby.BabyData.bid) {
                baby.DownloadCoverFinished -= new DownloadFinishedEventHandler(CoverDownloadFinished);
                return;
            }
            Image image = null;
            if (!string.IsNullOrEmpty(e.Filename)) {
                Image tmpImage = null;
                try {
                    tmpImage = Image.FromFile(e.Filename);
                } catch (Exception tmpE) {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), tmpE);
                    Console.WriteLine("{0} Exception caught.", tmpE);
                }
                try {
                    // The file-loaded image is disposed once resized; only the returned image is
                    // shown.
                    image = ImageUtil.ResizeToFitOut(tmpImage, this.pic_cover.Size);
                    if (tmpImage != null)
                        tmpImage.Dispose();
                } catch (Exception tmpE) {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), tmpE);
                    Console.WriteLine("{0} Exception caught.", tmpE);
                }
            }
            if (image == null) {
                //显示默认的图片
                DateTime birDT = Utils.UNIXTimeToDateTime((long)baby.BabyData.birthday);
                DateTime nowDT = DateTime.Now;
                TimeSpan ts = nowDT.Subtract(birDT);
                int q = ts.Days;
                Bitmap source = null;
                if (q < 365) {
                    source = app.Properties.Resources.t_cover_1;
                }
                else {
                    source = app.Properties.Resources.t_cover_2;
                }
                try {
                    image = ImageUtil.ResizeToFitOut(source, this.pic_cover.Size);
                } catch (Exception tmpE) {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), tmpE);
                    Console.WriteLine("{0} Exception caught.", tmpE);
                }
            }
            // BeginInvoke needs a window handle, so this waits for one before queuing the result
            // to the UI thread.
            if (this.InvokeRequired) {
                while (!this.IsHandleCreated) Thread.Sleep(10);
                this.BeginInvoke(new DownloadDone(CoverDownloadDone), baby.BabyData.bid.Value, image);
            } else {
                CoverDownloadDone(baby.BabyData.bid.Value, image);
            }
            baby.DownloadCoverFinished -= new DownloadFinishedEventHandler(CoverDownloadFinished);
        }

        public delegate void Progress(long bid, int progress, bool finished);
        /// <summary>
        /// Runs on the UI thread for any child's upload and ignores children that are not current.
        /// When uploads finish, the bar gives way to the summary tip.
        /// </summary>
        private void ProgressDone(long bid, int progress, bool finished) {
            if (bid != this.babyListControl.CurrentBaby) {
                return;
            }
            if (finished) {
                this.progressBarUpload.Visible = false;
                this.labelTip.Visible = true;
                ShowUploadTipInfo(bid);
                return;
            }
            this.labelTip.Visible = false;
            if (!this.progressBarUpload.Visible) {
                this.progressBarUpload.Visible = true;
            }
            this.progressBarUpload.Value = progress;
        }

        private void UploadProgress(object sender, UploadProgressEventArgs e) {
            if (this.IsHandleCreated) {
                this.BeginInvoke(new Progress(ProgressDone), e.BabyId, e.Progress, e.Finished);
            }
        }

        /// <summary>
        /// Chooses among three tip texts: no results yet (formatted with 9), successes only, or
        /// successes with failures. Counts of zero or less count as none.
        /// </summary>
        private void ShowUploadTipInfo(long bid) {
            int succeedCount = Engine.Instance.ActivityUploader.GetSucceedCount(bid);
            int failCount = Engine.Instance.ActivityUploader.GetFailedCount(bid);
            if (succeedCount <= 0 && failCount <= 0) {
                this.labelTip.Text = String.Format(app.Properties.Resources.UploadTip, 9);
            } else {
                if (failCount <= 0) {
                    this.labelTip.Text = String.Format(app.Properties.Resources.UploadTip1, succeedCount);
                } else {
                    this.labelTip.Text = String.Format(app.Properties.Resources.UploadTip2, succeedCount, failCount);
                }
            }
        }

        /// <summary>
        /// Called after the upload list dialog deletes an entry. The tip is refreshed only when
        /// nothing is still uploading, so an active progress bar is not replaced.
        /// </summary>
        private void uploadList_DeleteActivity(object sender, EventArgs e) {
            long bid = this.babyListControl.CurrentBaby;
            ActivityUploader uploader = Engine.Instance.ActivityUploader;
            if (uploader.GetUploadingCount(bid) <= 0) {
                ShowUploadTipInfo(bid);
            }
            this.btnUploadList.Enabled = IsListEnable();
        }

        /// <summary>
        /// Modal: the delete handler can only fire while ShowDialog is open, and the form is
        /// disposed right after it closes.
        /// </summary>
        private void ShowUploadList() {
            FormUploadList form = new FormUploadList();
            form.CurrentBabyID = this.babyListControl.CurrentBaby;
            form.ActivityDeleted += new EventHandler(uploadList_DeleteActivity);
            form.ShowDialog();
            form.Dispose();
        }
        /// <summary>
        /// Two modal steps: pick photos, then confirm them in FormAddNew for the current child.
        /// Cancelling either step or choosing no files stops the flow.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e) {
            if (this.babyListControl.CurrentBaby == 0) {
                return;
            }
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Multiselect = true;
            fileDlg.Filter = app.Properties.Resources.PhotoFilter;
            fileDlg.FilterIndex = 0;
            DialogResult picked = fileDlg.ShowDialog();
            // FileNames is read before Dispose, so the chosen paths remain usable afterwards.
            string[] listPhotoPath = fileDlg.FileNames;
            fileDlg.Dispose();
            if (picked != DialogResult.OK) {
                return;
            }
            if (listPhotoPath == null || listPhotoPath.Length <= 0) {
                return;
            }
            FormAddNew formAddNew = new FormAddNew();
            formAddNew.CurrentBabyID = this.babyListControl.CurrentBaby;
            formAddNew.AddFiles(listPhotoPath);
            DialogResult added = formAddNew.ShowDialog();
            formAddNew.Dispose();
            if (added != DialogResult.OK) {
                return;
            }
            this.btnUploadList.Enabled = IsListEnable();
        }

        /// <summary>
        /// Checks children in list order and starts at most one backup. It skips children without
        /// auto backup or backed up within BackupTime seconds (default 24 * 3600 when unset). The
        /// pass stops at the first Startbackup that returns true.
        /// </summary>
        private void AutoBackup() {
            Engine engine = Engine.Instance;
            User user = engine.User;
            if (user == null) {
                return;
            }
            List<Baby> babyList = user.BabyList;
            if (babyList == null || babyList.Count <= 0) {
                return;
            }
            // Only one backup runs at a time: none starts while any child is backing up.
            if (user.IsBackup()) {
                return;
            }
            long backupTime = engine.BackupTime;
            if (backupTime <= 0) {
                backupTime = 24 * 3600;
            }
            foreach (Baby baby in babyList) {
                if (baby == null || baby.ID == 0) continue;
                if (baby.IsBackup()) {
                    return;
                }
                long bid = baby.ID;
                bool autoBackup = engine.GetAutoBackup(bid);
                if (!autoBackup) continue;
                Int64 ticks = baby.GetLastBackupTime();
                if (ticks > 0) {
                    // Converts seconds to 100-nanosecond ticks. The default of 86,400 seconds
                    // becomes 864,000,000,000 ticks; backupTime is long, so this product fits.
                    if ((DateTime.UtcNow.Ticks - ticks) < backupTime * 10000000) {
                        continue;
                    }
                }
                // A low-disk-space result also returns true, which also ends this pass.
                if (this.Startbackup(bid, true)) {
                    return;
                }
            }
        }

        delegate void AutoBackupEvent();
        /// <summary>
        /// Writes the signal time to the console and queues AutoBackup onto the UI thread. The tick
        /// is skipped if the control has no handle yet.
        /// </summary>
        private void _autoBackupTimer_Elapsed(object sender, ElapsedEventArgs e) {
            Console.WriteLine("e.SignalTime:{0}", e.SignalTime);
            if (this.IsHandleCreated) {
                this.BeginInvoke(new AutoBackupEvent(AutoBackup));
            }
        }

        public delegate void BackupEvent(long bid, int progress);
        /// <summary>
        /// Runs on the UI thread. While the current child is backing up, it only moves the bar and
        /// advances the dot animation. Any other state means the backup ended, so the whole section
        /// is redrawn and Preview is re-evaluated.
        /// </summary>
        private void BackupCallback(long bid, int progress) {
            if (bid != this.babyListControl.CurrentBaby) {
                return;
            }
            Baby baby = FindBaby(bid);
            if (baby == null) {
                return;
            }
            BabyBackupState state = baby.State;
            if (state == BabyBackupState.Backuping) {
                this.progressBarBackup.Value = progress;
                string strProgress;
                if (baby.BackupData) {
                    strProgress = app.Properties.Resources.backup_data;
                } else {
                    strProgress = app.Properties.Resources.backup_db;
                }
                _dotNum++;
                if (_dotNum > _progressStr.Length) {
                    _dotNum = 1;
                }
                strProgress += progress + "%" + _progressStr[_dotNum - 1];
                this.labelBackupInfo.Text = strProgress;
                return;
            }
            UpdateUI(baby);
            btnPreview.Enabled = IsPreviewEnable();
        }
        /// <summary>
        /// The backup thread's event is forwarded to the UI thread with only the child ID and
        /// percentage; the state is read again there.
        /// </summary>
        private void Baby_Backup(object sender, BackupEventArgs e) {
            if (this.IsHandleCreated) {
                this.BeginInvoke(new BackupEvent(BackupCallback), e.Bid, e.Progress);
            }
        }
        public delegate void OnBackupInfoEvent(long bid, bool isBackupData, int count);
        /// <summary>
        /// Like the backing-up branch of BackupCallback, but the percentage comes from
        /// baby.Progress. The isBackupData and count arguments are not used.
        /// </summary>
        private void OnBackupInfo(long bid, bool isBackupData, int count) {
            if (bid != this.babyListControl.CurrentBaby) {
                return;
            }
            Baby baby = FindBaby(bid);
            if (baby == null) {
                return;
            }
            string strProgress;
            if (baby.BackupData) {
                strProgress = app.Properties.Resources.backup_data;
            } else {
                strProgress = app.Properties.Resources.backup_db;
            }
            _dotNum++;
            if (_dotNum > _progressStr.Length) {
                _dotNum = 1;
            }
            strProgress += baby.Progress + "%" + _progressStr[_dotNum - 1];
            this.labelBackupInfo.Text = strProgress;
        }

        private void Baby_BackupInfo(object sender, BackupInfoEventArgs e) {
            if (this.IsHandleCreated) {
                this.BeginInvoke(new OnBackupInfoEvent(OnBackupInfo), e.Bid, e.IsData, e.Count);
            }
        }

        /// <summary>
        /// Builds BackupPath/BackupFolder resource/folder; both Startbackup and btnPreview_Click
        /// resolve child folders through here.
        /// </summary>
        private string GetBackupPath(string folder) {
            string path = Path.Combine(Engine.Instance.BackupPath, app.Properties.Resources.BackupFolder);
            return Path.Combine(path, folder);
        }

        /// <summary>
        /// Checks, in order: the child's backup right, the folder, disk space; then starts. For a
        /// manual start (auto is false) each refusal shows a message box; auto starts fail
        /// silently. Returns false on refusal, and true when started or refused for low space.
        /// </summary>
        private bool Startbackup(long bid, bool auto) {
            Engine engine = Engine.Instance;
            User user = engine.User;
            if (user == null) {
                return false;
            }
            Baby baby = engine.User.FindBaby(bid);
            if (baby == null) {
                return false;
            }
            BabyData bd = baby.BabyData;
            
            if (!engine.isAdmin) {
                // Unless the engine reports admin, the child's right value must be exactly 1; a
                // missing value refuses too.
                if (!bd.right.HasValue || bd.right.Value != 1) {
                    if (!auto) {
                        string strTmpMsg = String.Format(app.Properties.Resources.BackupNoRight, bd.nickName);
                        MessageBox.Show(strTmpMsg, app.Properties.Resources.AppName);
                    }
                    return false;
                }
            }
            string folder = baby.BackupFolder;
            string oldFolder = engine.GetBackupFolder(bid);
            // The engine stores one folder name per child. If the child's current BackupFolder
            // differs (ignoring case), the old directory is renamed when the new one does not
            // exist yet. For example, stored A and current B move .../A to .../B. If the rename
            // fails or is not possible, the stored folder keeps being used.
            if (string.IsNullOrEmpty(oldFolder)) {
                engine.SetBackupFolder(bid, folder);
                oldFolder = folder;
            } else if (!oldFolder.Equals(folder, StringComparison.OrdinalIgnoreCase)) {
                string oFolder = GetBackupPath(oldFolder);
                string newFolder = GetBackupPath(folder);
                if (Directory.Exists(oFolder) && !Directory.Exists(newFolder)) {
                    try {
                        Directory.Move(oFolder, newFolder);
                        engine.SetBackupFolder(bid, folder);
                        oldFolder = folder;
                    } catch (Exception ec) {
                        Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ec);
                        Console.WriteLine("{0} Exception caught.", ec);
                    }
                }
            }
            string backupFolder = GetBackupPath(oldFolder);
            if (!Directory.Exists(backupFolder)) {
                try {
                    Directory.CreateDirectory(backupFolder);
                } catch (Exception ec) {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ec);
                    Console.WriteLine("{0} Exception caught.", ec);
                }
                // Existence is checked again after the create attempt, so a creation that failed
                // and was only logged still refuses the backup.
                if (!Directory.Exists(backupFolder)) {
                    if (!auto) {
                        MessageBox.Show(app.Properties.Resources.BackupFolderCreateFailed, app.Properties.Resources.AppName);
                    }
                    return false;
                }
            }
            Int64 freeSize = Utils.GetAvailableFreeSpace(backupFolder);
            if (freeSize < 500 * 1024 * 1024) {
                if (!auto) {
                    String strFreeSize = string.Format(app.Properties.Resources.PoorFreeSpace, 500);
                    MessageBox.Show(strFreeSize, app.Properties.Resources.AppName);
                }
                return true;
            }
            // The path and shortcut setting must be set on the child before StartBackup.
            baby.SetBackupPath(backupFolder);
            baby.DesktopLNK = engine.DesktopLNK;
            baby.StartBackup();
            // The UI is switched immediately only when the started child is on screen; the first
            // label uses the database-stage text at 0%.
            if (bid == babyListControl.CurrentBaby) {
                this.labelBackup.Visible = false;
                this.progressBarBackup.Visible = true;
                this.progressBarBackup.Value = 0;
                this.btnBackup.Text = app.Properties.Resources.backup_stop;
                btnPreview.Enabled = IsPreviewEnable();
                this._dotNum = _progressStr.Length;
                this.labelBackupInfo.Visible = true;
                this.labelBackupInfo.Text = app.Properties.Resources.backup_db + "0%" + _progressStr[_dotNum - 1];
            }
            return true;
        }

        /// <summary>
        /// Toggles the backup. Stopping disables the button until a later backup callback runs
        /// UpdateUI and re-enables it; otherwise it attempts a manual start with user-facing
        /// messages.
        /// </summary>
        private void btnBackup_Click(object sender, EventArgs e) {
            Engine engine = Engine.Instance;
            User user = engine.User;
            if (user == null || babyListControl.CurrentBaby == 0) return;
            Baby baby = user.FindBaby(babyListControl.CurrentBaby);
            if (baby == null) return;
            if (baby.IsBackup()) {
                this.btnBackup.Enabled = false;
                baby.StopBackup();
                return;
            }
            Startbackup(babyListControl.CurrentBaby, false);
        }

        /// <summary>
        /// Enabled when the current child has any uploading, failed or succeeded entries, i.e. the
        /// sum of the three counts is positive.
        /// </summary>
        private bool IsListEnable() {
            long bid = babyListControl.CurrentBaby;
            if (bid == 0) {
                return false;
            }
            ActivityUploader uploader = Engine.Instance.ActivityUploader;
            int count = uploader.GetUploadingCount(bid);
            int failCount = uploader.GetFailedCount(bid);
            int succeedCount = uploader.GetSucceedCount(bid);
            if (count + failCount + succeedCount > 0) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Preview needs a current child that is not backing up and has a recorded backup time
        /// greater than zero.
        /// </summary>
        private bool IsPreviewEnable() {
            Engine engine = Engine.Instance;
            User user = engine.User;
            if (user == null || babyListControl.CurrentBaby == 0) {
                return false;
            }
            Baby baby = user.FindBaby(babyListControl.CurrentBaby);
            if (baby == null || baby.IsBackup()) {
                return false;
            }
            long _lastBackupTime = baby.GetLastBackupTime();
            if (_lastBackupTime > 0) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Opens the backup folder in the shell, but only if babybook.html exists there. If no
        /// folder is stored, the child's current folder name is recorded first.
        /// </summary>
        private void btnPreview_Click(object sender, EventArgs e) {
            Engine engine = Engine.Instance;
            User user = engine.User;
            if (user == null || babyListControl.CurrentBaby == 0) return;
            Baby baby = user.FindBaby(babyListControl.CurrentBaby);
            if (baby == null || baby.IsBackup()) return;
            long lastBackupTime = baby.GetLastBackupTime();
            if (lastBackupTime > 0) {
                string oldFolder = engine.GetBackupFolder(babyListControl.CurrentBaby);
                if (string.IsNullOrEmpty(oldFolder)) {
                    oldFolder = baby.BackupFolder;
                    engine.SetBackupFolder(babyListControl.CurrentBaby, oldFolder);
                }
                string backupFolder = GetBackupPath(oldFolder);
                string bookPath = Path.Combine(backupFolder, "babybook.html");
                if (File.Exists(bookPath)) {
                    Process.Start(backupFolder);
                    return;
                } else {
                    MessageBox.Show(app.Properties.Resources.ErrorNoBookFile, app.Properties.Resources.AppName);
                }
            }
        }

        private void btnUploadList_Click(object sender, EventArgs e) {
            ShowUploadList();
        }

        /// <summary>
        /// Saves the checkbox state per child. Turning it on for a child never backed up starts a
        /// silent backup right away instead of waiting for the timer.
        /// </summary>
        private void cbAutoBackup_Click(object sender, EventArgs e) {
            if (babyListControl.CurrentBaby == 0) return;
            Engine.Instance.SetAutoBackup(babyListControl.CurrentBaby, this.cbAutoBackup.Checked);
            if (this.cbAutoBackup.Checked) {
                User user = Engine.Instance.User;
                if (user == null) {
                    return;
                }
                Baby baby = user.FindBaby(babyListControl.CurrentBaby);
                if (baby == null || baby.IsBackup()) {
                    return;
                }
                long _lastBackupTime = baby.GetLastBackupTime();
                if (_lastBackupTime <= 0) {
                    Startbackup(babyListControl.CurrentBaby, true);
                }
            }
        }

        /// <summary>
        /// Re-styles the upload-list button: white on blue when enabled, gray on light gray when
        /// disabled.
        /// </summary>
        private void btnUploadList_EnabledChanged(object sender, EventArgs e) {
            this.btnUploadList.ForeColor = this.btnUploadList.Enabled ? System.Drawing.Color.White : this._btnUploadForeColor_Disable;
            this.btnUploadList.BackColor = this.btnUploadList.Enabled ? this._btnUploadBackColor_Enable : this._btnBackColor_Disable;
        }

        /// <summary>
        /// The text stays white in both states; only the background changes between green and gray.
        /// </summary>
        private void btnPreview_EnabledChanged(object sender, EventArgs e) {
            this.btnPreview.ForeColor = System.Drawing.Color.White;
            this.btnPreview.BackColor = this.btnPreview.Enabled ? this._btnBackupBackColor_Enable : this._btnBackColor_Disable;
        }

        /// <summary>
        /// Opens the banner's web page in a new process whenever the banner is clicked.
        /// </summary>
        private void pictureBoxBanner_Click(object sender, EventArgs e) {
            Process.Start("iexplore.exe", "www.babyhome.example");
        }

        /// <summary>
        /// Draws a 2-pixel gray line down the left edge of pnl_right through a device context taken
        /// from the panel's handle, then releases it. Nothing is drawn while the no-child overlay
        /// covers the screen.
        /// </summary>
        private void panelRight_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            if (_noBabyPanel != null && _noBabyPanel.Visible) return;
            IntPtr hWnd = this.pnl_right.Handle;
            IntPtr hrgn = IntPtr.Zero;
            IntPtr hdc = Win32API.GetDCEx(hWnd, hrgn, 1027);
            if (hdc != IntPtr.Zero) {
                using (Graphics g = Graphics.FromHdc(hdc)) {
                    using (Pen pen = new Pen(Color.FromArgb(181, 181, 181), 2)) {
                        g.DrawLine(pen, 0, 0, 0, this.pnl_right.Height - 1);
                    }
                }
                Win32API.ReleaseDC(hWnd, hdc);
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Stops the backup timer before disposing it, so no further Elapsed ticks queue AutoBackup
        /// on a control being torn down.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                _autoBackupTimer.Enabled = false;
                _autoBackupTimer.Dispose();
            }
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed 800x600 layout: a 200-pixel left column with the child list, and a
        /// right panel stacking the cover (260 high), the upload section and the backup section.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainPanel));
            this.pic_cover = new System.Windows.Forms.PictureBox();
            this.pnl_left = new System.Windows.Forms.Panel();
            this.pic_line_leftpanel_bottom = new System.Windows.Forms.PictureBox();
            this.pic_line_leftpanel_top = new System.Windows.Forms.PictureBox();
            this.lbl_downloadapp = new System.Windows.Forms.Label();
            this.lbl_scan = new System.Windows.Forms.Label();
            this.babyListControl = new BabyListControl();
            this.pnl_right = new System.Windows.Forms.Panel();
            this.pnl_backup = new System.Windows.Forms.Panel();
            this.lbl_backup_2 = new System.Windows.Forms.Label();
            this.pic_line_backup = new System.Windows.Forms.PictureBox();
            this.lbl_backup_1 = new System.Windows.Forms.Label();
            this.pic_ico_backup = new System.Windows.Forms.PictureBox();
            this.labelBackupInfo = new System.Windows.Forms.Label();
            this.labelBackup = new System.Windows.Forms.Label();
            this.cbAutoBackup = new System.Windows.Forms.CheckBox();
            this.btnPreview = new BTButton();
            this.btnBackup = new BTButton();
            this.progressBarBackup = new System.Windows.Forms.ProgressBar();
            this.pnl_upload = new System.Windows.Forms.Panel();
            this.labelTip = new System.Windows.Forms.Label();
            this.lbl_upload_info = new System.Windows.Forms.Label();
            this.pic_line_upload = new System.Windows.Forms.PictureBox();
            this.lbl_upload = new System.Windows.Forms.Label();
            this.pic_upload_icon = new System.Windows.Forms.PictureBox();
            this.btnUploadList = new BTButton();
            this.btnUpload = new BTButton();
            this.progressBarUpload = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pic_cover)).BeginInit();
            this.pnl_left.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_leftpanel_bottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_leftpanel_top)).BeginInit();
            this.pnl_right.SuspendLayout();
            this.pnl_backup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_backup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_ico_backup)).BeginInit();
            this.pnl_upload.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_upload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_upload_icon)).BeginInit();
            this.SuspendLayout();
            // 
            // pic_cover
            // 
            this.pic_cover.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.pic_cover.Image = ((System.Drawing.Image)(resources.GetObject("pic_cover.Image")));
            this.pic_cover.Location = new System.Drawing.Point(0, 0);
            this.pic_cover.Margin = new System.Windows.Forms.Padding(0);
            this.pic_cover.Name = "pic_cover";
            this.pic_cover.Size = new System.Drawing.Size(600, 260);
            this.pic_cover.TabIndex = 1;
            this.pic_cover.TabStop = false;
            // 
            // pnl_left
            // 
            this.pnl_left.BackColor = System.Drawing.SystemColors.Control;
            this.pnl_left.BackgroundImage = app.Properties.Resources.t_img_bg;
            this.pnl_left.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnl_left.Controls.Add(this.pic_line_leftpanel_bottom);
            this.pnl_left.Controls.Add(this.pic_line_leftpanel_top);
            this.pnl_left.Controls.Add(this.lbl_downloadapp);
            this.pnl_left.Controls.Add(this.lbl_scan);
            this.pnl_left.Controls.Add(this.babyListControl);
            this.pnl_left.Location = new System.Drawing.Point(0, 0);
            this.pnl_left.Margin = new System.Windows.Forms.Padding(0);
            this.pnl_left.Name = "pnl_left";
            this.pnl_left.Size = new System.Drawing.Size(200, 600);
            this.pnl_left.TabIndex = 4;
            // 
            // pic_line_leftpanel_bottom
            // 
            this.pic_line_leftpanel_bottom.BackgroundImage = app.Properties.Resources.t_line;
            this.pic_line_leftpanel_bottom.Location = new System.Drawing.Point(0, 400);
            this.pic_line_leftpanel_bottom.Name = "pic_line_leftpanel_bottom";
            this.pic_line_leftpanel_bottom.Size = new System.Drawing.Size(200, 1);
            this.pic_line_leftpanel_bottom.TabIndex = 25;
            this.pic_line_leftpanel_bottom.TabStop = false;
            // 
            // pic_line_leftpanel_top
            // 
            this.pic_line_leftpanel_top.BackgroundImage = app.Properties.Resources.t_line;
            this.pic_line_leftpanel_top.Location = new System.Drawing.Point(0, 20);
            this.pic_line_leftpanel_top.Name = "pic_line_leftpanel_top";
            this.pic_line_leftpanel_top.Size = new System.Drawing.Size(200, 1);
            this.pic_line_leftpanel_top.TabIndex = 23;
            this.pic_line_leftpanel_top.TabStop = false;
            // 
            // lbl_downloadapp
            // 
            this.lbl_downloadapp.AutoSize = true;
            this.lbl_downloadapp.BackColor = System.Drawing.Color.Transparent;
            this.lbl_downloadapp.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_downloadapp.ForeColor = System.Drawing.Color.FromArgb(100, 100, 100);
            this.lbl_downloadapp.Location = new System.Drawing.Point(55, 551);
            this.lbl_downloadapp.Name = "lbl_downloadapp";
            this.lbl_downloadapp.Size = new System.Drawing.Size(91, 17);
            this.lbl_downloadapp.TabIndex = 22;
            this.lbl_downloadapp.Text = "下载亲宝宝app";
            // 
            // lbl_scan
            // 
            this.lbl_scan.AutoSize = true;
            this.lbl_scan.BackColor = System.Drawing.Color.Transparent;
            this.lbl_scan.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_scan.ForeColor = System.Drawing.Color.FromArgb(100, 100, 100);
            this.lbl_scan.Location = new System.Drawing.Point(66, 531);
            this.lbl_scan.Name = "lbl_scan";
            this.lbl_scan.Size = new System.Drawing.Size(68, 17);
            this.lbl_scan.TabIndex = 21;
            this.lbl_scan.Text = "扫描二维码";
            // 
            // babyListControl
            // 
            this.babyListControl.AutoScroll = true;
            this.babyListControl.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.babyListControl.BackColor = System.Drawing.Color.Transparent;
            this.babyListControl.CurrentBaby = 0L;
            this.babyListControl.Location = new System.Drawing.Point(0, 20);
            this.babyListControl.Margin = new System.Windows.Forms.Padding(0);
            this.babyListControl.Name = "babyListControl";
            this.babyListControl.Size = new System.Drawing.Size(200, 380);
            this.babyListControl.TabIndex = 0;
            // 
            // pnl_right
            // 
            this.pnl_right.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.pnl_right.Controls.Add(this.pnl_backup);
            this.pnl_right.Controls.Add(this.pnl_upload);
            this.pnl_right.Controls.Add(this.pic_cover);
            this.pnl_right.Location = new System.Drawing.Point(200, 20);
            this.pnl_right.Margin = new System.Windows.Forms.Padding(0);
            this.pnl_right.Name = "pnl_right";
            this.pnl_right.Size = new System.Drawing.Size(600, 580);
            this.pnl_right.TabIndex = 1;
            this.pnl_right.Paint += new System.Windows.Forms.PaintEventHandler(this.panelRight_Paint);
            // 
            // pnl_backup
            // 
            this.pnl_backup.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.pnl_backup.Controls.Add(this.lbl_backup_2);
            this.pnl_backup.Controls.Add(this.pic_line_backup);
            this.pnl_backup.Controls.Add(this.lbl_backup_1);
            this.pnl_backup.Controls.Add(this.pic_ico_backup);
            this.pnl_backup.Controls.Add(this.labelBackupInfo);
            this.pnl_backup.Controls.Add(this.labelBackup);
            this.pnl_backup.Controls.Add(this.cbAutoBackup);
            this.pnl_backup.Controls.Add(this.btnPreview);
            this.pnl_backup.Controls.Add(this.btnBackup);
            this.pnl_backup.Controls.Add(this.progressBarBackup);
            this.pnl_backup.Location = new System.Drawing.Point(0, 410);
            this.pnl_backup.Name = "pnl_backup";
            this.pnl_backup.Size = new System.Drawing.Size(600, 170);
            this.pnl_backup.TabIndex = 5;
            // 
            // lbl_backup_2
            // 
            this.lbl_backup_2.AutoSize = true;
            this.lbl_backup_2.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_backup_2.ForeColor = System.Drawing.Color.FromArgb(150, 150, 150);
            this.lbl_backup_2.Location = new System.Drawing.Point(110, 7);
            this.lbl_backup_2.Name = "lbl_backup_2";
            this.lbl_backup_2.Size = new System.Drawing.Size(164, 17);
            this.lbl_backup_2.TabIndex = 15;
            this.lbl_backup_2.Text = "将亲宝宝中的内容备份到本地";
            // 
            // pic_line_backup
            // 
            this.pic_line_backup.BackgroundImage = app.Properties.Resources.t_line;
            this.pic_line_backup.Location = new System.Drawing.Point(285, 15);
            this.pic_line_backup.Name = "pic_line_backup";
            this.pic_line_backup.Size = new System.Drawing.Size(295, 1);
            this.pic_line_backup.TabIndex = 14;
            this.pic_line_backup.TabStop = false;
            // 
            // lbl_backup_1
            // 
            this.lbl_backup_1.AutoSize = true;
            this.lbl_backup_1.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.lbl_backup_1.Font = new System.Drawing.Font("Microsoft YaHei", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_backup_1.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.lbl_backup_1.Location = new System.Drawing.Point(70, 5);
            this.lbl_backup_1.Name = "lbl_backup_1";
            this.lbl_backup_1.Size = new System.Drawing.Size(42, 21);
            this.lbl_backup_1.TabIndex = 13;
            this.lbl_backup_1.Text = "备份";
            // 
            // pic_ico_backup
            // 
            this.pic_ico_backup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pic_ico_backup.BackgroundImage")));
            this.pic_ico_backup.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pic_ico_backup.Location = new System.Drawing.Point(20, 0);
            this.pic_ico_backup.Name = "pic_ico_backup";
            this.pic_ico_backup.Size = new System.Drawing.Size(30, 30);
            this.pic_ico_backup.TabIndex = 12;
            this.pic_ico_backup.TabStop = false;
            // 
            // labelBackupInfo
            // 
            this.labelBackupInfo.AutoSize = true;
            this.labelBackupInfo.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelBackupInfo.ForeColor = System.Drawing.Color.FromArgb(150, 150, 150);
            this.labelBackupInfo.Location = new System.Drawing.Point(73, 120);
            this.labelBackupInfo.Name = "labelBackupInfo";
            this.labelBackupInfo.Size = new System.Drawing.Size(146, 17);
            this.labelBackupInfo.TabIndex = 11;
            this.labelBackupInfo.Text = "正在准备备份列表 ... 37%";
            // 
            // labelBackup
            // 
            this.labelBackup.AutoSize = true;
            this.labelBackup.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelBackup.Location = new System.Drawing.Point(73, 89);
            this.labelBackup.MaximumSize = new System.Drawing.Size(272, 0);
            this.labelBackup.Name = "labelBackup";
            this.labelBackup.Size = new System.Drawing.Size(204, 17);
            this.labelBackup.TabIndex = 10;
            this.labelBackup.Text = "备份时间：2016-01-08 21：08：08";
            // 
            // cbAutoBackup
            // 
            this.cbAutoBackup.AutoSize = true;
            this.cbAutoBackup.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.cbAutoBackup.Location = new System.Drawing.Point(73, 50);
            this.cbAutoBackup.Name = "cbAutoBackup";
            this.cbAutoBackup.Size = new System.Drawing.Size(75, 21);
            this.cbAutoBackup.TabIndex = 9;
            this.cbAutoBackup.Text = "自动备份";
            this.cbAutoBackup.UseVisualStyleBackColor = true;
            this.cbAutoBackup.Click += new System.EventHandler(this.cbAutoBackup_Click);
            // 
            // btnPreview
            // 
            this.btnPreview.BackColor = System.Drawing.Color.FromArgb(132, 207, 44);
            this.btnPreview.FlatAppearance.BorderSize = 0;
            this.btnPreview.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(126, 197, 42);
            this.btnPreview.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(126, 197, 42);
            this.btnPreview.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPreview.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnPreview.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnPreview.Location = new System.Drawing.Point(500, 80);
            this.btnPreview.Margin = new System.Windows.Forms.Padding(0);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(80, 30);
            this.btnPreview.TabIndex = 8;
            this.btnPreview.Text = "浏览";
            this.btnPreview.UseVisualStyleBackColor = false;
            this.btnPreview.EnabledChanged += new System.EventHandler(this.btnPreview_EnabledChanged);
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // btnBackup
            // 
            this.btnBackup.BackColor = System.Drawing.Color.FromArgb(132, 207, 44);
            this.btnBackup.FlatAppearance.BorderSize = 0;
            this.btnBackup.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(126, 197, 42);
            this.btnBackup.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(126, 197, 42);
            this.btnBackup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBackup.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnBackup.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnBackup.Location = new System.Drawing.Point(410, 80);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new System.Drawing.Size(80, 30);
            this.btnBackup.TabIndex = 7;
            this.btnBackup.Text = "开始备份";
            this.btnBackup.UseVisualStyleBackColor = false;
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // progressBarBackup
            // 
            this.progressBarBackup.BackColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.progressBarBackup.ForeColor = System.Drawing.Color.FromArgb(109, 180, 242);
            this.progressBarBackup.Location = new System.Drawing.Point(70, 88);
            this.progressBarBackup.Name = "progressBarBackup";
            this.progressBarBackup.Size = new System.Drawing.Size(300, 14);
            this.progressBarBackup.TabIndex = 6;
            // 
            // pnl_upload
            // 
            this.pnl_upload.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.pnl_upload.Controls.Add(this.labelTip);
            this.pnl_upload.Controls.Add(this.lbl_upload_info);
            this.pnl_upload.Controls.Add(this.pic_line_upload);
            this.pnl_upload.Controls.Add(this.lbl_upload);
            this.pnl_upload.Controls.Add(this.pic_upload_icon);
            this.pnl_upload.Controls.Add(this.btnUploadList);
            this.pnl_upload.Controls.Add(this.btnUpload);
            this.pnl_upload.Controls.Add(this.progressBarUpload);
            this.pnl_upload.Location = new System.Drawing.Point(0, 260);
            this.pnl_upload.Name = "pnl_upload";
            this.pnl_upload.Size = new System.Drawing.Size(600, 150);
            this.pnl_upload.TabIndex = 4;
            // 
            // labelTip
            // 
            this.labelTip.AutoSize = true;
            this.labelTip.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelTip.Location = new System.Drawing.Point(73, 89);
            this.labelTip.Name = "labelTip";
            this.labelTip.Size = new System.Drawing.Size(54, 17);
            this.labelTip.TabIndex = 17;
            this.labelTip.Text = "labelTip";
            this.labelTip.Visible = false;
            // 
            // lbl_upload_info
            // 
            this.lbl_upload_info.AutoSize = true;
            this.lbl_upload_info.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_upload_info.Location = new System.Drawing.Point(73, 89);
            this.lbl_upload_info.Name = "lbl_upload_info";
            this.lbl_upload_info.Size = new System.Drawing.Size(267, 17);
            this.lbl_upload_info.TabIndex = 9;
            this.lbl_upload_info.Text = "将本地照片上传到亲宝宝，每次做多可以上传9张";
            this.lbl_upload_info.Visible = false;
            // 
            // pic_line_upload
            // 
            this.pic_line_upload.BackgroundImage = app.Properties.Resources.t_line;
            this.pic_line_upload.Location = new System.Drawing.Point(120, 45);
            this.pic_line_upload.Name = "pic_line_upload";
            this.pic_line_upload.Size = new System.Drawing.Size(460, 1);
            this.pic_line_upload.TabIndex = 8;
            this.pic_line_upload.TabStop = false;
            // 
            // lbl_upload
            // 
            this.lbl_upload.AutoSize = true;
            this.lbl_upload.BackColor = System.Drawing.Color.FromArgb(248, 248, 248);
            this.lbl_upload.Font = new System.Drawing.Font("Microsoft YaHei", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl_upload.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.lbl_upload.Location = new System.Drawing.Point(70, 35);
            this.lbl_upload.Name = "lbl_upload";
            this.lbl_upload.Size = new System.Drawing.Size(42, 21);
            this.lbl_upload.TabIndex = 7;
            this.lbl_upload.Text = "上传";
            // 
            // pic_upload_icon
            // 
            this.pic_upload_icon.BackgroundImage = app.Properties.Resources.t_icon_upload;
            this.pic_upload_icon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pic_upload_icon.Location = new System.Drawing.Point(20, 30);
            this.pic_upload_icon.Name = "pic_upload_icon";
            this.pic_upload_icon.Size = new System.Drawing.Size(30, 30);
            this.pic_upload_icon.TabIndex = 6;
            this.pic_upload_icon.TabStop = false;
            // 
            // btnUploadList
            // 
            this.btnUploadList.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            this.btnUploadList.FlatAppearance.BorderSize = 0;
            this.btnUploadList.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(104, 172, 231);
            this.btnUploadList.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(104, 172, 231);
            this.btnUploadList.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUploadList.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnUploadList.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.btnUploadList.Location = new System.Drawing.Point(500, 80);
            this.btnUploadList.Name = "btnUploadList";
            this.btnUploadList.Size = new System.Drawing.Size(80, 30);
            this.btnUploadList.TabIndex = 5;
            this.btnUploadList.Text = "上传列表";
            this.btnUploadList.UseVisualStyleBackColor = false;
            this.btnUploadList.EnabledChanged += new System.EventHandler(this.btnUploadList_EnabledChanged);
            this.btnUploadList.Click += new System.EventHandler(this.btnUploadList_Click);
            // 
            // btnUpload
            // 
            this.btnUpload.BackColor = System.Drawing.Color.FromArgb(109, 180, 242);
            this.btnUpload.FlatAppearance.BorderSize = 0;
            this.btnUpload.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(104, 172, 231);
            this.btnUpload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpload.Font = new System.Drawing.Font("Microsoft YaHei", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.btnUpload.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.btnUpload.Location = new System.Drawing.Point(410, 80);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(80, 30);
            this.btnUpload.TabIndex = 4;
            this.btnUpload.Text = "开始上传";
            this.btnUpload.UseVisualStyleBackColor = false;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // progressBarUpload
            // 
            this.progressBarUpload.Location = new System.Drawing.Point(73, 120);
            this.progressBarUpload.Name = "progressBarUpload";
            this.progressBarUpload.Size = new System.Drawing.Size(507, 16);
            this.progressBarUpload.TabIndex = 3;
            // 
            // MainPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pnl_right);
            this.Controls.Add(this.pnl_left);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MainPanel";
            this.Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(this.pic_cover)).EndInit();
            this.pnl_left.ResumeLayout(false);
            this.pnl_left.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_leftpanel_bottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_leftpanel_top)).EndInit();
            this.pnl_right.ResumeLayout(false);
            this.pnl_backup.ResumeLayout(false);
            this.pnl_backup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_backup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_ico_backup)).EndInit();
            this.pnl_upload.ResumeLayout(false);
            this.pnl_upload.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line_upload)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_upload_icon)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Source of BabyChanged and holder of CurrentBaby, which every handler in this class reads
        /// to find the child on screen; 0 means none.
        /// </summary>
        private BabyListControl babyListControl;
        private System.Windows.Forms.PictureBox pic_cover;
        private System.Windows.Forms.Panel pnl_left;
        private System.Windows.Forms.Panel pnl_right;
        private System.Windows.Forms.Panel pnl_upload;
        private System.Windows.Forms.PictureBox pic_line_upload;
        private System.Windows.Forms.Label lbl_upload;
        private System.Windows.Forms.PictureBox pic_upload_icon;
        private BTButton btnUploadList;
        private BTButton btnUpload;
        private System.Windows.Forms.ProgressBar progressBarUpload;
        private System.Windows.Forms.Label lbl_upload_info;
        private System.Windows.Forms.Panel pnl_backup;
        private System.Windows.Forms.Label labelBackupInfo;
        private System.Windows.Forms.Label labelBackup;
        private System.Windows.Forms.CheckBox cbAutoBackup;
        private BTButton btnPreview;
        private BTButton btnBackup;
        private System.Windows.Forms.ProgressBar progressBarBackup;
        private System.Windows.Forms.PictureBox pic_line_backup;
        private System.Windows.Forms.Label lbl_backup_1;
        private System.Windows.Forms.PictureBox pic_ico_backup;
        private System.Windows.Forms.Label lbl_backup_2;
        private System.Windows.Forms.Label lbl_downloadapp;
        private System.Windows.Forms.Label lbl_scan;
        private System.Windows.Forms.Label labelTip;
        private System.Windows.Forms.PictureBox pic_line_leftpanel_top;
        private System.Windows.Forms.PictureBox pic_line_leftpanel_bottom;

        #endregion
    }
}
