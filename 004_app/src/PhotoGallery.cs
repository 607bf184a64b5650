/*
 * A user control that shows one fixed-size thumbnail per file name in a grid, with an optional add
 * button in the cell after the last thumbnail. AddFiles places a PictureBoxEx per new name and
 * records it in a dictionary keyed by that name, then queues a thread-pool job that loads the
 * picture; the result is posted back to the UI thread and assigned only if the entry is still
 * waiting for it. Loads asked for before the window handle exists are queued again from the Load
 * event. The context menu deletes a thumbnail, repacks the grid and raises DeletePhoto, while
 * clicking the add button raises AddPhoto.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace app
{
    public partial class PhotoGallery : UserControl
    {
        #region ADD_PHOTO
        /// <summary>
        /// Backing delegate for AddPhoto, read directly by addBtn_Click to invoke the subscribers.
        /// </summary>
        private EventHandler AddPhotoEvent;

        public event EventHandler AddPhoto
        {
            add
            {
                // Lock-free subscribe: delegates are immutable, so a combined copy is built and
                // CompareExchange installs it only if the field still holds the value read;
                // otherwise the loop retries with the value that another thread stored.
                System.EventHandler eventHandler = this.AddPhotoEvent;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.AddPhotoEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.AddPhotoEvent;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Same retry loop as add, but with Delegate.Remove, so unsubscribing a handler
                    // that was never added leaves the field unchanged.
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.AddPhotoEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }
        #endregion



        #region DELETE_PHOTO
        /// <summary>
        /// Backing delegate for DeletePhoto, invoked by DeleteSelectedImage after an entry is
        /// removed.
        /// </summary>
        private EventHandler DeletePhotoEvent;
        public event EventHandler DeletePhoto
        {
            add
            {
                System.EventHandler eventHandler = this.DeletePhotoEvent;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.DeletePhotoEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                System.EventHandler eventHandler = this.DeletePhotoEvent;
                System.EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.DeletePhotoEvent, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        #endregion

        public PhotoGallery()
        {
            this.InitializeComponent();
        }

        #region PRIVATE_FIELD

        /// <summary>
        /// Guards _photoItems and each entry's loadState, which are touched by AddFiles, the Load
        /// handler, deletion and the load-completion callback.
        /// </summary>
        private readonly object _loadStateLock = new object();

        /// <summary>
        /// Created lazily by the first non-empty AddFiles call, so every reader checks for null.
        /// </summary>
        private Dictionary<string, ImageLoadPair> _photoItems;

        private PictureBox _addBtn;
        private bool _showAddBtn = false;
        /// <summary>
        /// Defaults to no practical limit on the number of thumbnails.
        /// </summary>
        private int _maxPhotoNum = int.MaxValue;
        /// <summary>
        /// Width, height and spacing of a cell; changing them affects only controls placed
        /// afterwards, and existing thumbnails keep their place until a delete repacks positions.
        /// </summary>
        private int _thumbnailW = 80;
        private int _thumbnailH = 80;
        private int _column = 5;
        private int _spacing = 4;
        #endregion


        #region PROPERTY

        public string[] FileNames
        {
            get
            {
                // Returns null rather than an empty array when there are no photos; the order
                // follows the dictionary's key enumeration.
                if (_photoItems != null && _photoItems.Count > 0)
                {
                    string[] names = new string[_photoItems.Count];
                    _photoItems.Keys.CopyTo(names, 0);
                    return names;
                }
                return null;
            }
        }

        public DateTime LatestDateTime
        {
            get
            {
                // Falls back to DateTime.MinValue when there are no photos, the same value the
                // scan starts from.
                if (_photoItems != null && _photoItems.Count > 0)
                {
                    DateTime dt = DateTime.MinValue;
                    foreach (ImageLoadPair pair in _photoItems.Values)
                    {
                        if (pair.createTime > dt)
                        {
                            dt = pair.createTime;
                        }
                    }
                    return dt;
                }
                return DateTime.MinValue;
            }
        }

        public int PhotoNum
        {
            get
            {
                if (_photoItems == null)
                    return 0;
                return _photoItems.Count;
            }
        }

        public bool ShowAddBtn
        {
            get
            {
                return _showAddBtn;
            }

            // Turning the button off disposes it, so turning it on again builds a fresh one;
            // turning it on when the gallery is full adds nothing.
            set
            {
                if (_showAddBtn != value)
                {
                    _showAddBtn = value;
                    if (_showAddBtn)
                    {
                        AddAddBtn();
                    }
                    else
                    {
                        if (_addBtn != null && Controls.Contains(_addBtn))
                        {
                            Controls.Remove(_addBtn);
                        }
                        if (_addBtn != null)
                            _addBtn.Dispose();

                        _addBtn = null;
                    }
                }
            }
        }

        /// <summary>
        /// The limit is only checked when thumbnails or the add button are placed; lowering it does
        /// not remove existing thumbnails.
        /// </summary>
        public int MaxPhotoNum
        {
            get { return _maxPhotoNum; }
            set { _maxPhotoNum = value; }
        }

        public int ThumbnailWidth
        {
            get { return _thumbnailW; }
            set { _thumbnailW = value; }
        }

        public int ThumbnailHeight
        {
            get { return _thumbnailH; }
            set { _thumbnailH = value; }
        }

        public int ThumbnailSpace
        {
            get { return _spacing; }
            set { _spacing = value; }
        }

        /// <summary>
        /// Zero or less is rejected because the column count is used as a divisor in every cell
        /// calculation.
        /// </summary>
        public int ThumbnailColumn
        {
            get { return _column; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException("value <= 0");
                }

                _column = value;
            }
        }

        public int RowNum
        {
            get
            {
                int n = PhotoNum;
                // The add button takes a cell only while it can be shown, i.e. the gallery is
                // below MaxPhotoNum.
                if (_showAddBtn && n < MaxPhotoNum)
                {
                    n++;
                }

                // Ceiling division: with 7 photos, the add button and 5 columns, n is 8 and (8 +
                // 4) / 5 gives 2 rows.
                return (n + _column - 1) / _column;
            }
        }

        #endregion


        #region PUBLIC_FUNC

        public void AddFiles(string[] fileNames)
        {
            if (fileNames == null || fileNames.Length <= 0)
            {
                return;
            }

            lock (_loadStateLock)
            {
                if (_photoItems == null)
                {
                    _photoItems = new Dictionary<string, ImageLoadPair>();
                }
            }

            // The add button is taken out first so that Controls.Count equals the number of
            // thumbnails, giving the index of the next free cell; it is put back after the last
            // new thumbnail.
            SuspendLayout();
            RemoveAddBtn();

            Size size = new Size(_thumbnailW, _thumbnailH);
            lock (_loadStateLock)
            {
                for (int i = 0; i < fileNames.Length; i++)
                {
                    string fn = fileNames[i];
                    if (string.IsNullOrEmpty(fn))
                        continue;

                    // Duplicate names, as well as null or empty ones, are skipped silently, since
                    // the file name is the dictionary key.
                    if (_photoItems.ContainsKey(fn))
                        continue;

                    // Once the cap is reached the loop stops, so the remaining names in the array
                    // are not added.
                    if (Controls.Count >= MaxPhotoNum)
                    {
                        break;
                    }

                    int cnum = Controls.Count;
                    // Cell index to grid position: index 7 with 5 columns is column 2, row 1, so
                    // with the 80-pixel cells and 4-pixel spacing the location is (168, 84).
                    int x = cnum % _column;
                    int y = cnum / _column;

                    PictureBoxEx pic = new PictureBoxEx();
                    pic.Anchor = AnchorStyles.Top;
                    pic.Location = new Point(x * (_thumbnailW + _spacing), y * (_thumbnailH + _spacing));
                    pic.Size = new Size(_thumbnailW, _thumbnailH);
                    pic.Name = "pictureBox" + cnum;
                    pic.Image = null;
                    pic.SizeMode = PictureBoxSizeMode.StretchImage;
                    pic.Margin = new System.Windows.Forms.Padding(0);
                    pic.TabIndex = 0;
                    pic.TabStop = false;
                    // The shared context menu reports this picture as its SourceControl, which is
                    // how deletion finds the file.
                    pic.ContextMenuStrip = this.contextMenuStrip1;
                    pic.FileName = fn;
                    Controls.Add(pic);

                    ImageLoadPair pair = new ImageLoadPair();
                    pair.loadState = ImageLoadState.Idle;
                    pair.createTime = BELMEZA.NorriLor.Base.ImageUtil.GetDateTime(fn);
                    pair.pictureBox = pic;
                    _photoItems.Add(fn, pair);

                    // Only queues the load while the lock is held; if the handle is not created
                    // yet the entry stays Idle for PhotoGallery_Load.
                    LoadImage(fn, pair);
                }
            }


            AddAddBtn();
            ResumeLayout();
        }

        #endregion


        #region GUI

        /// <summary>
        /// Only a left click raises AddPhoto, and the mouse arguments are passed on as the event
        /// arguments.
        /// </summary>
        void addBtn_Click(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            if (this.AddPhotoEvent == null)
                return;

            this.AddPhotoEvent(this, e);
        }

        #endregion


        #region PRIVATE_FUNC

        /// <summary>
        /// Unlike setting ShowAddBtn to false, this keeps the button instance so AddAddBtn can
        /// place it again.
        /// </summary>
        private void RemoveAddBtn()
        {
            if (_addBtn != null && Controls.Contains(_addBtn))
            {
                Controls.Remove(_addBtn);
            }
        }

        /// <summary>
        /// Covers three cases: the button is shown but the gallery is now full, so it is removed;
        /// it exists but is not shown, so it is placed in the next free cell unless full; or it
        /// does not exist yet and is created there. For example, with 5 photos and 5 columns it
        /// goes to column 0, row 1.
        /// </summary>
        private void AddAddBtn()
        {
            if (!_showAddBtn)
            {
                return;
            }

            if (_addBtn != null)
            {
                if (Controls.Contains(_addBtn))
                {
                    if (PhotoNum >= _maxPhotoNum)
                    {
                        Controls.Remove(_addBtn);
                    }
                }
                else
                {
                    if (PhotoNum >= _maxPhotoNum)
                    {
                        return;
                    }

                    int cnum = Controls.Count;
                    int x = cnum % _column;
                    int y = cnum / _column;

                    _addBtn.Location = new Point(x * (_thumbnailW + _spacing), y * (_thumbnailH + _spacing));
                    _addBtn.Size = new Size(_thumbnailW, _thumbnailH);

                    Controls.Add(_addBtn);
                }
            }
            else
            {
                if (PhotoNum >= _maxPhotoNum)
                {
                    return;
                }

                int cnum = Controls.Count;
                int x = cnum % _column;
                int y = cnum / _column;

                _addBtn = new PictureBox();
                _addBtn.SuspendLayout();
                _addBtn.Anchor = AnchorStyles.Top;
                _addBtn.Location = new Point(x * (_thumbnailW + _spacing), y * (_thumbnailH + _spacing));
                _addBtn.Size = new Size(_thumbnailW, _thumbnailH);
                _addBtn.Name = "addBtn";
                _addBtn.Image = global::app.Properties.Resources.t_icon_addphoto;
                _addBtn.SizeMode = PictureBoxSizeMode.StretchImage;
                _addBtn.TabIndex = 0;
                _addBtn.TabStop = false;
                _addBtn.MouseClick += addBtn_Click;
                Controls.Add(_addBtn);
                _addBtn.ResumeLayout();
            }
        }

        /// <summary>
        /// An entry moves from Idle to Loading in LoadImage, then to Loaded or Failed in
        /// ImageLoadFinished.
        /// </summary>
        internal enum ImageLoadState
        {
            Idle,
            Loading,
            Loaded,
            Failed
        };

        /// <summary>
        /// Per-file record: load progress, the date used by LatestDateTime and the thumbnail
        /// control that shows the image.
        /// </summary>
        internal class ImageLoadPair
        {
            public ImageLoadState loadState;
            public DateTime createTime;
            public PictureBox pictureBox;
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. An image arriving for a gallery with no
        /// entries, for a file deleted while it loaded, or for an entry no longer in Loading state
        /// is disposed, so no loaded image is left unowned.
        /// </summary>
        private void ImageLoadFinished(string fileName, Image image)
        {
            ImageLoadPair pair;
            lock (_loadStateLock)
            {
                if (_photoItems == null)
                {
                    if (image != null)
                    {
                        image.Dispose();
                        image = null;
                    }

                    return;
                }

                if (!_photoItems.ContainsKey(fileName))
                {
                    if (image != null)
                    {
                        image.Dispose();
                        image = null;
                    }

                    return;
                }

                pair = _photoItems[fileName];
                if (pair == null || pair.pictureBox == null || pair.loadState != ImageLoadState.Loading)
                {
                    if (image != null)
                    {
                        image.Dispose();
                        image = null;
                    }

                    return;
                }

                // A null result marks the entry Failed and leaves its thumbnail without an image.
                if (image == null)
                {
                    pair.loadState = ImageLoadState.Failed;
                }
                else
                {
                    pair.pictureBox.Image = image;
                    pair.loadState = ImageLoadState.Loaded;
                }
            }
        }

        /// <summary>
        /// Signature matches ImageLoadFinished so BeginInvoke can pass the file name and image as
        /// its arguments.
        /// </summary>
        public delegate void ImageLoadDone(string fileName, Image image);

        /// <summary>
        /// Thread-pool job: reads the thumbnail size when it runs, loads a picture fitted to it and
        /// posts the result, which may be null, back to the UI thread.
        /// </summary>
        void ImageLoadWorkThread(Object state)
        {
            Size size = new Size(_thumbnailW, _thumbnailH);
            string fileName = state as string;

            Image image = BELMEZA.NorriLor.Base.ImageUtil.LoadFitOutImage(fileName, size);
            try
            {
                this.BeginInvoke(new ImageLoadDone(ImageLoadFinished), fileName, image);
            }
            catch (InvalidOperationException)
            {
                // The gallery was closed while loading: its handle is gone and the image unused.
                if (image != null)
                    image.Dispose();
            }
        }

        /// <summary>
        /// A handle is required because the result is delivered with BeginInvoke; without one the
        /// entry stays Idle and is loaded from PhotoGallery_Load. The Idle check stops a second job
        /// being queued for the same file.
        /// </summary>
        private void LoadImage(string fileName, ImageLoadPair pair)
        {
            if (!this.IsHandleCreated)
            {
                return;
            }

            if (pair.loadState != ImageLoadState.Idle)
            {
                return;
            }

            WaitCallback cb = new WaitCallback(ImageLoadWorkThread);
            ThreadPool.QueueUserWorkItem(cb, fileName);

            // The completion is posted to the UI thread's message queue, so it runs only after the
            // current caller returns, by which time the state already reads Loading.
            pair.loadState = ImageLoadState.Loading;
        }
        #endregion


        /// <summary>
        /// The Load event comes once the handle exists, so files added before that are queued here.
        /// </summary>
        private void PhotoGallery_Load(object sender, EventArgs e)
        {
            lock (_loadStateLock)
            {
                if (_photoItems == null || _photoItems.Count <= 0)
                {
                    return;
                }

                foreach (KeyValuePair<string, ImageLoadPair> pair in _photoItems)
                {
                    LoadImage(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// The entry leaves the dictionary before anything else, so a load still in progress for it
        /// is later discarded by ImageLoadFinished.
        /// </summary>
        private void DeleteSelectedImage(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return;

            lock (_loadStateLock)
            {
                if (_photoItems != null)
                {
                    if (_photoItems.ContainsKey(filename))
                    {
                        ImageLoadPair pair = _photoItems[filename];
                        _photoItems.Remove(filename);
                        if (pair != null && pair.pictureBox != null)
                        {
                            Controls.Remove(pair.pictureBox);
                            if (pair.pictureBox.Image != null)
                                pair.pictureBox.Image.Dispose();
                            pair.pictureBox.Dispose();

                            // Every remaining control, including the add button if shown, is moved
                            // back to the cell matching its index, closing the gap; AddAddBtn then
                            // places the button again if it had been taken out when the gallery
                            // was full.
                            SuspendLayout();
                            for (int i = 0; i < Controls.Count; i++)
                            {
                                int x = i % _column;
                                int y = i / _column;
                                Controls[i].Location = new Point(x * (_thumbnailW + _spacing), y * (_thumbnailH + _spacing));
                            }
                            AddAddBtn();
                            ResumeLayout();
                        }

                        // DeletePhoto is raised with null arguments once the entry is removed,
                        // even if it had no picture box.
                        if (this.DeletePhotoEvent != null)
                        {
                            this.DeletePhotoEvent(this, null);
                        }
                    }
                }
            }
        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ContextMenuStrip menu = sender as ContextMenuStrip;
            if (menu == null)
                return;

            // SourceControl is the thumbnail that was right-clicked; clicks from any other control
            // are ignored.
            PictureBoxEx pictureBox = menu.SourceControl as PictureBoxEx;
            if (pictureBox == null)
                return;

            // Items are matched by their designer Name, so renaming menuItemDelete would stop
            // deletion.
            switch (e.ClickedItem.Name)
            {
                case "menuItemDelete":
                    DeleteSelectedImage(pictureBox.FileName);
                    break;
                default:
                    break;
            }
        }
    }
}
