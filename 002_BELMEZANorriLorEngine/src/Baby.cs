/*
 * Backs up one baby's cloud data to a local folder and builds an HTML book from it. StartBackup
 * runs RunBackup on a worker thread, which opens a per-baby database and then loops while holding
 * _stateLock. First it requests the relative, vaccine, growth and activity lists from the cloud
 * and pages them into database tables. Then it downloads the avatar, cover, relative avatars and
 * activity files, with at most two tracked downloads in flight, and finally writes the book pages
 * and an optional desktop shortcut. Cloud callbacks and download handlers move each section's
 * state forward under the same lock and PulseAll to wake the loop from Monitor.Wait. Section
 * states are saved in the database, so a run whose saved start is recent keeps its progress, and
 * progress and counts go out through the Backup and OnBackupInfo events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Database;
using BELMEZA.NorriLor.Engine.Book;
using BELMEZA.NorriLor.Engine.Properties;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// The worker loop and the cloud and download callbacks coordinate through _stateLock, which is
    /// also the monitor the worker sleeps on. _dbLock serializes opening, closing and querying of
    /// _dbBaby.
    /// </summary>
    public class Baby : Base, IDisposable
    {
        private const int DBProgress = 4;
        /// <summary>
        /// Share of the 0-100 progress that goes to file downloads. SendBackupEvent scales it by
        /// finished over waiting relatives and activities, so 4 database sections, 1 point for
        /// avatar and cover, and 93 reach at most 98. The book step then reports 99 and success
        /// reports 100.
        /// </summary>
        private const int DataProgress = 93;
        /// <summary>
        /// Folder names below the backup root. photos holds activity files and book-data holds
        /// thumbnails, templates and the book pages. StartFile is the entry page written to the
        /// root, and relative avatars go under book-data\thumbnail\relative.
        /// </summary>
        public const string FolderPhoto = "photos";
        private const string FolderRelative = "relative";
        private const string FolderData = "book-data";
        private const string FolderJS = "js";
        private const string JSFile = "bookdata.js";
        private const string FolderThumbnail = "thumbnail";
        public const string StartFile = "babybook.html";
        /// <summary>
        /// First segment of a download key. DownloadFinished splits the key on KeySeparator and
        /// uses this segment to tell avatar, cover, relative and activity downloads apart.
        /// </summary>
        private const string KeyAvatarPrefix = "ba";
        private const string KeyCoverPrefix = "bc";
        private const string KeyRelativePrefix = "r";
        private const string KeyActivityPrefix = "a";
        /// <summary>
        /// Third segment of an activity key, telling item files from comment files. For example,
        /// a-12-i-7 is item 7 of activity 12 and a-12-c-3 is comment 3 of the same activity.
        /// </summary>
        private const string KeyActivityItemPrefix = "i";
        private const string KeyActivityCommentPrefix = "c";
        private const char KeySeparator = '-';
        /// <summary>
        /// Page sizes for the growth and activity requests. A page that comes back full triggers a
        /// request for the next page.
        /// </summary>
        private const int MaxGrowthCount = 100;
        private const int MaxActiCount = 100;
        /// <summary>
        /// Cap on tracked downloads in _downloadMap at one time. The worker loop waits while the
        /// cap is reached, and each finished download frees a slot and pulses the worker.
        /// </summary>
        private const int MaxDownloadCount = 2;

        private bool _disposed;
        private DbBaby _dbBaby;
        private BabyData _babyData;
        private bool _desktopLNK;
        private string _backupPath;
        private string _photoPath;
        private string _dataPath;
        private string _dbPath;
        /// <summary>
        /// _backupAbort is set by StopBackup and checked at the top of each loop pass. The volatile
        /// state and counters are written by the worker and callbacks and read by other threads
        /// through State, Progress, BackupCount and IsBackup.
        /// </summary>
        private System.Threading.Thread _backupThread;
        private volatile bool _backupAbort;
        private volatile BabyBackupState _backupState;
        private volatile int _backupProgress;
        private volatile int _backupActivityNum;
        private volatile int _backupFileNum;
        private volatile bool _backupData;
        /// <summary>
        /// Number of the four sections (activity, relative, growth, vaccine) whose lists are
        /// already stored in the database. It is the base of the progress value.
        /// </summary>
        private int _baseProgress;
        /// <summary>
        /// Per-section states, loaded from and saved to the BackupStates table so a later run can
        /// continue from them.
        /// </summary>
        private BackupInfo _backupInfo;
        /// <summary>
        /// Avatar and cover states exist only for the current run. They are reset to Wait at each
        /// start and are not saved with _backupInfo.
        /// </summary>
        private BackupState _stateAvatar;
        private BackupState _stateCover;
        /// <summary>
        /// Counts of activities and relatives queued for the data phase and how many of them are
        /// done. They drive the data share of the progress.
        /// </summary>
        private int _waitActivityNum;
        private int _finishActivityNum;
        private int _waitRelativeNum;
        private int _finishRelativeNum;
        /// <summary>
        /// _updateTime is the newest activity updateTime seen in this run and is saved on success
        /// as the start of the next incremental sync. When non-zero, _startTime overrides the sync
        /// start and _endTime stops activity paging.
        /// </summary>
        private long _updateTime;
        private long _startTime;
        private long _endTime;
        /// <summary>
        /// Id of the last request sent for each section. A callback whose requestID doesn't match
        /// is dropped, and 0 means no request is pending.
        /// </summary>
        private int _relativeRequestID;
        private int _vaccineRequestID;
        private int _growthRequestID;
        private int _activityRequestID;
        /// <summary>
        /// Results of handling an activity page: activities to store, activities flagged as
        /// deleted, and items whose files are no longer referenced by changed activities.
        /// DeleteActivityFile removes those files and clears all three lists.
        /// </summary>
        private List<Activity> _replaceList;
        private List<Activity> _deleteActivity;
        private List<ActivityItem> _deleteActivityItem;
        /// <summary>
        /// Work queues of the data phase, loaded from the database on first use in a run. Entries
        /// are removed as their downloads are started or skipped. _downloadingRelatives holds the
        /// relatives whose avatar is still in flight.
        /// </summary>
        private List<Activity> _rawActivities;
        private List<Relative> _rawRelatives;
        private List<Relative> _downloadingRelatives;
        /// <summary>
        /// Tracked downloads keyed by download key. Its count is what MaxDownloadCount limits.
        /// </summary>
        private Dictionary<string, FileDownloader> _downloadMap;
        /// <summary>
        /// Activity file keys (without the trailing fid) that are in flight, already handled, or
        /// finished with result 101. A key found in any of the three is not requested again during
        /// the run.
        /// </summary>
        private Dictionary<string, long> _activityDownloadingDict;
        private Dictionary<string, long> _activityDownloadedDict;
        private Dictionary<string, long> _activityDFNEDict;

        /// <summary>
        /// _dbLock guards _dbBaby. _stateLock guards the backup state and is also the monitor the
        /// worker waits on and the callbacks pulse.
        /// </summary>
        private readonly object _dbLock = new object();
        private readonly object _stateLock = new object();

        /// <summary>
        /// DownloadAvatarFinished and DownloadCoverFinished answer the public DownloadAvatar and
        /// DownloadCover calls. Backup carries the state and progress, and OnBackupInfo carries the
        /// activity or file count.
        /// </summary>
        public event DownloadFinishedEventHandler DownloadAvatarFinished;
        public event DownloadFinishedEventHandler DownloadCoverFinished;
        public event BackupEventHandler Backup;
        public event BackupInfoEventHandler OnBackupInfo;

        /// <summary>
        /// Only stores the folder that holds the per-baby database files. BabyData and
        /// SetBackupPath must be set before a backup can run.
        /// </summary>
        public Baby(string appDataPath)
            : base()
        {
            _dbBaby = null;
            _babyData = null;
            _backupPath = null;
            _backupThread = null;
            _backupAbort = false;
            _dbPath = appDataPath;
            // Sized for two entries, matching MaxDownloadCount.
            _downloadMap = new Dictionary<string, FileDownloader>(2);
            _activityDownloadingDict = new Dictionary<string, long>();
            _activityDownloadedDict = new Dictionary<string, long>();
            _activityDFNEDict = new Dictionary<string, long>();
        }

        #region IDisposable
        ~Baby()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                try
                {
                }
                finally
                {
                    // Note disposing has been done.
                    _disposed = true;
                }
            }
        }
        #endregion

        public BabyData BabyData
        {
            get { return _babyData; }
            set { _babyData = value; }
        }

        /// <summary>
        /// Null until BabyData is set.
        /// </summary>
        public string Name
        {
            get
            {
                if (_babyData == null)
                    return null;
                return _babyData.nickName;
            }
        }

        /// <summary>
        /// Returns 0 when no data or no bid is set. GetDBFullName treats 0 as having no database.
        /// </summary>
        public long ID
        {
            get
            {
                if (_babyData == null || _babyData.bid == null)
                    return 0;
                return (long)_babyData.bid;
            }
        }

        public bool DesktopLNK { set { _desktopLNK = value; } }

        /// <summary>
        /// Folder and shortcut name for this baby. It is the trimmed nickname with each of the nine
        /// characters \ / : * ? " &lt; &gt; | turned into '&amp;', or the ID when the name is null
        /// or blank. For example, " A/B? " gives A&amp;B&amp;.
        /// </summary>
        public string BackupFolder
        {
            get
            {
                string folder = this.Name;
                if (string.IsNullOrEmpty(folder))
                    folder = Convert.ToString(ID);
                else
                {
                    folder = folder.Trim();
                    if (string.IsNullOrEmpty(folder))
                        folder = Convert.ToString(ID);
                    else
                    {
                        folder = folder.Replace('\\', '&');
                        folder = folder.Replace('/', '&');
                        folder = folder.Replace(':', '&');
                        folder = folder.Replace('*', '&');
                        folder = folder.Replace('?', '&');
                        folder = folder.Replace('"', '&');
                        folder = folder.Replace('<', '&');
                        folder = folder.Replace('>', '&');
                        folder = folder.Replace('|', '&');
                    }
                }

                return folder;
            }
        }

        /// <summary>
        /// True from StartBackup until RunBackup leaves the Backuping state. StartBackup uses it to
        /// refuse a second concurrent run.
        /// </summary>
        public bool IsBackup()
        {
            return _backupState == BabyBackupState.Backuping;
        }

        public BabyBackupState State
        {
            get{return _backupState;}
        }

        public int Progress
        {
            get{return _backupProgress;}
        }

        public bool BackupData
        {
            get{return _backupData;}
        }

        /// <summary>
        /// The number of activities synced so far during the database phase, and the number of
        /// files downloaded once the data phase has begun.
        /// </summary>
        public int BackupCount
        {
            get { return _backupData ? _backupFileNum : _backupActivityNum; }
        }

        /// <summary>
        /// Reads lastStartTime from the baby's database and returns 0 when there is no ID. It opens
        /// the database just for this call when no backup holds it, then closes it again. RunBackup
        /// stores UTC ticks here when a backup succeeds, so the value is the start time of the last
        /// successful run.
        /// </summary>
        public long GetLastBackupTime()
        {
            string log = null;
            string nameDB = GetDBFullName();
            if (string.IsNullOrEmpty(nameDB))
                return 0;

            BackupInfo backupInfo;
            bool dbOpened = false;
            lock (_dbLock)
            {
                dbOpened = false;
                // The database is opened only if no run holds it, so an active backup's handle is
                // reused and left open.
                if (_dbBaby == null)
                {
                    _dbBaby = new DbBaby(nameDB);
                    log = _dbBaby.Open();
                    dbOpened = true;
                }

                TableBackupStates backupStates = _dbBaby.BackupStates;
                backupInfo = backupStates.GetBackupInfo();

                if (dbOpened)
                {
                    log = _dbBaby.Close();
                    _dbBaby = null;
                }

                // A non-null text from Open or Close is logged as an error. The stored value is
                // still returned.
                if (log != null)
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "failed to get last backup time:" + log);
            }

            return backupInfo.lastStartTime;
        }

        /// <summary>
        /// Builds &lt;appDataPath&gt;\&lt;bid&gt;.data; for example, bid 42 gives 42.data in that
        /// folder. Returns null when ID is 0.
        /// </summary>
        private string GetDBFullName()
        {
            long id = ID;
            if (id == 0)
                return null;

            return Path.Combine(_dbPath, Convert.ToString(id) + ".data");
        }

        private void DownloadAvatarFinishedEvent(int result, string filename)
        {
            if (DownloadAvatarFinished != null)
            {
                FileDownloaderEventArgs e = new FileDownloaderEventArgs(result, filename, null, null, 0, 0);
                DownloadAvatarFinished(this, e);
            }
        }

        private void DownloadAvatarDone(object sender, FileDownloaderEventArgs e)
        {
            DownloadAvatarFinishedEvent(e.Result, e.Filename);
        }

        /// <summary>
        /// Fetches the avatar, or defAvatar when avatar is null, into savePath for display,
        /// separately from any backup run. The result goes out through DownloadAvatarFinished: 0
        /// with a null filename when there is no avatar, 100 with a null filename when no URLs can
        /// be built, 0 with the path when the file already exists, and otherwise whatever the
        /// downloader reports.
        /// </summary>
        public void DownloadAvatar(string savePath)
        {
            int result = 0;
            string avatar = (_babyData == null) ? null : ((_babyData.avatar != null) ? _babyData.avatar : _babyData.defAvatar);
            if (_babyData == null || avatar == null)
            {
                DownloadAvatarFinishedEvent(result, null);
                return;
            }

            // Element 0 of the URL list is used as the download address and element 1 as the local
            // file name, here with its extension changed to .avatar.
            FileData fd = Json.FromJson<FileData>(avatar);
            string[] urlList = FileUrlUtil.GetFileUrl(fd);
            if (urlList == null)
            {
                result = 100;
                DownloadAvatarFinishedEvent(result, null);
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to get avatar");
                return;
            }

            string filename = Path.Combine(savePath, HTMLOut.ChangeExt(urlList[1], ".avatar"));
            if (File.Exists(filename))
            {
                DownloadAvatarFinishedEvent(result, filename);
                return;
            }

            // This download is not put in _downloadMap, so it doesn't count against the backup's
            // download cap.
            FileDownloader downloader = new FileDownloader(urlList[0], filename, null);
            downloader.DownloadFinished += new DownloadFinishedEventHandler(DownloadAvatarDone);
            downloader.Start();
        }

        private void DownloadCoverFinishedEvent(int result, string filename)
        {
            if (DownloadCoverFinished != null)
            {
                FileDownloaderEventArgs e = new FileDownloaderEventArgs(result, filename, null, null, 0, 0);
                DownloadCoverFinished(this, e);
            }
        }

        private void DownloadCoverDone(object sender, FileDownloaderEventArgs e)
        {
            DownloadCoverFinishedEvent(e.Result, e.Filename);
        }

        /// <summary>
        /// Same flow as DownloadAvatar but for the cover, saved with a .cover extension and
        /// reported through DownloadCoverFinished. There is no default cover to fall back on.
        /// </summary>
        public void DownloadCover(string savePath)
        {
            int result = 0;
            if (_babyData == null || _babyData.cover == null)
            {
                DownloadCoverFinishedEvent(result, null);
                return;
            }

            FileData fd = Json.FromJson<FileData>(_babyData.cover);
            string[] urlList = FileUrlUtil.GetFileUrl(fd);
            if (urlList == null)
            {
                result = 100;
                DownloadCoverFinishedEvent(result, null);
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to download cover");
                return;
            }

            string filename = Path.Combine(savePath, HTMLOut.ChangeExt(urlList[1], ".cover"));
            if (File.Exists(filename))
            {
                DownloadCoverFinishedEvent(result, filename);
                return;
            }

            FileDownloader downloader = new FileDownloader(urlList[0], filename, null);
            downloader.DownloadFinished += new DownloadFinishedEventHandler(DownloadCoverDone);
            downloader.Start();
        }

        /// <summary>
        /// Sets the backup root and its photos and book-data subfolders. The call is ignored until
        /// BabyData with a bid is set, and RunBackup fails if no root was set.
        /// </summary>
        public void SetBackupPath(string fullPath)
        {
            if (_babyData == null || _babyData.bid == null)
                return;

            _backupPath = fullPath;
            _photoPath = Path.Combine(_backupPath, FolderPhoto);
            _dataPath = Path.Combine(_backupPath, FolderData);
        }

        /// <summary>
        /// State is set to Backuping before the thread starts, so IsBackup is true at once and a
        /// second call returns. The counters are reset here and again at the start of RunBackup.
        /// </summary>
        public void StartBackup()
        {
            if (IsBackup())
                return;

            _backupState = BabyBackupState.Backuping;
            _backupProgress = 0;
            _backupActivityNum = 0;
            _backupFileNum = 0;
            _backupData = false;
            _backupAbort = false;
            _backupThread = new System.Threading.Thread(RunBackup);
            _backupThread.Start();
        }

        /// <summary>
        /// Asks the worker to stop and blocks the caller until the worker exits. Setting
        /// _backupAbort and calling PulseAll under _stateLock wakes a worker sitting in
        /// Monitor.Wait, so it sees the flag on its next pass. A worker busy in a pass sees the
        /// flag when that pass ends.
        /// </summary>
        public void StopBackup()
        {
            if (_backupThread != null)
            {
                System.Threading.Monitor.Enter(_stateLock);
                _backupAbort = true;

                System.Threading.Monitor.PulseAll(_stateLock);
                System.Threading.Monitor.Exit(_stateLock);

                _backupThread.Join();
                _backupThread = null;
            }

            // Closes the database even when no thread was running.
            CloseDB();

            // A Canceled state set by RunBackup becomes Idle here. Only Failed is kept for the
            // caller to see.
            if (_backupState != BabyBackupState.Failed)
                _backupState = BabyBackupState.Idle;
        }

        private void CloseDB()
        {
            lock (_dbLock)
            {
                if (_dbBaby != null)
                {
                    _dbBaby.Close();
                    _dbBaby = null;
                }
            }
        }

        /// <summary>
        /// Reads a boxed int from cmdParams. It returns defaultValue when the key is missing or the
        /// value isn't a boxed int, and the exception is only written to the console. For example,
        /// a missing requestID yields 0, which can never pass the request-id checks in the Done
        /// handlers.
        /// </summary>
        private int GetInt32(Dictionary<string, object> cmdParams, string key, int defaultValue)
        {
            int val = defaultValue;
            try
            {
                object o = cmdParams[key];
                if (o != null)
                    val = (int)o;
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }

            return val;
        }

        /// <summary>
        /// Same as GetInt32 but for a boxed long. The first growth or activity page carries no end
        /// or start entry, so it reads as 0 here.
        /// </summary>
        private long GetInt64(Dictionary<string, object> cmdParams, string key, int defaultValue)
        {
            long val = defaultValue;
            try
            {
                object o = cmdParams[key];
                if (o != null)
                    val = (long)o;
            }
            catch (Exception)
            {
            }

            return val;
        }

        /// <summary>
        /// Requests the full relative list for this baby. The answer comes back through
        /// CloudRequestCallback into BackupRelativeDone.
        /// </summary>
        private void BackupRelative()
        {
            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
            cmdParams.Add("bid", _babyData.bid);
            CloudCommand cloudCmd = new CloudCommand();
            _relativeRequestID = cloudCmd.RunGet("/baby/relative/list/get", cmdParams, typeof(RelativeListRes), CloudRequestCallback);
        }

        /// <summary>
        /// Stores the relative list in the database. It runs on the callback's thread and takes
        /// _stateLock, so it can act only while the worker waits. The finally block pulses the
        /// worker even when the response is ignored.
        /// </summary>
        private void BackupRelativeDone(BTError result, Dictionary<string, object> cmdParams, RelativeListRes res)
        {
            System.Threading.Monitor.Enter(_stateLock);
            try
            {
                // Drops answers that arrive after the section left DbSyncing or after a newer
                // request replaced this one.
                if (null == _backupInfo || _backupInfo.relative != BackupState.DbSyncing)
                    return;
                int requestID = GetInt32(cmdParams, "requestID", 0);
                if (requestID != _relativeRequestID || _relativeRequestID == 0)
                    return;
                _relativeRequestID = 0;

                // A cloud error, an empty response or a closed database puts the section in
                // DbError, which IsFailed turns into the end of the run.
                if (result.code != 0 || res == null || _dbBaby == null)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup relative:" + result.ToString());
                    _backupInfo.relative = BackupState.DbError;
                    return;
                }

                List<Relative> itemList = res.list;
                lock (_dbLock)
                {
                    if (_dbBaby != null)
                    {
                        TableRelative table = _dbBaby.RelativeTable;
                        // The list arrives complete, so the table is replaced rather than merged.
                        table.DeleteAll();
                        table.Insert(itemList);
                    }
                }

                // Relatives stop at DbFinished. DownloadDataForRelatives later moves them to
                // DataSyncing and then to Finished once their avatars are fetched.
                _backupInfo.relative = BackupState.DbFinished;
                _baseProgress++;
                SendBackupEvent();
            }
            finally
            {
                System.Threading.Monitor.PulseAll(_stateLock);
                System.Threading.Monitor.Exit(_stateLock);
            }
        }

        private void BackupVaccine()
        {
            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
            cmdParams.Add("bid", _babyData.bid);
            CloudCommand cloudCmd = new CloudCommand();
            _vaccineRequestID = cloudCmd.RunGet("/vaccine/baby/data/get", cmdParams, typeof(BabyVaccineListRes), CloudRequestCallback);
        }

        private void BackupVaccineDone(BTError result, Dictionary<string, object> cmdParams, BabyVaccineListRes res)
        {
            System.Threading.Monitor.Enter(_stateLock);
            try
            {
                if (null == _backupInfo || _backupInfo.vaccine != BackupState.DbSyncing)
                    return;
                int requestID = GetInt32(cmdParams, "requestID", 0);
                if (requestID != _vaccineRequestID || _vaccineRequestID == 0)
                    return;
                _vaccineRequestID = 0;

                if (result.code != 0 || res == null || _dbBaby == null)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup vaccine:" + result.ToString());
                    _backupInfo.vaccine = BackupState.DbError;
                    return;
                }

                List<BabyVaccineItem> itemList = res.list;
                lock (_dbLock)
                {
                    if (_dbBaby != null)
                    {
                        TableVaccine table = _dbBaby.VaccineTable;
                        table.DeleteAll();
                        table.Insert(itemList);
                    }
                }

                // Vaccine and growth have no files to fetch, so they go straight to
                // Finished. Relatives and activities stop at DbFinished until their
                // files are downloaded.
                _backupInfo.vaccine = BackupState.Finished;
                _baseProgress++;
                SendBackupEvent();
            }
            finally
            {
                System.Threading.Monitor.PulseAll(_stateLock);
                System.Threading.Monitor.Exit(_stateLock);
            }
        }

        /// <summary>
        /// Requests one page of growth records. end is left out for the first page and later holds
        /// one less than the last recordTime of the previous page, so each page continues below the
        /// one before.
        /// </summary>
        private void BackupGrowth(long end, int count)
        {
            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
            cmdParams.Add("bid", _babyData.bid);
            if (end > 0)
                cmdParams.Add("end", end);
            cmdParams.Add("count", count);
            CloudCommand cloudCmd = new CloudCommand();
            _growthRequestID = cloudCmd.RunGet("/growth/get", cmdParams, typeof(GrowthDataListRes), CloudRequestCallback);
        }

        /// <summary>
        /// Stores a page of growth records and asks for the next page when this one came back full.
        /// </summary>
        private void BackupGrowthDone(BTError result, Dictionary<string, object> cmdParams, GrowthDataListRes res)
        {
            System.Threading.Monitor.Enter(_stateLock);
            try
            {
                if (null == _backupInfo || _backupInfo.growth != BackupState.DbSyncing)
                    return;
                int requestID = GetInt32(cmdParams, "requestID", 0);
                if (requestID != _growthRequestID || _growthRequestID == 0)
                    return;

                // count is the page size sent with the request. A missing or non-positive value is
                // treated the same as a cloud failure.
                int count = GetInt32(cmdParams, "count", 0);
                if (result.code != 0 || res == null || res.list == null || count <= 0 || _dbBaby == null)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup growth:" + result.ToString());
                    _growthRequestID = 0;
                    _backupInfo.growth = BackupState.DbError;
                    return;
                }

                long end = GetInt64(cmdParams, "end", 0);
                List<GrowthData> itemList = res.list;
                lock (_dbLock)
                {
                    if (_dbBaby != null)
                    {
                        TableGrowth table = _dbBaby.GrowthTable;
                        // Only the first page, sent without end, clears the table; later pages add
                        // to it.
                        if (end <= 0)
                            table.DeleteAll();
                        table.Insert(itemList);
                    }
                }

                // A full page means more records may follow. Example: with count 100, 100 rows
                // returned and a last recordTime of 5000, the next request uses end 4999 and count
                // 100. A short page, or a last row without recordTime, ends the section as
                // Finished.
                if (itemList.Count >= count)
                {
                    GrowthData gd = itemList[itemList.Count - 1];
                    if (gd.recordTime != null)
                    {
                        end = (long)gd.recordTime - 1;
                        BackupGrowth(end, MaxGrowthCount);
                    }
                    else
                    {
                        _growthRequestID = 0;
                        _backupInfo.growth = BackupState.Finished;
                        _baseProgress++;
                        SendBackupEvent();
                    }
                }
                else
                {
                    _growthRequestID = 0;
                    _backupInfo.growth = BackupState.Finished;
                    _baseProgress++;
                    SendBackupEvent();
                }
            }
            finally
            {
                System.Threading.Monitor.PulseAll(_stateLock);
                System.Threading.Monitor.Exit(_stateLock);
            }
        }

        /// <summary>
        /// Requests one page of activities in ascending order. The start parameter, taken from the
        /// end argument, is sent only when positive.
        /// </summary>
        private void BackupActivity(long end, int count)
        {
            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
            cmdParams.Add("bid", _babyData.bid);
            if (end > 0)
                cmdParams.Add("start", end);
            cmdParams.Add("count", count);
            cmdParams.Add("sort", "ASC");
            CloudCommand cloudCmd = new CloudCommand();
            _activityRequestID = cloudCmd.RunGet("/acti/pctools/get", cmdParams, typeof(ActivityListRes), CloudRequestCallback);
        }

        /// <summary>
        /// Deletes the local files of activities marked deleted and of items that dropped out of
        /// changed activities, then clears the three lists. The worker calls it at the start of
        /// each data-phase pass, and when the lists are already null it does nothing.
        /// </summary>
        public void DeleteActivityFile()
        {
            //删除已删除的Activity的资源文件
            if (_deleteActivity != null)
            {
                foreach (Activity tactivity in _deleteActivity)
                {
                    DeleteActivity(tactivity);
                }
            }
            //删除修改过的Activity中不再存在的ActivityItem的资源文件
            if (_deleteActivityItem != null)
            {
                foreach (ActivityItem activityItem in _deleteActivityItem)
                {
                    DeleteActivityItem(activityItem);
                }
            }
            _deleteActivity = null;
            _deleteActivityItem = null;
            _replaceList = null;
        }

        /// <summary>
        /// Only activities with status 1, which BackupActivityDone collects as deleted, have their
        /// item files removed.
        /// </summary>
        private void DeleteActivity(Activity tactivity)
        {
            if (tactivity == null)
                return;
            if (tactivity.status == 1)
            {
                string actdir = Utils.GetSaveFolder(tactivity);
                List<ActivityItem> itemList = tactivity.itemList;
                if (itemList == null)
                    return;
                foreach (ActivityItem item in itemList)
                {
                    DeleteFile(item, actdir);
                }
            }
        }

        /// <summary>
        /// Looks up the item's activity in _replaceList to find its folder, since the item itself
        /// carries only actid.
        /// </summary>
        private void DeleteActivityItem(ActivityItem item)
        {
            Activity act = null;
            foreach (Activity activity in _replaceList)
            {
                if (activity.actid == item.actid)
                {
                    act = activity;
                    break;
                }
            }
            string actdir = Utils.GetSaveFolder(act);
            DeleteFile(item, actdir);
        }
        /// <summary>
        /// 获得列表中所有的Fid
        /// </summary>
        ///
        private void GetFidList(List<ActivityItem> activitylist, Dictionary<long, ActivityItem> dfidlist)
        {
            // Maps each item's fid, parsed from its JSON data, to the item. Items whose data has
            // no fid are skipped.
            if (activitylist == null || dfidlist == null)
                return;
            foreach (ActivityItem item in activitylist)
            {
                FileData fData = Json.FromJson(item.data, typeof(FileData)) as FileData;
                if (fData != null && fData.fid != null)
                {
                    long fid = (long)fData.fid;
                    dfidlist.Add(fid, item);
                }
            }
        }
        /// <summary>
        /// 找出local列表中Fid不在New列表中的ActivityItem
        /// </summary>
        /// 
        private void Except(List<ActivityItem> locallist, List<ActivityItem> newlist)
        {
            // Adds to _deleteActivityItem each local item whose fid is absent from the new item
            // list. Example: local fids {1,2,3} and new fids {2,3,4} leave the item with fid 1 to
            // be deleted, while fid 4 is new and ignored here. _deleteActivityItem must already
            // exist, which UpdataActivity ensures.
            Dictionary<long, ActivityItem> localdict = new Dictionary<long, ActivityItem>();
            Dictionary<long, ActivityItem> newdict = new Dictionary<long, ActivityItem>();
            GetFidList(locallist, localdict);
            GetFidList(newlist, newdict);
            if (localdict == null || newdict == null)
                return;
            //对比两个列表中一样的fid，去掉相同的fid，保留下不一样的fid
            List<long> localFidList = new List<long>(localdict.Keys);
            int j;
            foreach (KeyValuePair<long, ActivityItem> kvp in newdict)
            {
                if (localdict.ContainsKey(kvp.Key))
                {
                    for (j = 0; j < localFidList.Count; j++)
                    {
                        if (localFidList[j] == kvp.Key)
                        {
                            localdict.Remove(kvp.Key);
                        }
                    }
                }
            }
            foreach (KeyValuePair<long, ActivityItem> kvp in localdict)
            {
                _deleteActivityItem.Add(kvp.Value);
            }
        }

        /// <summary>
        /// Removes from the activity's own list each file item (type 0, 1 or 2) whose data parses
        /// with a status other than 1, so neither the table nor the download phase sees it. Walking
        /// from the end keeps the remaining indexes valid as items are removed. Items of other
        /// types, and items whose data doesn't parse, stay.
        /// </summary>
        private void CheckActivity(Activity act)
        {
            int i = 0;
            if (act == null || act.itemList == null)
                return;
            List<ActivityItem> activityitemlist = act.itemList;
            for (i = activityitemlist.Count - 1; i >= 0; i--)
            {
                ActivityItem item = activityitemlist[i];
                if (item.type != 0 && item.type != 2 && item.type != 1)
                    continue;
                FileData fData = Json.FromJson(item.data, typeof(FileData)) as FileData;
                if (fData != null && fData.status != 1)
                    activityitemlist.Remove(item);
            }
        }

        /// <summary>
        /// Starts a fresh _deleteActivityItem. For each incoming activity that also exists locally
        /// with the same actid, it collects the local items whose files are no longer referenced.
        /// </summary>
        private void UpdataActivity(List<Activity> localactivitylist)
        {
            _deleteActivityItem = new List<ActivityItem>();
            //对比两个列表中一样的acvtivity，比较两个ActivityItem里所有的item，对比去掉fid相同的item
            foreach (Activity newact in _replaceList)
            {
                foreach (Activity localact in localactivitylist)
                {
                    if (localact.actid == newact.actid)
                    {
                        Except(localact.itemList, newact.itemList);
                    }
                }
            }
        }
        /// <summary>
        /// 去除重复的ActivityItem
        /// </summary>
        /// 
        private void CreateActivityList()
        {
            int start = 0;
            List<Activity> templist = null;
            Dictionary<long, List<ActivityItem>> dict = new Dictionary<long, List<ActivityItem>>();
            if (_rawActivities == null)
                _rawActivities = new List<Activity>();
            lock (_dbLock)
            {
                if (_dbBaby != null)
                {
                    TableActivity table = _dbBaby.ActivityTable;
                    templist = table.QueryList<Activity>(null, null);
                }
            }
            foreach (Activity act in templist)
            {
                if (act.status.Value != 1 && act.itemList != null)
                {
                    List<ActivityItem> itemslist = act.itemList;
                    for (start = 0; start < itemslist.Count; start++)
                    {
                        ActivityItem item = itemslist[start];
                        FileData fData = Json.FromJson(item.data, typeof(FileData)) as FileData;
                        if (fData != null)
                        {
                            long fid = (long)fData.fid;
                            if (dict.ContainsKey(fid))
                                itemslist.Remove(item);
                            else
                                dict.Add(fid, itemslist);
                        }
                    }
                    _rawActivities.Add(act);
                }
            }
        }

        /// <summary>
        /// Deletes the item's file from photos\&lt;actdir&gt;, using element 1 of the URL list as
        /// the name, the same name the download used. Nothing happens without data, a folder, URLs
        /// or an existing file, and a failed delete is only logged.
        /// </summary>
        private void DeleteFile(ActivityItem item, string actdir)
        {
            string filename = "";
            if (String.IsNullOrEmpty(item.data) || actdir == null)
                return;
            string folder = Path.Combine(_photoPath, actdir);
            FileData fd = Json.FromJson(item.data, typeof(FileData)) as FileData;

            string[] urlList = FileUrlUtil.GetFileUrl(fd);
            if (urlList == null)
                return;
            filename = Path.Combine(folder, urlList[1]);
            if (File.Exists(filename))
            {

                try
                {
                    File.Delete(filename);
                }
                catch (Exception e)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                }
            }
        }

        /// <summary>
        /// Handles one page of activities. It splits the page into deleted and kept activities,
        /// updates the table, and then either requests the next page or marks the section
        /// DbFinished.
        /// </summary>
        private void BackupActivityDone(BTError result, Dictionary<string, object> cmdParams, ActivityListRes res)
        {
            System.Threading.Monitor.Enter(_stateLock);
            try
            {
                if (null == _backupInfo || _backupInfo.activity != BackupState.DbSyncing)
                    return;
                int requestID = GetInt32(cmdParams, "requestID", 0);
                if (requestID != _activityRequestID || _activityRequestID == 0)
                    return;
                int count = GetInt32(cmdParams, "count", 0);
                // As with the other sections, a failure or a non-positive page size puts activity
                // in DbError, and the run ends on the next pass.
                if (result.code != 0 || res == null || count <= 0 || _dbBaby == null)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup activity: " + result.ToString() + " count=" + count);
                    _activityRequestID = 0;
                    _backupInfo.activity = BackupState.DbError;
                    return;
                }

                long start = GetInt64(cmdParams, "start", 0);
                List<Activity> tempList = res.list;
                _replaceList = new List<Activity>();
                _deleteActivity = new List<Activity>();
                if (tempList != null)
                {
                    // Status 1 marks an activity as deleted. Every other activity is trimmed by
                    // CheckActivity and kept for insertion.
                    foreach (Activity ac in tempList)
                    {
                        if (ac != null)
                        {
                            if (ac.status != null && ac.status == 1)
                                _deleteActivity.Add(ac);
                            else
                            {
                                CheckActivity(ac);
                                _replaceList.Add(ac);
                            }
                        }
                    }
                }
                // Activities are counted as they arrive and reported through OnBackupInfo while
                // the database phase runs.
                _backupActivityNum += _replaceList.Count;
                SendBackupInfoEvent();
                lock (_dbLock)
                {
                    if (_dbBaby != null)
                    {
                        TableActivity table = _dbBaby.ActivityTable;
                        // Existing rows are read before any delete so UpdataActivity can compare
                        // the old and new item lists.
                        List<Activity> olddata = table.QueryList<Activity>(null, "actiTime desc");
                        // The first page, sent without start, replaces the whole table. Later
                        // pages only remove activities reported as deleted before the new ones are
                        // inserted.
                        if (start <= 0)
                            table.DeleteAll();
                        else if (_deleteActivity.Count > 0)
                            table.Delete(_deleteActivity);

                        UpdataActivity(olddata);
                        table.Insert(_replaceList);
                    }
                }

                // A full page continues from the updateTime of its last activity, unless _endTime
                // is set and that time has reached it. Example: with count 100, 100 activities
                // returned, a last updateTime of 7000 and _endTime 0, _updateTime becomes 7000 and
                // the next request starts at 7000.
                if (tempList != null && tempList.Count >= count)
                {
                    Activity tActivity = tempList[tempList.Count - 1];
                    if (tActivity != null && tActivity.updateTime.HasValue)
                    {
                        if (_endTime == 0 || tActivity.updateTime.Value < _endTime)
                        {
                            //这里request完成后更新updatestimestamp
                            start = tActivity.updateTime.Value;
                            _updateTime = tActivity.updateTime.Value;
                            BackupActivity(start, MaxActiCount);
                        }
                        else
                        {
                            _activityRequestID = 0;
                            _backupInfo.activity = BackupState.DbFinished;
                            _baseProgress++;
                            SendBackupEvent();
                        }
                    }
                    else
                    {
                        _activityRequestID = 0;
                        _backupInfo.activity = BackupState.DbFinished;
                        _baseProgress++;
                        SendBackupEvent();
                    }
                }

                else
                {
                    // On a short page, the last activity's updateTime still becomes _updateTime.
                    // RunBackup saves it on success as the next run's starting point.
                    if (tempList != null && tempList.Count > 0)
                    {
                        Activity tActivity = tempList[tempList.Count - 1];
                        if (tActivity != null && tActivity.updateTime.HasValue)
                            _updateTime = tActivity.updateTime.Value;
                    }
                    _activityRequestID = 0;
                    _backupInfo.activity = BackupState.DbFinished;
                    _baseProgress++;
                    SendBackupEvent();
                }
            }
            finally
            {
                System.Threading.Monitor.PulseAll(_stateLock);
                System.Threading.Monitor.Exit(_stateLock);
            }
        }

        /// <summary>
        /// Routes each cloud response to its section handler by command path, then passes it on to
        /// the base class. Unknown commands only reach the base.
        /// </summary>
        override protected void CloudRequestCallback(string cmd, Dictionary<string, object> cmdParams, BTError result, object data)
        {
            switch (cmd)
            {
                case "/baby/relative/list/get":
                    BackupRelativeDone(result, cmdParams, data as RelativeListRes);
                    break;
                case "/vaccine/baby/data/get":
                    BackupVaccineDone(result, cmdParams, data as BabyVaccineListRes);
                    break;
                case "/growth/get":
                    BackupGrowthDone(result, cmdParams, data as GrowthDataListRes);
                    break;
                case "/acti/pctools/get":
                    BackupActivityDone(result, cmdParams, data as ActivityListRes);
                    break;
                default:
                    break;
            }

            base.CloudRequestCallback(cmd, cmdParams, result, data);
        }

        /// <summary>
        /// Returns whether the folder exists after trying to create it. Creation errors are logged,
        /// not thrown.
        /// </summary>
        private bool CreateBackupDirectory(string path)
        {
            if (Directory.Exists(path))
                return true;

            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);
                Console.WriteLine("{0} Exception caught.", ex);
            }

            if (Directory.Exists(path))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Photos and book-data are required. The thumbnail folder is also attempted, but a failure
        /// there doesn't stop the backup.
        /// </summary>
        private bool CreateBackupDirectory()
        {
            if (!CreateBackupDirectory(_photoPath))
                return false;
            if (!CreateBackupDirectory(_dataPath))
                return false;

            string thumbnail = Path.Combine(_dataPath, FolderThumbnail);
            CreateBackupDirectory(thumbnail);

            return true;
        }

        /// <summary>
        /// The run is done only when all four sections and both the avatar and the cover have
        /// reached Finished; DbFinished is not enough.
        /// </summary>
        private bool IsCompleted()
        {
            if (_backupInfo.activity == BackupState.Finished
                && _backupInfo.relative == BackupState.Finished
                && _backupInfo.growth == BackupState.Finished
                && _backupInfo.vaccine == BackupState.Finished
                && _stateAvatar == BackupState.Finished
                && _stateCover == BackupState.Finished)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any section in DbError or DataError, or a DataError on the avatar or cover, makes the
        /// worker stop and end the run as failed.
        /// </summary>
        private bool IsFailed()
        {
            if (_backupInfo.activity == BackupState.DataError
                || _backupInfo.activity == BackupState.DbError
                || _backupInfo.relative == BackupState.DataError
                || _backupInfo.relative == BackupState.DbError
                || _backupInfo.growth == BackupState.DataError
                || _backupInfo.growth == BackupState.DbError
                || _backupInfo.vaccine == BackupState.DataError
                || _backupInfo.vaccine == BackupState.DbError
                || _stateAvatar == BackupState.DataError
                || _stateCover == BackupState.DataError)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True while at least one section is waiting for a cloud answer. The worker then sleeps
        /// instead of starting downloads.
        /// </summary>
        private bool IsSyncingDatabase()
        {
            if (_backupInfo.activity == BackupState.DbSyncing
                || _backupInfo.relative == BackupState.DbSyncing
                || _backupInfo.growth == BackupState.DbSyncing
                || _backupInfo.vaccine == BackupState.DbSyncing)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the request of each section still in Wait and reports whether any request was
        /// sent. The caller holds _stateLock, so a callback on another thread can't check the
        /// section until it has been set to DbSyncing here.
        /// </summary>
        private bool syncDatabase()
        {
            bool requested = false;
            // Only sections still in Wait are requested. Each one moves to DbSyncing at once,
            // so the next pass does not send it again.
            if (_backupInfo.vaccine == BackupState.Wait)
            {
                BackupVaccine();
                requested = true;
                _backupInfo.vaccine = BackupState.DbSyncing;
            }

            if (_backupInfo.growth == BackupState.Wait)
            {
                BackupGrowth(0, MaxGrowthCount);
                requested = true;
                _backupInfo.growth = BackupState.DbSyncing;
            }

            if (_backupInfo.relative == BackupState.Wait)
            {
                BackupRelative();
                requested = true;
                _backupInfo.relative = BackupState.DbSyncing;
            }

            // The activity sync is incremental. It starts from the saved updateTime or, when none
            // is saved, from the newest updateTime in the local table, and a positive _startTime
            // overrides both. With an empty table and nothing saved, start stays 0 and the first
            // page clears and refills the table.
            if (_backupInfo.activity == BackupState.Wait)
            {
                long start = _backupInfo.updateTime;
                if (start <= 0)
                {
                    List<Activity> activities = null;
                    lock (_dbLock)
                    {
                        if (_dbBaby != null)
                        {
                            TableActivity table = _dbBaby.ActivityTable;
                            activities = table.QueryList<Activity>(null, "updateTime desc");
                        }
                    }

                    if (activities != null && activities.Count > 0)
                    {
                        Activity act = activities[0];
                        if (act != null && act.updateTime.HasValue)
                            start = act.updateTime.Value;
                    }
                }

                start = (_startTime > 0) ? _startTime : start;
                BackupActivity(start, MaxActiCount);
                requested = true;
                _backupInfo.activity = BackupState.DbSyncing;
            }

            return requested;
        }

        /// <summary>
        /// Completion handler for every tracked backup download and for video previews. Thumbnail
        /// work runs before _stateLock is taken. The bookkeeping after that frees the slot in
        /// _downloadMap, updates the section state, and pulses the worker so it can start the next
        /// download.
        /// </summary>
        private void DownloadFinished(object sender, FileDownloaderEventArgs e)
        {
            DownloadKey downloadKey = e.Tag as DownloadKey;
            if (downloadKey == null)
                return;

            string key = downloadKey.key;
            // A null key marks a video preview started by DownloadVideoPreview. Such a download
            // only needs thumbnails and is not tracked anywhere.
            if (key == null)
            {
                if (ErrorCode.IsOK(e.Result))
                    CreateThumbnail(e.Filename, downloadKey.thumbnail1, downloadKey.thumbnail2);
                return;
            }

            // For videos, the thumbnails come from the preview picture, which is fetched next;
            // other files are thumbnailed from the file itself.
            if (ErrorCode.IsOK(e.Result))
            {
                _backupFileNum++;
                SendBackupInfoEvent();
                if (!String.IsNullOrEmpty(downloadKey.preview) && !String.IsNullOrEmpty(downloadKey.previewUrl))
                    DownloadVideoPreview(downloadKey.preview, downloadKey.previewUrl, downloadKey.thumbnail1, downloadKey.thumbnail2);
                else
                    CreateThumbnail(e.Filename, downloadKey.thumbnail1, downloadKey.thumbnail2);
            }

            System.Threading.Monitor.Enter(_stateLock);
            try
            {
                _downloadMap.Remove(key);
                // Keys are split on '-'. Example: the activity key a-12-i-7-345 gives a, 12, i, 7,
                // 345, and the first four parts rebuild a-12-i-7, the entry in
                // _activityDownloadingDict. A relative key r-5 or r-5-99 gives id 5, and avatar
                // and cover keys begin with ba or bc.
                string[] keys = key.Split(KeySeparator);
                long id = Convert.ToInt64(keys[1]);
                if (KeyRelativePrefix.Equals(keys[0]))
                {
                    RemoveDownloadingRelative(id);
                    if (null != _backupInfo)
                    {
                        // Result 101 is handled as a completed download for every kind of file in
                        // this method.
                        if (ErrorCode.IsOK(e.Result) || e.Result == 101)
                        {
                            checkRelativesDownloadFinished();
                        }
                        else
                        {
                            Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup relative:" + e.Result);
                            _backupInfo.relative = BackupState.DataError;
                        }
                    }
                }
                else if (KeyActivityPrefix.Equals(keys[0]))
                {
                    long subID = Convert.ToInt64(keys[3]);
                    RemoveDownloadingActivityFile(id, keys[0], keys[2], subID);
                    if (null != _backupInfo)
                    {
                        if (ErrorCode.IsOK(e.Result) || e.Result == 101)
                        {
                            if (e.Result == 101)
                            {
                                // Recording the key keeps DownloadDataForActivities from asking
                                // for this file again in the same run.
                                _activityDFNEDict.Add(GenerateActiDownloadKey(id, keys[0], keys[2], subID), subID);
                            }
                            checkActivitiesDownloadFinished();
                        }
                        else
                        {
                            Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup activities:" + e.Result);
                            _backupInfo.activity = BackupState.DataError;
                        }
                    }
                }
                else if (KeyAvatarPrefix.Equals(keys[0]))
                {
                    if (ErrorCode.IsOK(e.Result) || e.Result == 101)
                        _stateAvatar = BackupState.Finished;
                    else
                    {
                        _stateAvatar = BackupState.DataError;
                        Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup avatar:" + e.Result);
                    }
                    SendBackupEvent();
                }
                else if (KeyCoverPrefix.Equals(keys[0]))
                {
                    if (ErrorCode.IsOK(e.Result) || e.Result == 101)
                        _stateCover = BackupState.Finished;
                    else
                    {
                        _stateCover = BackupState.DataError;
                        Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup cover:" + e.Result);
                    }
                    SendBackupEvent();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);
            }
            finally
            {
                System.Threading.Monitor.PulseAll(_stateLock);
                System.Threading.Monitor.Exit(_stateLock);
            }
        }

        /// <summary>
        /// Makes up to two thumbnails from the picture into book-data\thumbnail, bounded by 512x512
        /// and 256x256. A missing name or an existing file skips that size, so reruns don't redo
        /// the work.
        /// </summary>
        private void CreateThumbnail(string path, string thumbnail1, string thumbnail2)
        {
            string thumbnailPath = Path.Combine(_dataPath, FolderThumbnail);

            if (!String.IsNullOrEmpty(thumbnail1))
            {
                string thumbnail = Path.Combine(thumbnailPath, thumbnail1);
                if (!File.Exists(thumbnail))
                    ImageUtil.CopyPhoto(path, thumbnail, new Size(512, 512));
            }

            if (!String.IsNullOrEmpty(thumbnail2))
            {
                string thumbnail = Path.Combine(thumbnailPath, thumbnail2);
                if (!File.Exists(thumbnail))
                    ImageUtil.CopyPhoto(path, thumbnail, new Size(256, 256));
            }
        }

        /// <summary>
        /// Fetches a video's preview picture into the thumbnail folder and thumbnails it; an
        /// existing preview is reused. The download key has a null key, so DownloadFinished only
        /// makes thumbnails and doesn't touch the section state or the cap.
        /// </summary>
        private void DownloadVideoPreview(string preview, string previewUrl, string thumbnail1, string thumbnail2)
        {
            if (String.IsNullOrEmpty(preview) || String.IsNullOrEmpty(previewUrl))
                return;

            string thumbnailPath = Path.Combine(_dataPath, FolderThumbnail);
            string previewFullName = Path.Combine(thumbnailPath, preview);
            if (File.Exists(previewFullName))
            {
                CreateThumbnail(previewFullName, thumbnail1, thumbnail2);
                return;
            }

            DownloadKey downloadKey = new DownloadKey();
            downloadKey.key = null;
            downloadKey.thumbnail1 = thumbnail1;
            downloadKey.thumbnail2 = thumbnail2;
            downloadKey.preview = null;
            downloadKey.previewUrl = null;
            FileDownloader downloader = new FileDownloader(previewUrl, previewFullName, downloadKey);
            downloader.DownloadFinished += new DownloadFinishedEventHandler(DownloadFinished);
            downloader.Start();
        }

        /// <summary>
        /// Starts a download of a relative avatar given as a plain URL, keyed r-&lt;id&gt;. It
        /// returns false, which the caller counts as done, for an empty URL, a key already in
        /// flight or a file already present. It returns true once the download is tracked in
        /// _downloadMap.
        /// </summary>
        private bool DownloadRelative(string savePath, string keyPrefix, string url, long relative_id, string ext)
        {
            if (String.IsNullOrEmpty(url))
                return false;

            string key = keyPrefix + KeySeparator + relative_id;
            if (_downloadMap.ContainsKey(key))
                return false;

            string fileName = HTMLOut.GetFileName(url);
            if (ext != null)
                fileName = HTMLOut.ChangeExt(fileName, ext);
            string filename = Path.Combine(savePath, fileName);

            if (File.Exists(filename))
                return false;

            DownloadKey downloadKey = new DownloadKey();
            downloadKey.key = key;
            downloadKey.thumbnail1 = null;
            downloadKey.thumbnail2 = null;
            downloadKey.preview = null;
            downloadKey.previewUrl = null;
            FileDownloader downloader = new FileDownloader(url, filename, downloadKey);
            downloader.DownloadFinished += new DownloadFinishedEventHandler(DownloadFinished);
            downloader.Start();
            _downloadMap.Add(key, downloader);

            return true;
        }

        /// <summary>
        /// Starts a tracked download of the file described by a FileData JSON string and returns
        /// true only when it did. It returns false for empty or fid-less data, data with no URLs,
        /// .amr files, a key already in flight and a file already on disk, and callers treat false
        /// as nothing to wait for. The key is keyPrefix-fid; for example, prefix a-12-i-7 and fid
        /// 345 give a-12-i-7-345.
        /// </summary>
        private bool DownloadFiles(string savePath, string keyPrefix, string data, string ext)
        {
            if (String.IsNullOrEmpty(data))
                return false;

            FileData fd = Json.FromJson<FileData>(data);
            if (fd == null || fd.fid == null)
                return false;

            string[] urlList = FileUrlUtil.GetFileUrl(fd);
            if (urlList == null)
                return false;

            // Files ending in .amr are not downloaded and count as done.
            if (urlList[1].EndsWith(".amr"))
                return false;

            string key = keyPrefix + KeySeparator + fd.fid;
            if (_downloadMap.ContainsKey(key))
                return false;

            string fileName = null;
            if (ext != null)
                fileName = HTMLOut.ChangeExt(urlList[1], ext);
            else
                fileName = urlList[1];
            string filename = Path.Combine(savePath, fileName);
            // An existing file is not fetched again but still gets its thumbnails. fileType
            // 1000-1999 is thumbnailed from the file itself, and 2000-2999 through the video
            // preview.
            if (File.Exists(filename))
            {
                if (fd.fileType != null)
                {
                    if (fd.fileType >= 1000 && fd.fileType < 2000)
                        CreateThumbnail(filename, urlList[2], urlList[3]);
                    else if (fd.fileType >= 2000 && fd.fileType < 3000)
                        DownloadVideoPreview(urlList[4], urlList[5], urlList[2], urlList[3]);
                }
                return false;
            }

            // Elements 2 and 3 name the two thumbnails, and elements 4 and 5 the preview file and
            // its URL. DownloadFinished reads them back from this key object.
            DownloadKey downloadKey = new DownloadKey();
            downloadKey.key = key;
            downloadKey.thumbnail1 = urlList[2];
            downloadKey.thumbnail2 = urlList[3];
            downloadKey.preview = urlList[4];
            downloadKey.previewUrl = urlList[5];
            FileDownloader downloader = new FileDownloader(urlList[0], filename, downloadKey);
            downloader.DownloadFinished += new DownloadFinishedEventHandler(DownloadFinished);
            downloader.Start();
            _downloadMap.Add(key, downloader);

            return true;
        }

        /// <summary>
        /// Backup-run version of the avatar download. The file goes into book-data\thumbnail with a
        /// .avatar extension under the key ba-0-&lt;fid&gt;, which DownloadFinished recognizes by
        /// its first segment.
        /// </summary>
        private void DownloadAvatar()
        {
            if (_downloadMap.Count >= MaxDownloadCount)
                return;

            string keyPrefix = KeyAvatarPrefix + KeySeparator + 0;
            string savePath = Path.Combine(_dataPath, FolderThumbnail);
            string avatar = (_babyData.avatar != null) ? _babyData.avatar : _babyData.defAvatar;
            if (!DownloadFiles(savePath, keyPrefix, avatar, ".avatar"))
            {
                // No avatar data or an existing file both count as done. If the download cap
                // blocked the call, the state stays Wait and is retried in a later pass.
                _stateAvatar = BackupState.Finished;
                return;
            }

            _stateAvatar = BackupState.DataSyncing;
        }

        /// <summary>
        /// Same as the avatar step, but for the cover, with key bc-0-&lt;fid&gt; and a .cover
        /// extension. A missing cover or an existing file sets Finished at once.
        /// </summary>
        private void DownloadCover()
        {
            if (_downloadMap.Count >= MaxDownloadCount)
                return;

            string keyPrefix = KeyCoverPrefix + KeySeparator + 0;
            string savePath = Path.Combine(_dataPath, FolderThumbnail);
            if (!DownloadFiles(savePath, keyPrefix, _babyData.cover, ".cover"))
            {
                _stateCover = BackupState.Finished;
                return;
            }

            _stateCover = BackupState.DataSyncing;
        }

        /// <summary>
        /// Marks relatives Finished once no relative is left to start and none is in flight. It
        /// then sets the finished count to the wait count so progress shows the full share, and
        /// sends a progress event in either case.
        /// </summary>
        private void checkRelativesDownloadFinished()
        {
            if (null == _backupInfo || _backupInfo.relative != BackupState.DataSyncing)
                return;

            bool finished = true;
            if (_rawRelatives != null)
                finished = (_rawRelatives.Count <= 0);

            if (finished && _downloadingRelatives != null)
                finished = (_downloadingRelatives.Count <= 0);

            if (finished)
            {
                _backupInfo.relative = BackupState.Finished;
                _finishRelativeNum = _waitRelativeNum;
            }

            SendBackupEvent();
        }

        /// <summary>
        /// Remove a relative with id from the downloading queue
        /// </summary>
        private void RemoveDownloadingRelative(long id)
        {
            if (_downloadingRelatives == null)
                return;

            int count = _downloadingRelatives.Count;
            for (int i = 0; i < count; i++)
            {
                Relative relative = _downloadingRelatives[i];
                if (relative.id == id)
                {
                    _downloadingRelatives.RemoveAt(i);
                    // Each removal counts one more finished relative for progress.
                    _finishRelativeNum++;
                    return;
                }
            }
        }

        /// <summary>
        /// On its first call in a run, this method loads the relatives from the database, moves the
        /// section to DataSyncing and sets the counts. Later calls only continue the queue.
        /// </summary>
        private void DownloadDataForRelatives()
        {
            if (_rawRelatives == null)
            {
                lock (_dbLock)
                {
                    if (_dbBaby != null)
                    {
                        TableRelative table = _dbBaby.RelativeTable;
                        _rawRelatives = table.QueryList<Relative>(null, null);
                    }
                }

                _backupInfo.relative = BackupState.DataSyncing;
                _waitRelativeNum = (_rawRelatives != null) ? _rawRelatives.Count : 0;
                _finishRelativeNum = 0;
                checkRelativesDownloadFinished();
            }

            if (_downloadMap.Count >= MaxDownloadCount)
                return;

            int count = _rawRelatives.Count;
            if (_rawRelatives.Count <= 0)
                return;

            string thumbnail = Path.Combine(_dataPath, FolderThumbnail);
            string relativeFolder = Path.Combine(thumbnail, FolderRelative);
            CreateBackupDirectory(relativeFolder);
            if (_downloadingRelatives == null)
                _downloadingRelatives = new List<Relative>();

            bool downloaded = false;
            // Walks from the end so RemoveAt(i) doesn't shift the entries still to visit. Each
            // relative leaves the queue whether or not a download starts; only started ones are
            // tracked in _downloadingRelatives, and the rest count as finished at once. Example: 5
            // relatives with an empty map start two downloads and leave 3 queued for later passes.
            for (int i = count - 1; i >= 0; i--)
            {
                Relative r = _rawRelatives[i];
                if (r != null && r.id != null)
                {
                    // An avatar string without an "uploadTime": field is used as a plain URL,
                    // while one with that field is parsed as file data.
                    if (r.avatar != null && r.avatar.IndexOf("\"uploadTime\":") < 0)
                        downloaded = DownloadRelative(relativeFolder, KeyRelativePrefix, r.avatar, (long)r.id, ".relative");
                    else
                        downloaded = DownloadFiles(relativeFolder, KeyRelativePrefix + KeySeparator + r.id, r.avatar, ".relative");
                    if (downloaded)
                        _downloadingRelatives.Add(r);
                    else
                        _finishRelativeNum++;
                }
                else
                    _finishRelativeNum++;
                _rawRelatives.RemoveAt(i);

                if (_downloadMap.Count >= MaxDownloadCount)
                    break;
            }

            checkRelativesDownloadFinished();
        }

        /// <summary>
        /// Activities are Finished only when the queue is empty and no item or comment download is
        /// still in flight.
        /// </summary>
        private void checkActivitiesDownloadFinished()
        {
            if (null == _backupInfo || _backupInfo.activity != BackupState.DataSyncing)
                return;

            bool finished = true;
            if (_rawActivities != null)
                finished = (_rawActivities.Count <= 0);

            if (finished)
                finished = (_activityDownloadingDict.Count <= 0);

            if (finished)
            {
                _backupInfo.activity = BackupState.Finished;
                _finishActivityNum = _waitActivityNum;
            }
            SendBackupEvent();
        }

        /// <summary>
        /// Builds type-id-subType-subID; for example, (12, "a", "i", 7) gives a-12-i-7.
        /// </summary>
        private string GenerateActiDownloadKey(long id, string type, string subType, long subID)
        {
            return type + KeySeparator + id + KeySeparator + subType + KeySeparator + subID;
        }

        private void RemoveDownloadingActivityFile(long id, string type, string subType, long subID)
        {
            string key = GenerateActiDownloadKey(id, type, subType, subID);
            _activityDownloadingDict.Remove(key);
        }

        /// <summary>
        /// Drops the handled keys of a finished activity. Its items are not looked at again, since
        /// the activity leaves _rawActivities.
        /// </summary>
        private void RemoveFromActivityDownloadedDict(Activity activity)
        {
            List<ActivityItem> activityList = activity.itemList;
            if (activityList != null)
            {
                for (int i = 0; i < activityList.Count; ++i)
                {
                    ActivityItem actiItem = activityList[i];
                    if (actiItem != null && actiItem.type != null && actiItem.itemid != null)
                    {
                        string actiItemKey = GenerateActiDownloadKey((long)activity.actid, KeyActivityPrefix, KeyActivityItemPrefix, (long)actiItem.itemid);
                        _activityDownloadedDict.Remove(actiItemKey);
                    }
                }
            }

            List<Comment> commentList = activity.commentList;
            if (commentList != null)
            {
                for (int i = 0; i < commentList.Count; ++i)
                {
                    Comment comment = commentList[i];
                    if (comment != null && comment.type != null && comment.id != null)
                    {
                        string commentKey = GenerateActiDownloadKey((long)activity.actid, KeyActivityPrefix, KeyActivityCommentPrefix, (long)comment.id);
                        _activityDownloadedDict.Remove(commentKey);
                    }
                }
            }
        }

        /// <summary>
        /// Like the relatives step, this loads the activities on its first call. It then works
        /// through the queue from the end, starting item and comment downloads until the cap is
        /// reached.
        /// </summary>
        private void DownloadDataForActivities()
        {
            if (_rawActivities == null)
            {
                lock (_dbLock)
                {
                    if (_dbBaby != null)
                    {
                        TableActivity table = _dbBaby.ActivityTable;
                        _rawActivities = table.QueryList<Activity>(null, null);
                    }
                }

                _backupInfo.activity = BackupState.DataSyncing;
                _waitActivityNum = (_rawActivities != null) ? _rawActivities.Count : 0;
                _finishActivityNum = 0;
                checkActivitiesDownloadFinished();
            }

            if (_downloadMap.Count >= MaxDownloadCount)
                return;

            int count = _rawActivities.Count;
            if (_rawActivities.Count <= 0)
                return;

            for (int i = count - 1; i >= 0; i--)
            {
                Activity a = _rawActivities[i];
                if (a == null || a.actid == null)
                {
                    _finishActivityNum++;
                    _rawActivities.RemoveAt(i);
                    continue;
                }

                string actdir = Utils.GetSaveFolder(a);
                string folder;
                if (actdir != null)
                    folder = Path.Combine(_photoPath, actdir);
                else
                    folder = _photoPath;

                // finished stays true only if this pass started no download for the activity. An
                // activity whose downloads were all started in earlier passes finds each key in
                // the dictionaries and leaves the queue while its files may still be in flight.
                // That is why checkActivitiesDownloadFinished also waits for
                // _activityDownloadingDict to empty.
                bool finished = true;
                List<ActivityItem> itemList = a.itemList;
                if (itemList != null)
                {
                    for (int j = 0; j < itemList.Count; ++j)
                    {
                        ActivityItem actiItem = itemList[j];
                        if (actiItem != null && actiItem.type != null && actiItem.itemid != null)
                        {
                            string actiItemKey = GenerateActiDownloadKey((long)a.actid, KeyActivityPrefix, KeyActivityItemPrefix, (long)actiItem.itemid);
                            // A key in any of the three dictionaries was handled earlier in this
                            // run and is skipped. Items of other types are skipped without being
                            // recorded.
                            if (!_activityDownloadedDict.ContainsKey(actiItemKey) && !_activityDownloadingDict.ContainsKey(actiItemKey) && !_activityDFNEDict.ContainsKey(actiItemKey))
                            {
                                if (actiItem.type != 0
                                    && actiItem.type != 1
                                    && actiItem.type != 2)
                                    continue;

                                if (!Directory.Exists(folder))
                                    CreateBackupDirectory(folder);

                                if (DownloadFiles(folder, actiItemKey, actiItem.data, null))
                                {
                                    finished = false;
                                    _activityDownloadingDict.Add(actiItemKey, Convert.ToInt64(actiItem.itemid));
                                    // When the cap is hit, this break and the checks below leave
                                    // the activity queued. The next pass resumes with the keys not
                                    // yet recorded.
                                    if (_downloadMap.Count >= MaxDownloadCount)
                                        break;
                                }
                                else
                                {
                                    // There is nothing to wait for, for example an existing or
                                    // .amr file, so the item counts as handled.
                                    _activityDownloadedDict.Add(actiItemKey, Convert.ToInt64(actiItem.itemid));
                                }
                            }
                        }
                    }
                    if (_downloadMap.Count >= MaxDownloadCount)
                        break;
                }

                List<Comment> commentList = a.commentList;
                if (commentList != null)
                {
                    for (int j = 0; j < commentList.Count; ++j)
                    {
                        Comment comment = commentList[j];
                        // Only comments of type 1 carry a file, with its FileData JSON stored in
                        // text.
                        if (comment != null && comment.type != null && comment.type == 1 && comment.id != null)
                        {
                            string commentKey = GenerateActiDownloadKey((long)a.actid, KeyActivityPrefix, KeyActivityCommentPrefix, (long)comment.id);
                            if (!_activityDownloadedDict.ContainsKey(commentKey) && !_activityDownloadingDict.ContainsKey(commentKey) && !_activityDFNEDict.ContainsKey(commentKey))
                            {
                                if (!Directory.Exists(folder))
                                    CreateBackupDirectory(folder);

                                if (DownloadFiles(folder, commentKey, comment.text, null))
                                {
                                    finished = false;
                                    _activityDownloadingDict.Add(commentKey, Convert.ToInt64(comment.id));
                                    if (_downloadMap.Count >= MaxDownloadCount)
                                        break;
                                }
                                else
                                {
                                    _activityDownloadedDict.Add(commentKey, Convert.ToInt64(comment.id));
                                }
                            }
                        }
                    }
                    if (_downloadMap.Count >= MaxDownloadCount)
                        break;
                }

                if (finished)
                {
                    RemoveFromActivityDownloadedDict(a);
                    _rawActivities.RemoveAt(i);
                    _finishActivityNum++;
                    checkActivitiesDownloadFinished();
                }
            }

            // Called even when nothing changed; SendBackupEvent drops the event when the progress
            // value is the same.
            checkActivitiesDownloadFinished();
        }

        /// <summary>
        /// Reports the activities synced during the database phase, and the files downloaded once
        /// _backupData is set.
        /// </summary>
        private void SendBackupInfoEvent()
        {
            if (OnBackupInfo != null)
            {
                BackupInfoEventArgs e = new BackupInfoEventArgs(ID, _backupData, _backupData ? _backupFileNum : _backupActivityNum);
                OnBackupInfo(this, e);
            }
        }

        /// <summary>
        /// During Backuping, progress is _baseProgress, plus 1 when avatar and cover are both
        /// Finished, plus 93 scaled by finished over waiting relatives and activities, capped at
        /// 100. The event is skipped when the value didn't change. Example: 4 sections stored,
        /// avatar and cover done, and 30 of 60 finished gives 4 + 1 + 46 = 51, since 30*93/60 =
        /// 46.5 is truncated. In other states the event is raised on each call.
        /// </summary>
        private void SendBackupEvent()
        {
            if (_backupState == BabyBackupState.Backuping)
            {
                int oldProgress = _backupProgress;
                _backupProgress = _baseProgress;
                if (_stateAvatar == BackupState.Finished && _stateCover == BackupState.Finished)
                    _backupProgress++;

                int count = _waitActivityNum + _waitRelativeNum;
                // The data share is added only when there are activities to wait for; relatives
                // alone don't move it.
                if (count > 0 && _waitActivityNum > 0)
                {
                    int finished = _finishActivityNum + _finishRelativeNum;
                    if (finished > count)
                        finished = count;
                    _backupProgress += (int)((finished * DataProgress * 1.0) / count);
                }

                if (_backupProgress > 100)
                    _backupProgress = 100;

                if (oldProgress == _backupProgress)
                    return;
            }

            if (Backup != null)
            {
                BackupEventArgs e = new BackupEventArgs(ID, _backupState, _backupProgress);
                Backup(this, e);
            }
        }

        /// <summary>
        /// Recursively copies a folder tree, overwriting existing files. Errors are logged and
        /// rethrown to the caller.
        /// </summary>
        private void CopyDir(String srcPath, String aimPath)
        {
            try
            {
                // 检查目标目录是否以目录分割字符结束如果不是则添加
                if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
                {
                    aimPath += Path.DirectorySeparatorChar;
                }
                // 判断目标目录是否存在如果不存在则新建
                if (!Directory.Exists(aimPath))
                {
                    Directory.CreateDirectory(aimPath);
                }
                // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
                string[] fileList = Directory.GetFileSystemEntries(srcPath);
                foreach (string file in fileList)
                {
                    //先当作目录处理如果存在这个目录就递归Copy该目录下面的文件

                    if (Directory.Exists(file))
                    {
                        CopyDir(file, aimPath + Path.GetFileName(file));
                    }
                    //否则直接Copy文件
                    else
                    {
                        File.Copy(file, aimPath + Path.GetFileName(file), true);
                    }
                }
            }
            catch (Exception ex)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);
                throw;
            }
        }

        /// <summary>
        /// Reads all activities, orders them for the book, lays them out into books, and writes a
        /// bookshelf page plus one HTML page per book. When DesktopLNK was set, it then adds a
        /// desktop shortcut.
        /// </summary>
        private void CreateBook()
        {
            List<Activity> actiList = null;
            lock (_dbLock)
            {
                if (_dbBaby != null)
                {
                    TableActivity actiTable = _dbBaby.ActivityTable;
                    actiList = actiTable.QueryList<Activity>(null, "actiTime desc");
                }
            }
            if (actiList != null)
            {
                string dataJSFolder = Path.Combine(_dataPath, FolderJS);
                string dataJSFile = Path.Combine(dataJSFolder, JSFile);
                string bookHTML = Path.Combine(_backupPath, StartFile);

                // Sorts newer years first and, within a year, later quarters first. Inside one
                // quarter the order is ascending by day of year, so day 40 comes before day 70. A
                // missing actiTime counts as 0.
                actiList.Sort(delegate(Activity big, Activity sml)
                {
                    long bigActiTime = big.actiTime.HasValue ? big.actiTime.Value : 0;
                    long smlActiTime = sml.actiTime.HasValue ? sml.actiTime.Value : 0;
                    DateTime bigDate = Utils.UNIXTimeToDateTime(bigActiTime);
                    // Quarter index 0-3 from the month; for example, month 5 gives (5-1)/3 = 1.
                    int bigQuarter = (bigDate.Month - 1) / 3;
                    DateTime smlDate = Utils.UNIXTimeToDateTime(smlActiTime);
                    int smlQuarter = (smlDate.Month - 1) / 3;
                    if (bigDate.Year == smlDate.Year)
                    {
                        if (bigQuarter == smlQuarter)
                            return bigDate.DayOfYear - smlDate.DayOfYear;
                        return smlQuarter - bigQuarter;
                    }
                    return smlDate.Year - bigDate.Year;
                });

                // BookMaker lays each activity onto pages in the sorted order, and empty pages are
                // then dropped.
                BookMaker bookMaker = new BookMaker();
                bookMaker.BabyData = _babyData;
                foreach (Activity act in actiList)
                    bookMaker.DoLayout(act);
                bookMaker.CleanEmptyPage();
                // Reports 99 before the HTML is written. RunBackup sets 100 after the state has
                // been saved.
                if (Backup != null)
                {
                    BackupEventArgs e = new BackupEventArgs(ID, _backupState, 99);
                    Backup(this, e);
                }

                // The bookshelf page is written to the backup root from the bookhome.htl template,
                // so its photo and thumbnail paths are relative to the root.
                using (BookShelfOut bsOut = new BookShelfOut())
                {
                    bsOut.FileTypeList = FileUrlUtil.FileTypeList;
                    bsOut.FarmDataList = FileUrlUtil.FarmDataList;
                    bsOut.PhotoPath = "./" + FolderPhoto;
                    bsOut.ThumbnailPath = "./" + FolderData + "/" + FolderThumbnail;
                    bsOut.ThumbnailFullPath = Path.Combine(_dataPath, FolderThumbnail);
                    string bookhtl = Path.Combine(Path.Combine(_dataPath, "htl"), "bookhome.htl");
                    bsOut.Start(bookhtl, bookHTML);
                    bsOut.OutBabyData(bookMaker.BabyData);
                    bsOut.OutBookList(bookMaker.BookList);
                    bsOut.Finish();
                }

                // Each book goes to book-data\book<i>.html, one folder down, so photos are reached
                // through ../photos and thumbnails through ./thumbnail.
                string bookhtl1 = Path.Combine(Path.Combine(_dataPath, "htl"), "book.htl");
                for (int i = 0; i < bookMaker.BookList.Count; i++)
                {
                    Book.Book book = bookMaker.BookList[i];
                    String bookFileName = Path.Combine(_dataPath, string.Format("book{0}.html", i));
                    using (BookOut bookOut = new BookOut())
                    {
                        bookOut.FileTypeList = FileUrlUtil.FileTypeList;
                        bookOut.FarmDataList = FileUrlUtil.FarmDataList;
                        bookOut.PhotoPath = "../" + FolderPhoto;
                        bookOut.ThumbnailPath = "./" + FolderThumbnail;
                        bookOut.ThumbnailFullPath = Path.Combine(_dataPath, FolderThumbnail);
                        bookOut.Start(bookhtl1, bookFileName);
                        bookOut.OutBabyData(bookMaker.BabyData);
                        bookOut.OutBook(book);
                        bookOut.Finish();
                    }
                }
            }

            /******************
             * create windows shortcut on the desktop
             *******************/
            if (_desktopLNK)
            {
                // Creates a .lnk on the desktop, named after BackupFolder, that opens
                // babybook.html. Any failure is logged and doesn't change the backup result.
                try
                {
                    string nameBackup = BackupFolder;
                    string nameLink = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), nameBackup + ".lnk");
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
                    IWshRuntimeLibrary.IWshShortcut ws = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(nameLink);
                    ws.TargetPath = Path.Combine(_backupPath, StartFile);
                    ws.WorkingDirectory = _backupPath;
                    ws.WindowStyle = 1;
                    ws.Description = string.Format(Resource.BookLNKDes, nameBackup);

                    // The shortcut icon is made from the avatar already downloaded to the
                    // thumbnail folder, converted to an .ico named after the file's secret.
                    // Without that file, the shortcut keeps its default icon.
                    string avatar = (_babyData.avatar != null) ? _babyData.avatar : _babyData.defAvatar;
                    string savePath = Path.Combine(_dataPath, FolderThumbnail);
                    FileData fd = Json.FromJson<FileData>(avatar);
                    if (fd != null && fd.fid != null)
                    {
                        string[] urlList = FileUrlUtil.GetFileUrl(fd);
                        if (urlList != null)
                        {
                            string filename = HTMLOut.ChangeExt(urlList[1], ".avatar");
                            string filefullname = Path.Combine(savePath, filename);
                            if (File.Exists(filefullname))
                            {
                                {
                                    string icofile = Path.Combine(savePath, fd.secret + ".ico");
                                    if (ImageUtil.ImageToIcon(filefullname, icofile))
                                        ws.IconLocation = icofile;
                                }
                            }
                        }
                    }

                    ws.Save();
                }
                catch (Exception ex)
                {
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);
                }
            }
        }

        /// <summary>
        /// Copies the WebContent folder next to the application into the backup root. Errors are
        /// logged and the method still returns true, so a failed copy doesn't stop the backup.
        /// </summary>
        private bool CopyJSContent()
        {
            try
            {
                string jsFolder = Path.Combine(Application.StartupPath, "WebContent");
                CopyDir(jsFolder, _backupPath);
            }
            catch (Exception ex)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);                
            }

            return true;
        }

        /// <summary>
        /// Worker body started by StartBackup. It sets up the folders and the database and restores
        /// or resets the saved section states. It then loops: finish and build the book, stop on
        /// failure, send database requests, wait for them, or run one data-phase pass. The outcome
        /// sets State to Idle, Failed or Canceled.
        /// </summary>
        private void RunBackup(object data)
        {
            _waitActivityNum = 0;
            _finishActivityNum = 0;
            _waitRelativeNum = 0;
            _finishRelativeNum = 0;
            _baseProgress = 0;
            _backupActivityNum = 0;
            _backupFileNum = 0;
            _backupData = false;

            // A missing root path or missing baby data fails the run before anything touches the
            // disk.
            if (string.IsNullOrEmpty(_backupPath) || _babyData == null || _babyData.bid == null)
            {
                _backupState = BabyBackupState.Failed;
                SendBackupEvent();
                return;
            }

            if (!CreateBackupDirectory())
            {
                _backupState = BabyBackupState.Failed;
                SendBackupEvent();
                return;
            }

            if (!CopyJSContent())
            {
                _backupState = BabyBackupState.Failed;
                SendBackupEvent();
                return;
            }

            string nameDB = GetDBFullName();

            // Any handle left open is closed and replaced by a fresh one for this run.
            lock (_dbLock)
            {
                if (_dbBaby != null)
                {
                    _dbBaby.Close();
                    _dbBaby = null;
                }
                _dbBaby = new DbBaby(nameDB);
                _dbBaby.Open();
            }

            // The data-phase queues and the avatar and cover states start empty for each run, even
            // when section states are restored.
            TableBackupStates backupStates = _dbBaby.BackupStates;
            System.Threading.Monitor.Enter(_stateLock);
            _rawActivities = null;
            _activityDownloadingDict.Clear();
            _activityDownloadedDict.Clear();
            _activityDFNEDict.Clear();
            _rawRelatives = null;
            _downloadingRelatives = null;

            _stateAvatar = BackupState.Wait;
            _stateCover = BackupState.Wait;
            try
            {
                _backupInfo = backupStates.GetBackupInfo();
                _backupInfo.CheckState();
                // The saved states are kept only if the saved start is set and less than
                // 360000000000 ticks old, at 100 ns per tick. Otherwise a new start is stamped,
                // the states are reset and saved. Example: a run stopped two hours ago keeps its
                // states, while one stopped eleven hours ago starts over.
                if (_backupInfo.startTime <= 0 || (DateTime.UtcNow.Ticks - _backupInfo.startTime) > 360000000000)
                {
                    //十小时，以后可能会有备份时间特别长的，可能需要重新修改。
                    _backupInfo.startTime = DateTime.UtcNow.Ticks;
                    _backupInfo.ResetState();
                    backupStates.UpdateBackupInfo(_backupInfo);
                }

                // Sections already at DbFinished or beyond count toward _baseProgress. This relies
                // on Finished being ordered after DbFinished in BackupState.
                if (_backupInfo.activity >= BackupState.DbFinished)
                    _baseProgress++;
                if (_backupInfo.relative >= BackupState.DbFinished)
                    _baseProgress++;
                if (_backupInfo.growth >= BackupState.DbFinished)
                    _baseProgress++;
                if (_backupInfo.vaccine >= BackupState.DbFinished)
                    _baseProgress++;

                _backupInfo.retryNum = 0;
            }
            finally
            {
                System.Threading.Monitor.Exit(_stateLock);
            }

            // Restored progress is reported before the loop starts.
            if (_baseProgress > 0)
                SendBackupEvent();

            // _updateTime starts from the saved value, so a run that syncs no new activities keeps
            // it.
            _updateTime = (_startTime > 0) ? _startTime : _backupInfo.updateTime;
            bool createdBook = false;
            // Each pass holds _stateLock, and Monitor.Wait releases it while the worker sleeps so
            // callbacks can change state and pulse it awake. The order of checks matters:
            // completion comes before failure, and no download starts while any section is still
            // requesting or syncing.
            while (!_backupAbort)
            {
                System.Threading.Monitor.Enter(_stateLock);
                try
                {
                    if (IsCompleted())
                    {
                        CreateBook();
                        createdBook = true;
                        break;
                    }
                    else if (IsFailed())
                    {
                        Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to backup");

                        break;
                    }
                    else if (syncDatabase())
                    {
                        System.Threading.Monitor.Wait(_stateLock);
                        continue;
                    }
                    else if (IsSyncingDatabase())
                    {
                        System.Threading.Monitor.Wait(_stateLock);
                        continue;
                    }
                    else
                    {
                        // Reaching this branch means every section has passed its database step,
                        // so the data phase begins. Setting _backupData once switches BackupCount
                        // to the file count.
                        DeleteActivityFile();
                        if (!_backupData)
                        {
                            _backupData = true;
                            SendBackupInfoEvent();
                        }

                        // With both download slots busy, the worker sleeps until DownloadFinished
                        // or StopBackup pulses.
                        if (_downloadMap.Count >= MaxDownloadCount)
                        {
                            System.Threading.Monitor.Wait(_stateLock);
                            continue;
                        }

                        // Each step checks the cap itself, and the relatives queue is served
                        // before the activities.
                        if (_stateAvatar == BackupState.Wait)
                            DownloadAvatar();
                        if (_stateCover == BackupState.Wait)
                            DownloadCover();
                        DownloadDataForRelatives();
                        DownloadDataForActivities();
                    }
                }
                catch (Exception ex)
                {
                    // An exception in a pass ends the loop, and the run then ends as failed or
                    // canceled.
                    Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);
                    Console.WriteLine("{0} Exception caught.", ex);
                    break;
                }
                finally
                {
                    System.Threading.Monitor.Exit(_stateLock);
                }
            }

            // On failure or cancel, the section states are saved as they are so a run started soon
            // after can continue from them, and the working queues are cleared.
            if (!createdBook)
            {
                System.Threading.Monitor.Enter(_stateLock);
                try
                {
                    backupStates.UpdateBackupInfo(_backupInfo);
                }
                finally
                {
                    _rawActivities = null;
                    _activityDownloadingDict.Clear();
                    _activityDownloadedDict.Clear();
                    _activityDFNEDict.Clear();
                    _rawRelatives = null;
                    _downloadingRelatives = null;
                    System.Threading.Monitor.Exit(_stateLock);
                }

                if (_backupAbort)
                    _backupState = BabyBackupState.Canceled;
                else
                    _backupState = BabyBackupState.Failed;
                SendBackupEvent();
            }
            else
            {
                // On success, the start time moves to lastStartTime and startTime is cleared so
                // the next run starts fresh. _updateTime is saved as the next incremental sync
                // point.
                System.Threading.Monitor.Enter(_stateLock);
                try
                {
                    _backupInfo.lastStartTime = _backupInfo.startTime;
                    _backupInfo.lastFinishedTime = DateTime.UtcNow.Ticks;
                    _backupInfo.startTime = 0;
                    _backupInfo.updateTime = _updateTime;
                    backupStates.UpdateBackupInfo(_backupInfo);
                }
                finally
                {
                    _rawActivities = null;
                    _activityDownloadingDict.Clear();
                    _activityDownloadedDict.Clear();
                    if (_activityDFNEDict.Count > 0)
                    {
                        foreach (KeyValuePair<string, long> kvp in _activityDFNEDict)
                        {
                            Console.WriteLine(kvp.Key);
                        }
                    }

                    _activityDFNEDict.Clear();
                    _rawRelatives = null;
                    _downloadingRelatives = null;
                    System.Threading.Monitor.Exit(_stateLock);
                }

                // Progress is set to 100 directly, since SendBackupEvent only recomputes it while
                // Backuping.
                _backupState = BabyBackupState.Idle;
                _backupProgress = 100;
                SendBackupEvent();
            }

            // The database is closed whatever the outcome; StopBackup also closes it.
            lock (_dbLock)
            {
                if (_dbBaby != null)
                {
                    _dbBaby.Close();
                    _dbBaby = null;
                }
            }
        }
    }
}
