/*
 * Keeps a queue of locally created activities and sends them to the cloud from one background
 * thread in two phases. First, each media item of an activity in the UploadFiles state is handed
 * to a FileUploadMgr. Once all of an activity's files are uploaded, a "/acti/new" post creates the
 * activity on the server. Public calls, file-upload callbacks and the cloud callback change the
 * shared LocalActicities collection and flags under _syncLock, write the activity back to the
 * local activity table, and pulse the lock so the worker loop wakes up. Progress and finished
 * events are raised after the lock is released.
 */
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Database;
using System;
using System.Threading;
using System.Collections.Generic;

namespace BELMEZA.NorriLor.Engine
{
    public delegate void ActivityUploadFinishedEventHandler(object sender, ActivityUploaderEventArgs e);
    public delegate void ActivityUploadProgressEventHandler(object sender, ActivityUploaderEventArgs e);
    public delegate void UploadProgressEventHandler(object sender, UploadProgressEventArgs e);
    public class ActivityUploader : IDisposable
    {
        readonly DbCommon _dbCommon;
        /// <summary>
        /// The single worker running RunUpload; the constructor starts it and Dispose joins it.
        /// </summary>
        Thread _uploadThread;
        /// <summary>
        /// The worker checks this at the top of each pass and before each wait; only Dispose sets
        /// it, and it does so while holding the lock.
        /// </summary>
        volatile bool _uploadAbort;
        /// <summary>
        /// Starts true so the worker's first pass reloads unfinished activities stored by earlier
        /// runs; LoadActivitiesFromDB clears it, so the reload happens once.
        /// </summary>
        volatile bool _loadFromDB;
        /// <summary>
        /// Set whenever an activity may have files waiting; the worker scans for waiting items only
        /// while it is true and clears it after one full scan.
        /// </summary>
        volatile bool _needUploadFiles;
        private LocalActicities _localActicities;
        /// <summary>
        /// Guards _localActicities and the flags; the worker also waits on this monitor, and every
        /// state change pulses it.
        /// </summary>
        private object _syncLock = new object();
        private FileUploadMgr _fileUploadMgr;

        #region 事件
        public event ActivityUploadFinishedEventHandler ActivityUploadFinished;
        public event ActivityUploadProgressEventHandler ActivityUploadProgress;
        public event UploadProgressEventHandler UploadProgress;
        #endregion

        #region 构造方法
        /// <summary>
        /// The worker thread starts before the constructor returns, so its first pass can run the
        /// database reload concurrently with the caller's first AddActivity.
        /// </summary>
        internal ActivityUploader(DbCommon dbCommon)
        {
            this._dbCommon = dbCommon;
            this._localActicities = new LocalActicities();
            this._fileUploadMgr = new FileUploadMgr();
            this._fileUploadMgr.UploadFinished += new FileUploadFinishedEventHandler(UploadFinishedEvent);
            this._fileUploadMgr.UploadProgress += new FileUploadProgressEventHandler(UploadProgressEvent);
            this._uploadAbort = false;
            this._loadFromDB = true;
            this._needUploadFiles = true;
            this._uploadThread = new Thread(new ParameterizedThreadStart(RunUpload));
            this._uploadThread.Start(null);
        }
        #endregion

