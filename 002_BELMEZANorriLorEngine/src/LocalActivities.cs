/*
 * Tracks upload progress for activities and their attachments, grouped by baby id. LocalActivity
 * wraps one Activity and derives a 0–100 percentage from per-item progress, reserving the last 2%
 * for the post of the activity itself. BabyActicities holds each activity in one of three
 * dictionaries (in progress, failed, succeeded), moves it between them as file and post results
 * arrive, and recomputes an aggregate percentage. LocalActicities only routes calls to the right
 * BabyActicities by baby id. The shared state is the local code on Activity and ActivityItem: 0 is
 * written on success, 4 on failure, and 2 is read as still uploading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELMEZA.NorriLor.Base;
using System.Diagnostics;

namespace BELMEZA.NorriLor.Engine
{
    /*
     * 本地活动
     */
    public class LocalActivity
    {
        /// <summary>
        /// Overall percentage for this activity; it is set to 100 once the activity is marked 0 or
        /// 4 or the post result arrives.
        /// </summary>
        private int _progress;
        /// <summary>
        /// An entry is -1 for items of a type that is never uploaded, so the sums skip it; this
        /// array stays null when construction finds the activity already at 0 or 4, or the item
        /// list empty.
        /// </summary>
        private int[] _itemProgress; // 每个附件上传文件的进度
        private int _fileNum; //需上传文件的总数：即type=(0,1,2）的个数
        private Activity _acti;
        private bool _joinStat; // Joined UploadStatistic

        /// <summary>
        /// JoinStat starts true so a freshly tracked activity counts toward the aggregate, and
        /// progress is derived at once from the item states already stored on the Activity.
        /// </summary>
        internal LocalActivity(Activity acti)
        {
            _progress = 0;
            _acti = acti;
            _joinStat = true;
            ComputeProgress();
        }

        public Activity Activity
        {
            get { return _acti; }
        }

        /*
         * 是否还有附件没有上传，返回false
         */
        internal bool isActivityFilesUploaded()
        {
            if (_acti.itemList != null && _acti.itemList.Count > 0)
            {
                foreach (ActivityItem item in _acti.itemList)
                {
                    if (item.local == null || item.local != 0)
                        return false;
                }
            }
            return true;
        }

        /*
         * 是否还有附件正在上传，返回true
         */
        internal bool haveUploadingFiles()
        {
            if (_acti.itemList != null && _acti.itemList.Count > 0)
            {
                foreach (ActivityItem item in _acti.itemList)
                {
                    if (item.local != null && item.local == 2)
                        return true;
                }
            }
            return false;
        }

        internal bool JoinStat
        {
            get { return _joinStat; }
            set { _joinStat = value; }
        }

        public int Progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// Progress jumps to 100 whatever the result, filling the 2% that the file-based formula
        /// never reaches; a code that is neither error nor OK leaves local unchanged.
        /// </summary>
        internal void NewActivityDone(BTError result)
        {
            if (ErrorCode.IsError(result.code))
            {
                _acti.local = 4;
            }
            else if (ErrorCode.IsOK(result.code))
            {
                _acti.local = 0;
            }
            _progress = 100;
        }

        /// <summary>
        /// A failed file marks both the item and the whole activity as 4, which
        /// BabyActicities.UploadFileFinished uses to move the activity to the failed set. On
        /// success the source path is copied into the response's file data before it is serialized
        /// into item.data, so the path is stored with the item.
        /// </summary>
        internal void UploadFileFinished(BTError result, FileDataRes res, int itemIndex, string srcPath)
        {
            ActivityItem item = _acti.itemList[itemIndex];
            if (ErrorCode.IsError(result.code))
            {
                item.local = 4;
                _acti.local = 4;
            }
            else if (ErrorCode.IsOK(result.code))
            {
                item.local = 0;
                res.fileData.srcPath = srcPath;
                item.data = Json.ToJson(res.fileData);
            }
            // The item is counted as 100% in both outcomes, so a failed file still advances the
            // progress bar.
            DownloadProgress(itemIndex, 100);
        }

        /// <summary>
        /// Returns true only when the stored value changed, which lets the caller skip recomputing
        /// the aggregate. The _fileNum check comes first and short-circuits, so a null
        /// _itemProgress is never touched.
        /// </summary>
        internal bool DownloadProgress(int index, int progress)
        {
            if (_fileNum <= 0 || index < 0 || index >= _itemProgress.Length)
                return false;
            int pro = _itemProgress[index];
            if (pro != progress)
            {
                _itemProgress[index] = progress;
                _progress = 0;
                int allPro = 0;
                for (int i = 0; i < _itemProgress.Length; i++)
                {
                    if (_itemProgress[i] >= 0)
                        allPro += _itemProgress[i];

                }
                // For example, with three uploadable files at 100, 50 and 0, allPro is 150, 150/3
                // is 50, and 50*98/100 gives 49; the cast truncates.
                _progress = (int)(((double)allPro / (double)_fileNum) * 98 / 100.0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// An activity already marked 0 or 4 counts as complete and returns early, so _fileNum and
        /// _itemProgress keep their earlier values.
        /// </summary>
        internal void ComputeProgress()
        {
            if ((_acti.local != null && _acti.local == 0) || (_acti.local != null && _acti.local == 4))
            {
                _progress = 100;
                return;
            }
            _progress = 0;
            _fileNum = 0;
            if (_acti.itemList != null && _acti.itemList.Count > 0)
            {
                int num = _acti.itemList.Count;
                _itemProgress = new int[num];
                for (int i = 0; i < num; i++)
                {
                    ActivityItem item = _acti.itemList[i];
                    // Only types 0, 1 and 2 add to _fileNum; an item already at local 0 starts at
                    // 100 so a resumed activity shows its finished files.
                    if (item.type != null && (item.type == 2 || item.type == 0 || item.type == 1)) // type=(0,1,2)都上传 type=0文件 type=1图片
                    {
                        if (item.local != null && item.local == 0)
                            _itemProgress[i] = 100;
                        else
                            _itemProgress[i] = 0;
                        _fileNum++;
                    }
                    else
                    {
                        _itemProgress[i] = -1; // type=(others)不作上传
                    }
                }
                // With no uploadable items _progress stays 0 until NewActivityDone sets it to 100.
                if (_fileNum > 0)
                {
                    int allPro = 0;
                    for (int i = 0; i < num; i++)
                    {
                        if (_itemProgress[i] >= 0)
                            allPro += _itemProgress[i];
                    }
                    _progress = (int)(((double)allPro / (double)_fileNum) * 98 / 100.0);   // Header part of 2% to fill when new activity post 
                }
            }
        }
    }

    /*
     * 上传 Acticities 到 某个baby
     */
    internal class BabyActicities
    {
        private int _progress;
        /// <summary>
        /// Each activity id lives in at most one of these three dictionaries; Add checks all three
        /// to enforce this.
        /// </summary>
        private Dictionary<long, LocalActivity> _acticities; // 上传中的 acti 上传完毕后都去掉，失败的直接移到 fActicities
        private Dictionary<long, LocalActivity> _fActicities; // 上传失败的 acitivities
        private Dictionary<long, LocalActivity> _sActicities; // 上传成功的 activities

        internal BabyActicities()
        {
            _acticities = new Dictionary<long, LocalActivity>();
            _fActicities = new Dictionary<long, LocalActivity>();
            _sActicities = new Dictionary<long, LocalActivity>();
        }

        /// <summary>
        /// An id already present in any set is ignored. An activity that arrives already marked 4
        /// goes straight to the failed set with JoinStat off, so it does not pull down the
        /// aggregate.
        /// </summary>
        internal void Add(Activity acti)
        {
            long actID = acti.actid.Value;
            if (_acticities.ContainsKey(actID) || _fActicities.ContainsKey(actID) || _sActicities.ContainsKey(actID))
                return;
            LocalActivity newActi = new LocalActivity(acti); // 计算进度
            if (acti.local != null && acti.local == 4)
            {
                newActi.JoinStat = false;
                _fActicities.Add(actID, newActi);
                ComputeProgress();
            }
            else
            {
                _acticities.Add(actID, newActi);
                ComputeProgress();
            }
        }

        /// <summary>
        /// Called when no activity is left waiting: every finished activity stops counting, so the
        /// next batch starts from its own progress rather than averaging in old results.
        /// </summary>
        private void ResetActivityStat()
        {
            foreach (KeyValuePair<long, LocalActivity> item in _fActicities)
            {
                item.Value.JoinStat = false;
            }
            foreach (KeyValuePair<long, LocalActivity> item in _sActicities)
            {
                item.Value.JoinStat = false;
            }
        }

        /// <summary>
        /// Returns null when the id is not in the in-progress set, such as a duplicate or late
        /// result. Otherwise the activity reaches 100, moves to the failed or succeeded set, and
        /// keeps JoinStat so it still counts toward the aggregate while others are waiting.
        /// </summary>
        internal LocalActivity NewActivityDone(BTError result, long actID)
        {
            if (_acticities.ContainsKey(actID))
            {
                LocalActivity item = _acticities[actID];
                item.NewActivityDone(result);
                _acticities.Remove(actID);
                if (ErrorCode.IsError(result.code))
                    _fActicities.Add(actID, item);
                else if (ErrorCode.IsOK(result.code))
                    _sActicities.Add(actID, item);
                if (WaitingCount == 0)
                {
                    ResetActivityStat();
                }
                ComputeProgress();
                return item;
            }
            return null;
        }

        /// <summary>
        /// Every file result updates the item first. The activity leaves the in-progress set only
        /// after it has been marked 4 and none of its items are still at 2, so other files already
        /// in flight can report before it moves.
        /// </summary>
        internal LocalActivity UploadFileFinished(BTError result, FileDataRes res, long actID, int itemIndex, string srcPath)
        {
            if (_acticities.ContainsKey(actID))
            {
                LocalActivity item = _acticities[actID];
                item.UploadFileFinished(result, res, itemIndex, srcPath);
                if (item.Activity.local != null && item.Activity.local == 4 && !item.haveUploadingFiles())
                {
                    // Because local is 4, this sets the activity's progress to 100 before it
                    // moves.
                    item.ComputeProgress();
                    _acticities.Remove(actID);
                    _fActicities.Add(actID, item);
                    if (WaitingCount == 0)
                    {
                        ResetActivityStat();
                    }
                }
                ComputeProgress();
                return item;
            }
            return null;
        }

        /// <summary>
        /// The aggregate is recomputed only when the item's value actually changed.
        /// </summary>
        internal LocalActivity UploadProgress(long actID, int itemIndex, int progress)
        {
            if (_acticities.ContainsKey(actID))
            {
                LocalActivity item = _acticities[actID];
                if (item.DownloadProgress(itemIndex, progress))
                    ComputeProgress();
                return item;
            }
            return null;
        }

        /// <summary>
        /// Moves a failed activity back into the in-progress set; its progress and JoinStat are
        /// left as they were and the aggregate is not recomputed here.
        /// </summary>
        internal LocalActivity Reupload(long actId)
        {
            if (_fActicities.ContainsKey(actId))
            {
                LocalActivity item = _fActicities[actId];
                _fActicities.Remove(actId);
                _acticities.Add(actId, item);
                return item;
            }
            return null;
        }

        /// <summary>
        /// Only failed activities can be removed; an id that is waiting or succeeded gives null and
        /// stays tracked.
        /// </summary>
        internal LocalActivity Delete(long actId)
        {
            if (_fActicities.ContainsKey(actId))
            {
                LocalActivity item = _fActicities[actId];
                _fActicities.Remove(actId);
                return item;
            }
            return null;
        }

        internal int Progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// With nothing waiting the baby reports 100. Otherwise the result is the integer mean over
        /// all waiting activities plus finished ones that still have JoinStat; cont is at least 1
        /// here, so there is no division by zero. For example, waiting activities at 49 and 0 with
        /// one succeeded at 100 give (49+0+100)/3 = 49.
        /// </summary>
        internal void ComputeProgress()
        {
            if (_acticities.Count <= 0)
            {
                _progress = 100;
                return;
            }
            int pro = 0;
            int cont = 0;
            foreach (KeyValuePair<long, LocalActivity> item in _acticities)
            {
                pro += item.Value.Progress;                
            }
            cont += _acticities.Count;
            foreach (KeyValuePair<long, LocalActivity> item in _fActicities)
            {
                if (item.Value.JoinStat)
                {
                    pro += item.Value.Progress;
                    cont++;
                }
            }
            foreach (KeyValuePair<long, LocalActivity> item in _sActicities)
            {
                if (item.Value.JoinStat)
                {
                    pro += item.Value.Progress;
                    cont++;
                }
            }
            _progress = pro / cont;
        }

        /// <summary>
        /// This and the two properties below return a snapshot array of the dictionary values, or
        /// null rather than an empty array when the set is empty.
        /// </summary>
        internal LocalActivity[] LocalActicities
        {
            get
            {
                if (_acticities.Count <= 0)
                    return null;
                LocalActivity[] acti = new LocalActivity[_acticities.Count];
                _acticities.Values.CopyTo(acti, 0);
                return acti;
            }
        }

        internal LocalActivity[] FailedActicities
        {
            get
            {
                if (_fActicities.Count <= 0)
                    return null;
                LocalActivity[] acti = new LocalActivity[_fActicities.Count];
                _fActicities.Values.CopyTo(acti, 0);
                return acti;
            }
        }

        internal LocalActivity[] SucceedActicities
        {
            get
            {
                if (_sActicities.Count <= 0)
                    return null;
                LocalActivity[] acti = new LocalActivity[_sActicities.Count];
                _sActicities.Values.CopyTo(acti, 0);
                return acti;
            }
        }

        internal int WaitingCount
        {
            get { return _acticities.Count; }
        }

        internal int FailedCount
        {
            get { return _fActicities.Count; }
        }

        internal int SucceedCount
        {
            get { return _sActicities.Count; }
        }
    }

    /*
     * 本地活动管理
     */
    internal class LocalActicities
    {
        private Dictionary<long, BabyActicities> _acticities; // baby

        internal LocalActicities()
        {
            _acticities = new Dictionary<long, BabyActicities>();
        }

        /// <summary>
        /// Creates the baby's group the first time an activity arrives for that id.
        /// </summary>
        internal void Add(long babyID, Activity acti)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities item = _acticities[babyID];
                item.Add(acti);
            }
            else
            {
                BabyActicities item = new BabyActicities();
                item.Add(acti);
                _acticities.Add(babyID, item);
            }
        }

        /// <summary>
        /// An unknown baby id reports 0 here and in the count getters below, and null in the array
        /// getters.
        /// </summary>
        internal int GetUploadProgress(long babyID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities item = _acticities[babyID];
                return item.Progress;
            }
            return 0;
        }

        internal int GetUploadingCount(long babyID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities item = _acticities[babyID];
                return item.WaitingCount;
            }
            return 0;
        }

        internal int GetFailedCount(long babyID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities item = _acticities[babyID];
                return item.FailedCount;
            }
            return 0;
        }

        internal int GetSucceedCount(long babyID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities item = _acticities[babyID];
                return item.SucceedCount;
            }
            return 0;
        }

        internal LocalActivity[] GetUploadingActivities(long babyID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities item = _acticities[babyID];
                return item.LocalActicities;
            }
            return null;
        }

        internal LocalActivity[] GetFailedActivities(long babyID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities item = _acticities[babyID];
                return item.FailedActicities;
            }
            return null;
        }

        internal LocalActivity[] GetSucceedActivities(long babyID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities bActis = _acticities[babyID];
                return bActis.SucceedActicities;
            }
            return null;
        }

        /// <summary>
        /// These three methods only forward to the baby's group; each returns null when the baby id
        /// is unknown.
        /// </summary>
        internal LocalActivity NewActivityDone(BTError result, long babyID, long actID)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities bActis = _acticities[babyID];
                return bActis.NewActivityDone(result, actID);
            }
            return null;
        }

        internal LocalActivity UploadFileFinished(BTError result, FileDataRes res, long babyID, long actID, int itemIndex, string srcPath)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities bActis = _acticities[babyID];
                return bActis.UploadFileFinished(result, res, actID, itemIndex, srcPath);
            }
            return null;
        }

        internal LocalActivity UploadProgress(long babyID, long actID, int itemIndex, int progress)
        {
            if (_acticities.ContainsKey(babyID))
            {
                BabyActicities bActis = _acticities[babyID];
                return bActis.UploadProgress(actID, itemIndex, progress);
            }
            return null;
        }

        /// <summary>
        /// Returns null instead of an empty array when no baby is tracked.
        /// </summary>
        internal BabyActicities[] BabyActicities
        {
            get
            {
                if (Count <= 0)
                    return null;
                BabyActicities[] bActis = new BabyActicities[Count];
                _acticities.Values.CopyTo(bActis, 0);
                return bActis;
            }
        }

        internal int Count
        {
            get { return _acticities.Count; }
        }

        /// <summary>
        /// Sums the activities still in progress across all babies.
        /// </summary>
        internal int WaitingCount
        {
            get
            {
                int cont = 0;
                foreach (KeyValuePair<long, BabyActicities> item in _acticities)
                {
                    cont += item.Value.WaitingCount;
                }
                return cont;
            }
        }

        /// <summary>
        /// Returns null for an unknown baby id as well as for an activity that is not in the failed
        /// set.
        /// </summary>
        internal LocalActivity Reupload(long bid, long actId)
        {
            if (_acticities.ContainsKey(bid))
            {
                BabyActicities bActis = _acticities[bid];
                return bActis.Reupload(actId);
            }
            return null;
        }

        internal LocalActivity Delete(long bid, long actId)
        {
            if (_acticities.ContainsKey(bid))
            {
                BabyActicities bActis = _acticities[bid];
                return bActis.Delete(actId);
            }
            return null;
        }

        /// <summary>
        /// Stops at the first baby with an activity still in progress.
        /// </summary>
        internal bool IsHaveWaiting()
        {
            foreach (KeyValuePair<long, BabyActicities> item in _acticities)
            {
                if (item.Value.WaitingCount > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike IsHaveWaiting, failed activities also count here, since they have not reached the
        /// server either.
        /// </summary>
        internal bool ExistNoUploaded()
        {
            foreach (KeyValuePair<long, BabyActicities> item in _acticities)
            {
                if (item.Value.FailedCount > 0 || item.Value.WaitingCount > 0)
                    return true;
            }
            return false;
        }
    }
}
