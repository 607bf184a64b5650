/*
 * Holds the signed-in user's data and that user's babies, backed by the config and baby list
 * tables. User data is loaded at construction. The baby list is loaded lazily from the table and
 * replaced when a cloud request for it succeeds. Login and baby list requests run asynchronously
 * through `CloudCommand`; their responses come back through `CloudRequestCallback`, which updates
 * local state before passing them to the base class. Backups are started and stopped per baby, and
 * they are stopped for babies that drop out of the list or on logout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
  
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Database;

namespace BELMEZA.NorriLor.Engine
{
    public class User : Base, IDisposable
    {
        private UserData _userData;
        private DbCommon _dbCommon;
        private List<Baby> _babyList;
        private string _appDataPath;

        private bool _disposed;

        /// <summary>
        /// `dbCommon` is dereferenced at once to read the stored user data, so it has to be usable
        /// when the object is built.
        /// </summary>
        public User(string appDataPath, DbCommon dbCommon)
        {
            _babyList = null;

            _appDataPath = appDataPath;
            _dbCommon = dbCommon;

            _userData = _dbCommon.ConfigTable.GetUserData();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposal only sets the flag, and calls after the first return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            try
            {
            }
            finally
            {
                _disposed = true;
            }
        }

        public long DefaultBaby
        {
            get
            {
                long babyID = _dbCommon.ConfigTable.GetDefaultBaby();
                // Any stored ID that is not positive, such as -1, is reported as 0, meaning no
                // default baby.
                if (babyID <= 0) return 0;
                return babyID;
            }
            set
            {
                _dbCommon.ConfigTable.SetDefaultBaby(value);
            }
        }
        public List<Baby> BabyList
        {
            // The table is queried only while the cached list is null. If the table holds no rows,
            // the property returns null and queries again on the next access.
            get {
                if (_babyList == null)
                {
                    TableBabyList table = _dbCommon.BabyListTable;
                    List<BabyData> list = table.QueryList<BabyData>(null, null);
                    if (list != null && list.Count > 0)
                    {
                        SetBabyDataList(list);
                    }
                }
                return _babyList;
            }
        }
        /// <summary>
        /// Rebuilds the list while keeping existing `Baby` objects for IDs still present. Each
        /// reused baby is removed from the old list, so only dropped babies remain there to have
        /// their backups stopped. For example, old [1, 2] and new data [2, 3] keep baby 2, create
        /// baby 3 and stop backups for baby 1. Empty input stops every backup and leaves an empty
        /// list.
        /// </summary>
        private void SetBabyDataList(List<BabyData> datas)
        {
            if (datas == null || datas.Count <= 0)
            {
                StopBackup();
                _babyList = new List<Baby>();
                return;
            }
            List<Baby> list = new List<Baby>();
            foreach (BabyData data in datas)
            {
                // Entries without a baby ID are dropped.
                if (data == null || data.bid == null) continue;
                Baby baby = FindBaby(data.bid.Value);
                if (baby == null)
                {
                    baby = new Baby(_appDataPath);
                }
                else
                {
                    // Once the first match is removed, a second entry with the same ID gets a new
                    // `Baby` object.
                    _babyList.Remove(baby);
                }
                baby.BabyData = data;
                list.Add(baby);
            }

            if (_babyList != null && _babyList.Count > 0)
            {
                // At this point the old list holds only the babies missing from the new data, so
                // only their backups are stopped.
                StopBackup();
                _babyList.Clear();
            }
            _babyList = list;
        }
        public long UserID
        {
            get
            {
                if(_userData != null && _userData.uid != null)
                    return _userData.uid.Value;
                return 0;
            }
        }
        public string TitleName
        {
            get
            {
                // The display name falls back from screen name to phone to email. It is null when
                // none is set.
                if (_userData == null) return null;
                if (!String.IsNullOrEmpty(_userData.screenName)) return _userData.screenName;
                if (!String.IsNullOrEmpty(_userData.phone)) return _userData.phone;
                if (!String.IsNullOrEmpty(_userData.email)) return _userData.email;
                return null;
            }
        }
        public bool IsBackup()
        {
            // This returns false while the baby list has never been loaded.
            if (_babyList == null) return false;
            foreach (Baby baby in _babyList)
            {
                if (baby == null) continue;
                if (baby.IsBackup()) return true;
            }
            return false;
        }

        public bool IsLogin()
        {
            if (_userData != null)
            {
                return _userData.uid != null;
            }
            return false;
        }

        /// <summary>
        /// Failed or empty responses leave the current user data unchanged. A success updates
        /// memory only; `SaveUserData` has to be called to persist it.
        /// </summary>
        private void LoginDone(BTError result, LoginRes res)
        {
            if (result.code != 0 || res == null) return;
            _userData = res.userData;
        }

        public void SaveUserData()
        {
            if (_userData == null) return;
            _dbCommon.ConfigTable.SetUserData(_userData);
        }
        public void Login(SnsAccount account)
        {
            Dictionary<string, object> cmdParams = new Dictionary<string, object>();
            cmdParams.Add("afterTrial", false);
            // The caller's account object is changed in place to hold the encoded `snsUid` before
            // it is posted.
            account.snsUid = PwdMaker.encode(account.snsUid);
            new CloudCommand().RunPost("/user/login/sns", cmdParams, account, typeof(LoginRes), new CloudCommandCallback(CloudRequestCallback));
        }

        /// <summary>
        /// Both username and password are encoded before sending, with account type 0. The result
        /// arrives later through `CloudRequestCallback`.
        /// </summary>
        public void Login(string username, string password)
        {
            LoginParam loginParam = new LoginParam();
            loginParam.account = PwdMaker.encode(username);
            loginParam.pwd = PwdMaker.encode(password);
            loginParam.accountType = 0;
            new CloudCommand().RunPost("/user/login", null, loginParam, typeof(LoginRes), new CloudCommandCallback(CloudRequestCallback));
        }

        internal void LoginOut()
        {
            // The logout request runs synchronously before the local backups are stopped and the
            // stored token, user data and default baby are cleared.
            CloudCommand.RunPostSync<CommonRes>("/user/logout", null, null);

            StopBackup();

            _dbCommon.ConfigTable.SetToken(null);
            _dbCommon.ConfigTable.SetUserData(null);
            _dbCommon.ConfigTable.SetDefaultBaby(0);
            // Nulling the cache makes the next `BabyList` access reload from the baby list table,
            // which is not cleared here.
            _babyList = null;
            _userData = null;
        }

        public void RequestBabyList()
        {
            new CloudCommand().RunGet("/baby/list/get", null, typeof(BabyListRes), new CloudCommandCallback(CloudRequestCallback));

        }
        /// <summary>
        /// Login and baby list responses are handled here first. The base callback is called for
        /// every command afterwards, including ones not matched here.
        /// </summary>
        protected override void CloudRequestCallback(string cmd, Dictionary<string, object> cmdParams, BTError result, object data)
        {
            switch (cmd)
            {
                case "/user/login":
                case "/user/login/sns":
                    {
                        LoginDone(result, data as LoginRes);
                    }
                    break;
                case "/baby/list/get":
                    {
                        GetBabyListDone(result, data as BabyListRes);
                    }
                    break;
                default:
                    break;
            }
            base.CloudRequestCallback(cmd, cmdParams, result, data);
        }
        /// <summary>
        /// The in-memory list is updated first. The table is then emptied and refilled with the
        /// same list, so the stored rows mirror the last successful response.
        /// </summary>
        private void GetBabyListDone(BTError result, BabyListRes res)
        {
            if (result.code != 0 || res == null) return;

            List<BabyData> list = res.list;
            SetBabyDataList(list);
            TableBabyList table = _dbCommon.BabyListTable;
            table.DeleteAll();
            table.Insert(list);
            
        }

        public Baby FindBaby(long babyID)
        {
            // An ID of 0 or an unloaded list gives null. Otherwise the first baby with a matching
            // ID is returned.
            if (_babyList == null || babyID == 0) return null;
            foreach (Baby baby in _babyList)
            {
                if (baby != null && baby.BabyData != null && baby.BabyData.bid != null && baby.BabyData.bid.Value == babyID)
                {
                    return baby;
                }
            }
            return null;
        }

        /// <summary>
        /// Every baby with a matching ID is started, not only the first one found.
        /// </summary>
        public void StartBackup(long babyID)
        {
            if (_babyList == null || babyID == 0) return;
            foreach (Baby baby in _babyList)
            {
                if (baby != null && baby.BabyData != null 
                    && baby.BabyData.bid != null && baby.BabyData.bid.Value == babyID)
                {
                    baby.StartBackup();
                }
            }
        }
        public void StopBackup(long babyID)
        {
            if (_babyList == null || babyID == 0) return;
            foreach (Baby baby in _babyList)
            {
                if (baby != null && baby.BabyData != null
                    && baby.BabyData.bid != null && baby.BabyData.bid.Value == babyID)
                {
                    baby.StopBackup();
                }
            }
        }
        /// <summary>
        /// Stops the backup of every baby in the loaded list, skipping null entries.
        /// </summary>
        public void StopBackup()
        {
            if (_babyList == null) return;
            foreach (Baby baby in _babyList)
            {
                if (baby == null) continue;
                baby.StopBackup();
            }
        }

    }
}