        #region 析构
        ~ActivityUploader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;
        /// <summary>
        /// On the explicit path (disposing true), the file manager is disposed and the worker is
        /// stopped. Setting the abort flag and calling PulseAll under the lock wakes the worker
        /// from either of its waits. The worker then leaves its loop, so the Join returns. On the
        /// finalizer path, the object is only marked disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // 看看 Dispose() 是否已被调用
            if (_disposed)
            {
                return;
            }
            try
            {
                if (disposing)
                {
                    this._fileUploadMgr.Dispose();
                    // 释放您拥有的所有其它资源。
                    Monitor.Enter(_syncLock);
                    this._uploadAbort = true;
                    Monitor.PulseAll(_syncLock);//所有线程从Wait返回
                    Monitor.Exit(_syncLock);
                    this._uploadThread.Join();
                    this._uploadThread = null;
                }
            }
            finally
            {
                _disposed = true;
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Asks the collection to reset the activity; null means nothing matched this bid and
        /// actId, and the method returns false. A match is forced back to UploadFiles, so
        /// CheckActivity marks every non-uploaded media item Waiting. The activity is saved, the
        /// files flag is set, and the pulse makes the worker rescan.
        /// </summary>
        public bool Reupload(long bid, long actId)
        {
            Monitor.Enter(_syncLock);
            LocalActivity acti = this._localActicities.Reupload(bid, actId);
            if (acti != null)
            {
                acti.Activity.local = (int)LocalActivityState.UploadFiles;
                CheckActivity(acti.Activity);
                TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
                locActTable.Update(acti.Activity);
                this._needUploadFiles = true;
                Monitor.PulseAll(_syncLock);
                Monitor.Exit(_syncLock);
                return true;
            }
            else
            {
                Monitor.Exit(_syncLock);
                return false;
            }
        }

        /// <summary>
        /// Removes the activity from memory and deletes its row by actid. No pulse follows, since
        /// removal gives the worker nothing new to do.
        /// </summary>
        public bool Delete(long bid, long actId)
        {
            Monitor.Enter(_syncLock);
            LocalActivity acti = this._localActicities.Delete(bid, actId);
            if (acti != null)
            {
                TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
                locActTable.Delete(acti.Activity.actid.Value);
                Monitor.Exit(_syncLock);
                return true;
            }
            else
            {
                Monitor.Exit(_syncLock);
                return false;
            }
        }

        /// <summary>
        /// This and the query methods below delegate to the collection without taking _syncLock.
        /// </summary>
        public bool IsUploading()
        {
            return this._localActicities.IsHaveWaiting();
        }

        public bool ExistNoUploaded()
        {
            return this._localActicities.ExistNoUploaded();
        }

        /// <summary>
        /// Overall upload percentage for the given bid, as computed by the collection; the same
        /// value is sent in UploadProgress events.
        /// </summary>
        public int GetProgress(long babyID)
        {
            return this._localActicities.GetUploadProgress(babyID);
        }

        public int GetUploadingCount(long babyID)
        {
            return this._localActicities.GetUploadingCount(babyID);
        }

        public int GetFailedCount(long babyID)
        {
            return this._localActicities.GetFailedCount(babyID);
        }

        public int GetSucceedCount(long babyID)
        {
            return this._localActicities.GetSucceedCount(babyID);
        }

        public LocalActivity[] GetUploadingActivities(long babyID)
        {
            return this._localActicities.GetUploadingActivities(babyID);
        }

        public LocalActivity[] GetFailedActivities(long babyID)
        {
            return this._localActicities.GetFailedActivities(babyID);
        }

        public LocalActivity[] GetSucceedActivities(long babyID)
        {
            return this._localActicities.GetSucceedActivities(babyID);
        }
        #endregion

        #region 函数

        /// <summary>
        /// Inserts the row first, then lets CheckActivity normalise the states; an activity with no
        /// items goes straight to CreateActivity and its row is updated again. The activity is then
        /// registered under its bid and the worker is woken. Requires activity.bid to have a value.
        /// </summary>
        internal void AddActivity(Activity activity)
        {
            // 记录在数据库中
            TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
            locActTable.Insert(activity);
            CheckActivity(activity);

            Monitor.Enter(_syncLock);
            this._needUploadFiles = true;
            this._localActicities.Add(activity.bid.Value, activity);
            Monitor.PulseAll(_syncLock);
            Monitor.Exit(_syncLock);
        }

        /// <summary>
        /// Called by FileUploadMgr when a file ends, successfully or not. The bid, actid and
        /// itemIndex stamped on LocalFileData by the worker identify the item. The collection
        /// records the result and the server response and returns the activity, or null if none
        /// matched. The pulse lets the worker's second phase see that all files may now be done.
        /// ActivityUploadFinished fires only when the activity's progress is exactly 100.
        /// </summary>
        private void UploadFinishedEvent(Object sender, FileUploaderEventArgs e)
        {
            LocalFileData locFileData = e.FileData;
            FileDataRes fileDataRes = e.Res;
            Monitor.Enter(_syncLock);
            LocalActivity act = this._localActicities.UploadFileFinished(e.Result, fileDataRes, locFileData.bid, locFileData.actid, locFileData.itemIndex, locFileData.filePath);
            if (act != null)
            {
                TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
                locActTable.Update(act.Activity);
            }
            Monitor.PulseAll(_syncLock);
            Monitor.Exit(_syncLock);
            if (act != null)
            {
                int prog = act.Progress;
                ActivityUploaderEventArgs args = new ActivityUploaderEventArgs(e.Result, locFileData.bid, locFileData.actid, prog);
                if (ActivityUploadProgress != null)
                    ActivityUploadProgress(this, args);
                if (ActivityUploadFinished != null && prog == 100)
                    ActivityUploadFinished(this, args);
                if (UploadProgress != null)
                {
                    UploadProgressEventArgs eventArgs = new UploadProgressEventArgs(locFileData.bid, this._localActicities.GetUploadProgress(locFileData.bid),
                        this._localActicities.GetUploadingCount(locFileData.bid) == 0);
                    UploadProgress(this, eventArgs);
                }
            }
        }

        private void UploadProgressEvent(Object sender, FileUploaderEventArgs e)
        {
            LocalFileData locFileData = e.FileData;
            // Rounds the file's byte ratio to a whole percent, e.g. 3 of 8 bytes gives 37.5 + 0.5
            // = 38.
            int progress = (int)(e.CompletedLength * 100.0 / e.Length + 0.5);
            // Only progress changes here, so there is no table write and no pulse.
            Monitor.Enter(_syncLock);
            LocalActivity act = this._localActicities.UploadProgress(locFileData.bid, locFileData.actid, locFileData.itemIndex, progress);
            Monitor.Exit(_syncLock);
            if (act != null)
            {
                if (ActivityUploadProgress != null)
                {
                    ActivityUploaderEventArgs args = new ActivityUploaderEventArgs(e.Result, locFileData.bid, locFileData.actid, act.Progress);
                    ActivityUploadProgress(this, args);
                }
                if (UploadProgress != null)
                {
                    UploadProgressEventArgs eventArgs = new UploadProgressEventArgs(locFileData.bid, this._localActicities.GetUploadProgress(locFileData.bid),
                        this._localActicities.GetUploadingCount(locFileData.bid) == 0);
                    UploadProgress(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Maps a missing state or CreateActivity to UploadFiles, and Creating back to
        /// CreateActivity, so an interrupted server create is posted again. Other states are left
        /// as they are. For an UploadFiles activity with items, each item not yet Uploaded becomes
        /// Waiting if it is video, image or audio; any other type is marked Uploaded, since it has
        /// no file to send. An activity with a null or empty item list is set to CreateActivity and
        /// saved.
        /// </summary>
        private void CheckActivity(Activity acti)
        {
            if (!acti.local.HasValue || acti.local.Value == (int)LocalActivityState.CreateActivity)
                acti.local = (int)LocalActivityState.UploadFiles;
            else if (acti.local.Value == (int)LocalActivityState.Creating)
                acti.local = (int)LocalActivityState.CreateActivity;

            //检查文件有没有上传完成，未完成的继续传
            if (acti.itemList != null && acti.itemList.Count > 0)
            {
                if (acti.local.Value == (int)LocalActivityState.UploadFiles)
                {
                    foreach (ActivityItem item in acti.itemList)
                    {
                        if (item.local == (int)LocalItemState.Uploaded)
                            continue;
                        if (item.type == (int)ActivityItemType.Video || item.type == (int)ActivityItemType.Image || item.type == (int)ActivityItemType.Audio)
                            item.local = (int)LocalItemState.Waiting;
                        else
                            item.local = (int)LocalItemState.Uploaded;
                    }
                }
            }
            else
            {
                acti.local = (int)LocalActivityState.CreateActivity;
                TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
                locActTable.Update(acti);
            }
        }

        /// <summary>
        /// Runs on the worker thread; the table query happens before the lock is taken. Each stored
        /// activity is normalised by CheckActivity, and only those neither Uploaded nor Canceled
        /// are queued. The files flag is set in finally so the worker scans even if queuing throws
        /// partway. _loadFromDB is cleared even when the table is empty.
        /// </summary>
        private void LoadActivitiesFromDB()
        {
            TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
            List<Activity> activities = locActTable.QueryLocalActivityList();
            if (activities.Count > 0)
            {
                Monitor.Enter(_syncLock);
                try
                {
                    foreach (var act in activities)
                    {
                        if (null != act)
                        {
                            CheckActivity(act);
                            if (act.local.Value != (int)LocalActivityState.Uploaded && act.local.Value != (int)LocalActivityState.Canceled)
                                this._localActicities.Add(act.bid.Value, act);
                        }
                    }
                }
                finally
                {
                    this._needUploadFiles = true;
                    Monitor.Exit(_syncLock);
                }
            }
            this._loadFromDB = false;
        }

        /// <summary>
        /// Returns the value for key unboxed as long, or defaultValue if the key is missing or the
        /// value is null. A value boxed as another type, such as int, fails the unboxing cast; the
        /// exception is caught and the default is returned.
        /// </summary>
        private long GetInt64(Dictionary<string, object> cmdParams, String key, long defaultValue)
        {
            long ret = defaultValue;
            try
            {
                object obj = cmdParams[key];
                if (obj != null)
                    ret = (long)obj;
            }
            catch (Exception e)
            {

                Console.WriteLine("{0} Exception caught.", e);
            }
            return ret;
        }

        /// <summary>
        /// Runs when the server's create call answers. The collection records the result for bid
        /// and actId, and the activity row is saved. Because this is the last step,
        /// ActivityUploadFinished fires whatever the progress value is.
        /// </summary>
        private void NewActivityDone(BTError result, long actId, long bid, Activity activity)
        {
            Monitor.Enter(_syncLock);
            LocalActivity act = this._localActicities.NewActivityDone(result, bid, actId);
            if (act != null)
            {
                TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
                locActTable.Update(act.Activity);
            }
            Monitor.PulseAll(_syncLock);
            Monitor.Exit(_syncLock);
            if (act != null)
            {
                int prog = act.Progress;
                ActivityUploaderEventArgs args = new ActivityUploaderEventArgs(result, bid, actId, prog);
                if (ActivityUploadProgress != null)
                    ActivityUploadProgress(this, args);
                if (ActivityUploadFinished != null)
                    ActivityUploadFinished(this, args);
                if (UploadProgress != null)
                {
                    UploadProgressEventArgs eventArgs = new UploadProgressEventArgs(bid, this._localActicities.GetUploadProgress(bid),
                        this._localActicities.GetUploadingCount(bid) == 0);
                    UploadProgress(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// Only "/acti/new" is handled; actid and bid are read back from the parameters
        /// CreateActivity sent, and a missing one becomes 0.
        /// </summary>
        private void CloudRequestCallback(string cmd, Dictionary<string, object> cmdParams, BTError result, Object data)
        {
            switch (cmd)
            {
                case "/acti/new":
                    long actId = GetInt64(cmdParams, "actid", 0);
                    long bid = GetInt64(cmdParams, "bid", 0);
                    NewActivityDone(result, actId, bid, data as Activity);
                    break;
            }
        }

        /// <summary>
        /// Posts actid and bid with the activity as the body and expects a NewActivityRes; the
        /// outcome comes back through CloudRequestCallback. The worker calls this while it holds
        /// _syncLock.
        /// </summary>
        private void CreateActivity(Activity acti)
        {
            Dictionary<string, object> parms = new Dictionary<string, object>();
            parms.Add("actid", acti.actid.Value);
            parms.Add("bid", acti.bid.Value);
            new CloudCommand().RunPost("/acti/new", parms, acti, typeof(NewActivityRes), new CloudCommandCallback(this.CloudRequestCallback));
        }
        #endregion

        #region 运行

        /// <summary>
        /// Each pass reloads from the database if needed, then waits if no activity is waiting.
        /// Otherwise it hands out waiting files, posts creates for activities whose files are done,
        /// and waits unless more files were flagged in the meantime.
        /// </summary>
        private void RunUpload(object data)
        {
            while (!this._uploadAbort)
            {
                if (this._loadFromDB)
                    LoadActivitiesFromDB();
                Monitor.Enter(_syncLock);
                try
                {
                    // With nothing waiting, the worker sleeps until AddActivity, Reupload, a
                    // callback or Dispose pulses; continue then rechecks the abort flag.
                    if (this._localActicities.WaitingCount <= 0)
                    {
                        // Dispose may have pulsed before this thread waits; then it must not wait.
                        if (!this._uploadAbort)
                            Monitor.Wait(_syncLock);
                        continue;
                    }
                }
                finally
                {
                    Monitor.Exit(_syncLock);
                }
                //先上传文件
                if (this._needUploadFiles)
                {
                    Monitor.Enter(_syncLock);
                    BabyActicities[] babyActs = this._localActicities.BabyActicities;
                    if (babyActs != null)
                    {
                        foreach (BabyActicities bAct in babyActs)
                        {
                            LocalActivity[] locActs = bAct.LocalActicities;
                            if (locActs != null)
                            {
                                foreach (LocalActivity locAct in locActs)
                                {
                                    Activity acti = locAct.Activity;
                                    if (acti.local == (int)LocalActivityState.UploadFiles)
                                    {
                                        // An item's data holds the LocalFileData as JSON. A parsed
                                        // item is marked Uploading and stamped with bid, actid and
                                        // its index so the finish callback can find it again. Data
                                        // that fails to parse marks the item Uploaded so it cannot
                                        // block the create.
                                        for (int i = 0; i < acti.itemList.Count; i++)
                                        {
                                            ActivityItem item = acti.itemList[i];
                                            if (item.local == (int)LocalItemState.Waiting)
                                            {
                                                LocalFileData locFileData = Json.FromJson(item.data, typeof(LocalFileData)) as LocalFileData;
                                                if (locFileData != null)
                                                {
                                                    item.local = (int)LocalItemState.Uploading;

                                                    locFileData.bid = acti.bid.Value;
                                                    locFileData.actid = acti.actid.Value;
                                                    locFileData.itemIndex = i;

                                                    this._fileUploadMgr.UploadFile(locFileData);
                                                }
                                                else
                                                    item.local = (int)LocalItemState.Uploaded;
                                            }
                                        }
                                        // The activity moves to CreateActivity as soon as its
                                        // files are handed off; the second phase still holds the
                                        // create back until isActivityFilesUploaded is true.
                                        acti.local = (int)LocalActivityState.CreateActivity;
                                        TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
                                        locActTable.Update(acti);
                                    }
                                }
                            }
                        }
                    }
                    // Cleared only after the full scan; AddActivity, Reupload or the database
                    // reload set it again.
                    this._needUploadFiles = false;
                    Monitor.Exit(_syncLock);
                }
                //创建活动
                Monitor.Enter(_syncLock);
                try
                {
                    BabyActicities[] babyActs = this._localActicities.BabyActicities;
                    if (babyActs != null)
                    {
                        foreach (BabyActicities bAct in babyActs)
                        {
                            LocalActivity[] locActs = bAct.LocalActicities;
                            if (locActs != null)
                            {
                                foreach (LocalActivity locAct in locActs)
                                {
                                    Activity acti = locAct.Activity;
                                    // Only activities whose files are all uploaded are posted.
                                    // Each is moved to Creating and saved, so later passes do not
                                    // post it twice; after a restart, CheckActivity turns Creating
                                    // back into CreateActivity.
                                    if (acti.local == (int)LocalActivityState.CreateActivity && locAct.isActivityFilesUploaded())
                                    {
                                        CreateActivity(acti);
                                        acti.local = (int)LocalActivityState.Creating;
                                        TableLocalActivity locActTable = this._dbCommon.LocalActivityTable;
                                        locActTable.Update(acti);
                                    }
                                }
                            }
                        }
                    }
                    // The wait is skipped when files were flagged during this pass or abort was
                    // requested, so the loop goes straight to its next check.
                    if (!this._needUploadFiles && !this._uploadAbort)
                        Monitor.Wait(_syncLock);
                }
                finally
                {
                    Monitor.Exit(_syncLock);
                }
            }
        }
        #endregion
    }
}
