/*
 * Lists the activities that the engine's ActivityUploader holds for the ID set through
 * CurrentBabyID, with one list-view row per activity. Each row shows a state icon, a thumbnail,
 * progress and creation time. On Load the form reads uploading, failed and succeeded activities in
 * that order into _items, then builds the rows with embedded controls. Row i always describes
 * _items[i], so every removal drops both together. Thumbnails load on the thread pool, and
 * uploader progress and finish events are posted back with BeginInvoke; both find their row again
 * by ActId. CurrentBabyID must be set before the form loads, because Load queries with it and the
 * event handlers filter on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using BELMEZA.NorriLor.Engine;
using BELMEZA.NorriLor.Base;

namespace app
{
    public partial class FormUploadList : QBBUI.SkinMain
    {
        /// <summary>
        /// Column positions of the embedded state icon, thumbnail and progress bar; they follow the
        /// order in which the constructor adds the columns.
        /// </summary>
        private const int _indexState = 0;
        private const int _indexThumbnail = 1;
        private const int _indexProgress = 2;

        /// <summary>
        /// Only asks the uploader to retry the selected activity; the row is left unchanged here,
        /// and later progress or finish events for its ActId reach ProgressDone and UploadFinished.
        /// </summary>
        private void ReuploadActivity()
        {
            if (this.listViewUpload.SelectedItems.Count <= 0) return;

            // The list-view row index doubles as the _items index, because rows are built from
            // _items in order and removed from both at once.
            int index = this.listViewUpload.SelectedItems[0].Index;

            ActivityUploader uploader = BELMEZA.NorriLor.Engine.Engine.Instance.ActivityUploader;
            uploader.Reupload(_currentBabyID, _items[index].ActId);
        }

        /// <summary>
        /// Deletes the selected activity through the uploader. Only when Delete returns true are
        /// the item and row removed and ActivityDeleted raised; on false the list stays as it was.
        /// </summary>
        private void DeleteActivity()
        {
            if (this.listViewUpload.SelectedItems.Count <= 0) return;

            int index = this.listViewUpload.SelectedItems[0].Index;

            ActivityUploader uploader = BELMEZA.NorriLor.Engine.Engine.Instance.ActivityUploader;
            bool ok = uploader.Delete(_currentBabyID, _items[index].ActId);
            if (ok)
            {
                // Removing from _items and the list view in the same step keeps index i of both
                // pointing at the same activity, which FindItemIndex and the embedded-control
                // lookups rely on.
                _items.RemoveAt(index);
                this.listViewUpload.RemoveRow(index);
                if (ActivityDeleted != null)
                {
                    ActivityDeleted(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Filters both the Load queries and the uploader events; it stays 0 unless the write-only
        /// property is set.
        /// </summary>
        private long _currentBabyID = 0;
        public long CurrentBabyID
        {
            set { _currentBabyID = value; }
        }

        /// <summary>
        /// Thumbnail edge in pixels, used for the embedded PictureBox, the target size of the image
        /// load and the row height.
        /// </summary>
        private int _ThumbnailSize = 40;
        private List<ListItem> _items = null;

        /// <summary>
        /// Drag state for moving the form by its yellow title strip; set in MouseDown, read in
        /// MouseMove and cleared in MouseUp.
        /// </summary>
        private bool _isMouseDown = false;
        private Point _mouseOffset;

        public event EventHandler ActivityDeleted;

        public FormUploadList()
        {
            InitializeComponent();
            btnClose.FlatAppearance.BorderColor = Config.BorderColor;
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseDownBackColor = Config.MouseDownBackColor;
            btnClose.FlatAppearance.MouseOverBackColor = Config.MouseOverBackColor;
            btnClose.FlatStyle = FlatStyle.Flat;
            this.BackColor = Config.BackColorYellow;
            this.panel2.BackColor = Config.BackColorWhite;
            this.listViewUpload.Location = new Point(1, 1);
            // Panel2 is 480x290, so the list view becomes 438x248 and sits inside the 440x250 grey
            // panel, whose 1-pixel edge shows as a border.
            this.listViewUpload.Size = new Size(panel2.Size.Width - 42, panel2.Size.Height - 42);
            this.listViewUpload.MouseClick += new MouseEventHandler(listViewUpload_MouseClick);

            ImageList imgList = new ImageList();
            // The 1-pixel-wide image list only sets the row height: 40 + 2 * 4 (ControlPadding
            // from InitializeComponent) gives 48-pixel rows that fit the embedded thumbnail.
            imgList.ImageSize = new Size(1, _ThumbnailSize + 2 * this.listViewUpload.ControlPadding);
            this.listViewUpload.SmallImageList = imgList;

            // Four columns of 50, 100, 100 and 180 pixels (430 in all) fit the 438-pixel list
            // width; the first three columns host embedded controls and the last one holds text.
            ColumnHeader col = new ColumnHeader();
            col.Text = Properties.Resources.UploadState;
            col.TextAlign = HorizontalAlignment.Center;
            col.Width = 50;
            this.listViewUpload.Columns.Add(col);

            col = new ColumnHeader();
            col.Text = Properties.Resources.ActivityInfo;
            col.TextAlign = HorizontalAlignment.Center;
            col.Width = 100;
            this.listViewUpload.Columns.Add(col);

            col = new ColumnHeader();
            col.Text = Properties.Resources.UploadProgress;
            col.TextAlign = HorizontalAlignment.Center;
            col.Width = 100;
            this.listViewUpload.Columns.Add(col);

            col = new ColumnHeader();
            col.Text = Properties.Resources.CreateTime;
            col.TextAlign = HorizontalAlignment.Center;
            col.Width = 180;
            this.listViewUpload.Columns.Add(col);

            Win32API.SetControlEnabled(label1, false);

            BELMEZA.NorriLor.Engine.Engine engine = BELMEZA.NorriLor.Engine.Engine.Instance;
            ActivityUploader uploader = engine.ActivityUploader;
            // The uploader comes from the engine singleton and outlives the form, so these
            // handlers are removed again in Dispose.
            uploader.ActivityUploadFinished += new ActivityUploadFinishedEventHandler(ActivityUploadFinished);
            uploader.ActivityUploadProgress += new ActivityUploadProgressEventHandler(ActivityUploadProgress);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BELMEZA.NorriLor.Engine.Engine engine = BELMEZA.NorriLor.Engine.Engine.Instance;
                ActivityUploader uploader = engine.ActivityUploader;
                // Removal with new delegate instances works because delegates compare by target
                // and method; without it the uploader would keep the disposed form reachable and
                // keep calling its handlers.
                uploader.ActivityUploadFinished -= new ActivityUploadFinishedEventHandler(ActivityUploadFinished);
                uploader.ActivityUploadProgress -= new ActivityUploadProgressEventHandler(ActivityUploadProgress);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            // Dragging starts only with the left button inside the strip from the top down to
            // panel2 (30 pixels high, full width).
            Rectangle mouseDownRectangle = new Rectangle(0, 0, this.ClientSize.Width, this.panel2.Location.Y);
            if (e.Button == MouseButtons.Left && mouseDownRectangle.Contains(e.X, e.Y))
            {
                _isMouseDown = true;
                // Stores the negated click point, so that MouseMove can place the form's top-left
                // corner at cursor minus click point.
                _mouseOffset = new Point(-e.X, -e.Y);
            }
        }

        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.Button == MouseButtons.Left)
            {
                // Example: clicked at (100, 10) and the cursor is now at screen (600, 300), so the
                // form moves to (500, 290) and the grab point stays under the cursor.
                Point mousePos = Control.MousePosition;
                mousePos.Offset(_mouseOffset.X, _mouseOffset.Y);
                Location = mousePos;
            }
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _isMouseDown = false;
            }
        }

        /// <summary>
        /// Appends one ListItem with the given state per activity, so the call order in Load
        /// decides the row order. Each activity item's JSON data supplies a file path; entries that
        /// do not parse are skipped.
        /// </summary>
        private void AddToDataList(LocalActivity[] activities, UploadState state)
        {
            if (activities == null || activities.Length <= 0) return;

            for (int i = 0; i < activities.Length; ++i)
            {
                LocalActivity act = activities[i];
                Activity activity = act.Activity;
                ListItem info = new ListItem();
                info.Progress = act.Progress;
                info.State = state;
                info.ActId = (long)activity.actid;
                info.CreateTime = activity.createTime.Value;
                info.FileNames = new List<string>();
                for (int n = 0; n < activity.itemList.Count; ++n)
                {
                    ActivityItem item = activity.itemList[n];
                    // Only local == 0 is read as FileData.srcPath; a null or any other value is
                    // read as LocalFileData.filePath.
                    if (item.local != null && item.local == 0)
                    {
                        FileData data = Json.FromJson(item.data, typeof(FileData)) as FileData;
                        if (data != null)
                        {
                            info.FileNames.Add(data.srcPath);
                        }
                    }
                    else
                    {
                        LocalFileData localFile = Json.FromJson(item.data, typeof(LocalFileData)) as LocalFileData;
                        if (localFile != null)
                        {
                            info.FileNames.Add(localFile.filePath);
                        }
                    }
                }
                _items.Add(info);
            }
        }

        /// <summary>
        /// Converts the stored Unix time through Utils, then shifts it to local time and formats it
        /// as 24-hour text.
        /// </summary>
        private string GetCreateTime(long time)
        {
            DateTime dt = Utils.UNIXTimeToDateTime(time);
            return dt.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }

        public delegate void ImageLoadDone(long actId, Image image);
        /// <summary>
        /// Runs on the UI thread through BeginInvoke. The row is found by ActId at this point
        /// because rows may have been deleted or removed while the image loaded. If no matching row
        /// or thumbnail box remains, the image is disposed instead of being kept.
        /// </summary>
        private void ImageLoadFinished(long actId, Image image)
        {
            for (int i = 0; i < _items.Count; ++i)
            {
                ListItem info = _items[i];
                if (info.ActId == actId)
                {
                    PictureBox pb = this.listViewUpload.GetEmbeddedControl(_indexThumbnail, i) as PictureBox;
                    if (pb != null && image != null)
                    {
                        pb.Image = image;
                    }
                    else
                    {
                        if (image != null)
                        {
                            image.Dispose();
                        }
                    }
                    return;
                }
            }
            if (image != null)
            {
                image.Dispose();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and touches no controls. If the form has no handle, the
        /// result cannot be posted and is disposed here.
        /// </summary>
        private void ImageLoadWorkThread(object state)
        {
            LoadInfo info = state as LoadInfo;
            Size sz = new Size(_ThumbnailSize, _ThumbnailSize);
            Image image = ImageUtil.LoadFitOutImage(info.fileName, sz);
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new ImageLoadDone(ImageLoadFinished), info.actId, image);
            }
            else if (image != null)
            {
                image.Dispose();
            }
        }

        /// <summary>
        /// Only the first file of an activity becomes its thumbnail; with no files, the thumbnail
        /// box stays empty. Each row queues its own work item.
        /// </summary>
        private void LoadFirstImage(List<string> fileNames, long actId)
        {
            if (fileNames == null || fileNames.Count <= 0)
            {
                return;
            }

            LoadInfo info = new LoadInfo();
            info.actId = actId;
            info.fileName = fileNames[0];
            WaitCallback callback = new WaitCallback(ImageLoadWorkThread);
            ThreadPool.QueueUserWorkItem(callback, info);
        }

        private class LoadInfo
        {
            public long actId;
            public string fileName;
        }
        /// <summary>
        /// Signatures used to post uploader events to the UI thread; note that Finished takes the
        /// result before the ActId.
        /// </summary>
        public delegate void Progress(long actId, int progress);
        public delegate void Finished(int result, long actId);

        private enum UploadState
        {
            Uploading,
            Failed,
            Done
        }

        private class ListItem
        {
            public int Progress;
            public UploadState State;
            public long ActId;
            public long CreateTime;
            public List<string> FileNames;
        }

        /// <summary>
        /// Rebuilds _items from the uploader and creates one row per item between BeginUpdate and
        /// EndUpdate. Rows follow _items order exactly, which keeps row index equal to item index.
        /// </summary>
        private void FormUploadList_Load(object sender, EventArgs e)
        {
            _items = new List<ListItem>();

            BELMEZA.NorriLor.Engine.Engine engine = BELMEZA.NorriLor.Engine.Engine.Instance;
            ActivityUploader uploader = engine.ActivityUploader;

            LocalActivity[] acts = uploader.GetUploadingActivities(_currentBabyID);
            AddToDataList(acts, UploadState.Uploading);

            acts = uploader.GetFailedActivities(_currentBabyID);
            AddToDataList(acts, UploadState.Failed);

            acts = uploader.GetSucceedActivities(_currentBabyID);
            AddToDataList(acts, UploadState.Done);

            if (_items.Count > 0)
            {
                int row = 0;

                this.listViewUpload.BeginUpdate();
                foreach (ListItem info in _items)
                {
                    ListViewItem item = new ListViewItem();
                    // The first three cells stay blank because embedded controls cover them; only
                    // the creation time is plain text.
                    item.Text = "";
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    item.SubItems.Add(GetCreateTime(info.CreateTime));
                    this.listViewUpload.Items.Add(item);

                    PictureBox pbState = new PictureBox();
                    pbState.SizeMode = PictureBoxSizeMode.CenterImage;
                    pbState.Margin = new Padding(0);
                    pbState.TabIndex = 0;
                    pbState.TabStop = false;
                    pbState.BackColor = Color.Transparent;
                    if (info.State == UploadState.Uploading)
                    {
                        pbState.Image = Properties.Resources.uploading;
                    }
                    else if (info.State == UploadState.Done)
                    {
                        pbState.Image = Properties.Resources.upload_done;
                    }
                    else
                    {
                        pbState.Image = Properties.Resources.upload_failed;
                    }
                    pbState.Enabled = false;
                    // A 24x24 state icon in column 0, chosen from the item's state, with failed as
                    // the fallback.
                    this.listViewUpload.AddEmbeddedControl(pbState, 0, row, 24, 24);

                    PictureBox pbThumbnail = new PictureBox();
                    pbThumbnail.SizeMode = PictureBoxSizeMode.CenterImage;
                    pbThumbnail.Margin = new Padding(0);
                    pbThumbnail.TabIndex = 0;
                    pbThumbnail.TabStop = false;
                    pbThumbnail.Image = null;
                    pbThumbnail.Enabled = false;
                    this.listViewUpload.AddEmbeddedControl(pbThumbnail, 1, row, this._ThumbnailSize, this._ThumbnailSize);
                    LoadFirstImage(info.FileNames, info.ActId);


                    // Done rows show the text "100%" and get no progress bar. Uploading rows start
                    // the 0–100 bar at the stored progress, and failed rows start it at 0.
                    if (info.State == UploadState.Done)
                    {
                        item.SubItems[2].Text = "100%";
                    }
                    else
                    {
                        ProgressBar pb = new ProgressBar();
                        pb.Minimum = 0;
                        pb.Maximum = 100;
                        if (info.State == UploadState.Uploading)
                        {
                            pb.Value = info.Progress;
                        }
                        else
                        {
                            pb.Value = 0;
                        }
                        pb.Margin = new Padding(0);
                        pb.TabIndex = 0;
                        pb.TabStop = false;
                        pb.Enabled = false;
                        this.listViewUpload.AddEmbeddedControl(pb, 2, row, -1, 12);
                    }

                    ++row;
                }
                this.listViewUpload.EndUpdate();
            }
        }

        /// <summary>
        /// Called on the UI thread with the uploader's result code. An error marks the item Failed,
        /// OK marks it Done, and a code that is neither removes the item and its row entirely.
        /// Activities not in this list are ignored.
        /// </summary>
        private void UploadFinished(int result, long actId)
        {
            int index = FindItemIndex(actId);
            if (index < 0) return;

            if (ErrorCode.IsError(result))
            {
                _items[index].State = UploadState.Failed;
            }
            else if (ErrorCode.IsOK(result))
            {
                _items[index].State = UploadState.Done;
            }
            else
            {
                _items.RemoveAt(index);
                this.listViewUpload.RemoveRow(index);
                return;
            }

            // Switches the state icon to match the new state.
            PictureBox pbResult = this.listViewUpload.GetEmbeddedControl(0, index) as PictureBox;
            if (pbResult != null)
            {
                pbResult.BackColor = Color.Transparent;
                if (_items[index].State == UploadState.Done)
                {
                    pbResult.Image = Properties.Resources.upload_done;
                }
                else
                {
                    pbResult.Image = Properties.Resources.upload_failed;
                }
            }

            // Rows built as Done have no bar, so the cast yields null and nothing changes.
            // Otherwise a failure resets the bar to 0, and a success replaces it with "100%" text.
            ProgressBar pb = this.listViewUpload.GetEmbeddedControl(2, index) as ProgressBar;
            if (pb != null)
            {
                if (ErrorCode.IsError(result))
                {
                    pb.Value = 0;
                }
                else
                {
                    this.listViewUpload.Items[index].SubItems[2].Text = "100%";
                    this.listViewUpload.RemoveEmbeddedControl(pb);
                }
            }
        }

        /// <summary>
        /// Moves the row's bar to the reported progress; rows without a bar are ignored.
        /// ProgressBar.Value throws outside its 0–100 range.
        /// </summary>
        private void ProgressDone(long actId, int progress)
        {
            int index = FindItemIndex(actId);
            if (index < 0) return;

            ProgressBar pb = this.listViewUpload.GetEmbeddedControl(2, index) as ProgressBar;
            if (pb != null)
            {
                pb.Value = progress;
            }
        }

        /// <summary>
        /// Linear search that returns the first item with this ActId, or -1 when none matches;
        /// callers treat -1 as "not listed here".
        /// </summary>
        private int FindItemIndex(long actId)
        {
            for (int i = 0; i < _items.Count; ++i)
            {
                ListItem info = _items[i];
                if (info.ActId == actId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Drops events for other IDs, then posts the rest to the UI thread. Events that arrive
        /// while the form has no handle are dropped.
        /// </summary>
        private void ActivityUploadFinished(object sender, ActivityUploaderEventArgs e)
        {
            if (e.BabyId != this._currentBabyID) return;

            if (this.IsHandleCreated)
            {
                BeginInvoke(new Finished(UploadFinished), e.Result.code, e.ActId);
            }
        }

        private void ActivityUploadProgress(object sender, ActivityUploaderEventArgs e)
        {
            if (e.BabyId != this._currentBabyID) return;

            if (this.IsHandleCreated)
            {
                BeginInvoke(new Progress(ProgressDone), e.ActId, e.Progress);
            }
        }

        /// <summary>
        /// The context menu is attached on each click, and only to failed rows; Closing detaches it
        /// again, so other rows show no menu.
        /// </summary>
        private void listViewUpload_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.listViewUpload.SelectedItems.Count <= 0) return;

            int index = this.listViewUpload.SelectedItems[0].Index;
            if (_items[index].State == UploadState.Failed)
            {
                this.listViewUpload.ContextMenuStrip = this.contextMenuUploadFailed;
            }
            else
            {
                this.listViewUpload.ContextMenuStrip = null;
            }
        }

        private void contextMenuUploadFailed_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void contextMenuUploadFailed_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            this.listViewUpload.ContextMenuStrip = null;
        }

        /// <summary>
        /// Dispatches on the item Name set in InitializeComponent, so renaming a menu item breaks
        /// this switch.
        /// </summary>
        private void contextMenuUploadFailed_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            switch (e.ClickedItem.Name)
            {
                case "menuItemReupload":
                    ReuploadActivity();
                    break;
                case "menuItemDelete":
                    DeleteActivity();
                    break;
                default:
                    break;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnClose_MouseEnter(object sender, EventArgs e)
        {
            // Hover swaps in the pressed-look close icon; MouseLeave restores the normal one.
            this.btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y_w_push;
        }

        private void btnClose_MouseLeave(object sender, EventArgs e)
        {
            this.btnClose.BackgroundImage = Properties.Resources.t_icon_close_32_y;
        }
    }
}
