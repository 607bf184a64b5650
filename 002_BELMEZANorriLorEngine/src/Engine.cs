/*
 * Central engine object, created once through NewInstance and reached through Instance, which is
 * null until then. AppDataPath and LocalAppDataPath must be set before Init, because Init opens
 * the database from the first and builds the User from the second. Init also configures the static
 * CloudCommand, restores the saved token and file configuration, reads settings, and creates the
 * log and the activity uploader. Requests started here report back through the overridden
 * CloudRequestCallback, which applies auth, file-config and upload-server results and then raises
 * CloudRequest for subscribers. Settings properties keep a cached copy and write each change
 * through to the settings table.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.Windows.Forms;

using BTDB = BELMEZA.NorriLor.Database;
using BTBase = BELMEZA.NorriLor.Base;
namespace BELMEZA.NorriLor.Engine
{
    public class Engine : Base
    {
		private BTDB.DbCommon _dbCommon;
        private User _user;
        private ActivityUploader _activityUploader;
        private string _backupPath;
        private long _backupTime;
        private bool _autoStart;
        private bool _desktopLNK;
        private int _closeAction;
        private string _appDataPath;
        private string _localAppDataPath;
        private Log mLog;
        private int _envCode;
        private bool _admin;
        private bool _passiveLoginOut;
        
        private static Engine instance;
        public static Engine Instance
        {
            get
            {
                return instance;
            }
        }
        public static void NewInstance()
        {
            // A second NewInstance call keeps the existing object.
            if (instance == null)
            {
                instance = new Engine();
            }
        }

        #region 引擎相关

		// private construct, 防止使用者主动调用Engine的构造函数
        private Engine()
        {
            // Lets FileUrlUtil ask for a fresh file configuration; the request is routed through
            // NeedUpdateFileConfig.
            BTBase.FileUrlUtil.UpdateFileConfig += NeedUpdateFileConfig;
        }
        ~Engine()
        {
            
        }
        public void Init(string hostName, string key, string secret, int versionCode, int envCode, bool admin)
        {
            
            // The CloudCommand settings are static, so they apply to every request object created
            // afterwards.
            CloudCommand.HostName = hostName;
            CloudCommand.AppKey = key;
            CloudCommand.AppSecret = secret;
            CloudCommand.VersionCode = versionCode;
            _envCode = envCode;
            _admin = admin;
            _dbCommon = new BTDB.DbCommon(this._appDataPath);
            this._dbCommon.Open();
            // A saved token makes IsAuth true right after start-up, without a new DoAuth.
            string token = this._dbCommon.ConfigTable.GetToken();
            CloudCommand.Token = token;
            // Lists cached from the database; IsLogin reports false while either of them is null.
            BTBase.FileUrlUtil.FarmDataList = this._dbCommon.ConfigTable.GetFarmDataList();
            BTBase.FileUrlUtil.FileTypeList = this._dbCommon.ConfigTable.GetFileTypeList();
			this._user = new User(LocalAppDataPath, _dbCommon);

            _backupPath = this._dbCommon.SettingTable.BackupPath;
            _backupTime = this._dbCommon.SettingTable.BackupTime;
            _autoStart = this._dbCommon.SettingTable.AutoStart;
            _desktopLNK = this._dbCommon.SettingTable.DesktopLNK;
            _closeAction = this._dbCommon.SettingTable.CloseAction;
            mLog = new Log(LogType.Monthly, envCode);
            this._activityUploader = new ActivityUploader(_dbCommon);
        }
        /// <summary>
        /// Backup is stopped, and the uploader, which was given _dbCommon, is disposed before the
        /// database closes; the log is released last.
        /// </summary>
        public void Uninit()
        {
            _user.StopBackup();
            if (this._activityUploader != null)
            {
                this._activityUploader.Dispose();
                this._activityUploader = null;
            }
            this._dbCommon.Close();
            mLog.Dispose();
        }

        public Log localLog { get { return mLog; } }
        public int envCode { get { return _envCode; } }

        public bool isAdmin { get { return _admin; } }

		public User User
		{
			get { return _user; }
		}
        public ActivityUploader ActivityUploader
        {
            get { return _activityUploader; }
        }
        public void AddActivity(BTBase.Activity activity)
        {
            _activityUploader.AddActivity(activity);
        }
        #endregion
        public string AppDataPath
        {
            set { _appDataPath = value; }
        }
        public string LocalAppDataPath
        {
            get { return _localAppDataPath; }
            set { _localAppDataPath = value; }
        }
        /// <summary>
        /// The getter returns the value read in Init; the setter updates the cache and persists it.
        /// The four properties below follow the same pattern.
        /// </summary>
        public string BackupPath
        {
            get
            {
                return _backupPath;
            }
            set
            {
                _backupPath = value;
                _dbCommon.SettingTable.BackupPath = _backupPath;
            }
        }
        public long BackupTime
        {
            get
            {
                return _backupTime;
            }
            set
            {
                _backupTime = value;
                this._dbCommon.SettingTable.BackupTime = _backupTime;
            }
        }
        public bool AutoStart
        {
            get
            {
                return _autoStart;
            }
            set
            {
                _autoStart = value;
                this._dbCommon.SettingTable.AutoStart = _autoStart;
            }
        }
        public bool DesktopLNK
        {
            get
            {
                return _desktopLNK;
            }
            set
            {
                _desktopLNK = value;
                this._dbCommon.SettingTable.DesktopLNK = _desktopLNK;
            }
        }
        public int CloseAction
        {
            get
            {
                return _closeAction;
            }
            set
            {
                _closeAction = value;
                this._dbCommon.SettingTable.CloseAction = _closeAction;
            }
        }
        /// <summary>
        /// The uploader is stopped, so nothing queued under the old account is sent afterwards.
        /// The token is then cleared, and the baby list, local activities and baby settings are
        /// deleted before a fresh uploader loads the local activities.
        /// </summary>
        public void LoginOut()
        {
            this._activityUploader.Dispose();
            this._user.LoginOut();
            // The token is read and written under SyncLock here and in IsAuth and AuthDone.
            lock (CloudCommand.SyncLock)
            {
                CloudCommand.Token = null;
            }
            this._dbCommon.BabyListTable.DeleteAll();
            this._dbCommon.LocalActivityTable.DeleteAll();
            this._dbCommon.BabysettingTable.DeleteAll();
            this._activityUploader = new ActivityUploader(_dbCommon);
        }
        public bool IsBackup()
        {
            return _user.IsBackup();
        }
        public bool IsUploading()
        {
            return _activityUploader.IsUploading();
        }
        public bool ExistNoUploadedFiles()
        {
            return _activityUploader.ExistNoUploaded();
        }
        /// <summary>
        /// 设置备份的文件夹名称
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="folder"></param>
        public void SetBackupFolder(long bid, string folder)
        {
            // The whole setting is read, one field is changed and the setting is written back;
            // SetAutoBackup does the same for autoBackup.
            BTDB.BabySetting bs = this._dbCommon.BabysettingTable.GetBabySetting(bid);
            bs.folder = folder;
            this._dbCommon.BabysettingTable.SetBabySetting(bid, bs);
        }
        public string GetBackupFolder(long bid)
        {
            BTDB.BabySetting bs = this._dbCommon.BabysettingTable.GetBabySetting(bid);
            return bs.folder;
        }
        public void SetAutoBackup(long bid, bool auto)
        {
            BTDB.BabySetting bs = this._dbCommon.BabysettingTable.GetBabySetting(bid);
            bs.autoBackup = auto;
            this._dbCommon.BabysettingTable.SetBabySetting(bid, bs);
        }
        public bool GetAutoBackup(long bid)
        {
            BTDB.BabySetting bs = this._dbCommon.BabysettingTable.GetBabySetting(bid);
            return bs.autoBackup;
        }
        public bool IsAuth()
        {
            string s = null;
            lock (CloudCommand.SyncLock)
            {
                s = CloudCommand.Token;
            }
            // A null or empty token means not authenticated.
            return !String.IsNullOrEmpty(s);
        }
        public bool IsLogin()
        {
            // Being logged in needs a token, the user's own login state, and both file-config
            // lists loaded.
            if (!IsAuth())
                return false;
            bool flag = this._user.IsLogin();
            if (flag)
            {
                flag = (BTBase.FileUrlUtil.FarmDataList != null && BTBase.FileUrlUtil.FileTypeList != null);
            }
            return flag;
        }
        public void ReportClientError(int type, string errorInfo)
        {
            Dictionary<string, Object> cmdParams = new Dictionary<string, Object>();
            cmdParams.Add("type", type);
            // Query values are signed URL-decoded, so the text goes in URL-encoded.
            cmdParams.Add("errorInfo", System.Web.HttpUtility.UrlEncode(errorInfo));
            // The result passes through CloudRequestCallback, which has no case for this command,
            // so it only reaches subscribers.
            new CloudCommand().RunPost(Constants.ApiReportClientError, cmdParams, Utils.GetDeviceInfo(), typeof(BTBase.CommonRes), CloudRequestCallback);
        }
        public int CheckUpdate(int versionCode, CloudCommandCallback callback)
        {
            Dictionary<string, Object> cmdParams = new Dictionary<string, Object>();
            cmdParams.Add("appName", "qbb6.pctools");
            cmdParams.Add("appVCode", versionCode);
            // Unlike the other requests, this result goes to the caller's callback and bypasses
            // CloudRequestCallback; the return value is whatever RunGet gives back.
            return new CloudCommand().RunGet(Constants.ApiCheckUpdate, cmdParams, typeof(BTBase.AppVersionRes), callback);
        }
        public void DoAuth()
        {
            Dictionary<string, Object> cmdParams = new Dictionary<string, Object>();
            // The device id identifies this client; AuthDone stores the token in the reply.
            cmdParams.Add("device", Utils.GetDeviceId());
            new CloudCommand().RunPost(Constants.ApiAuth, cmdParams, Utils.GetDeviceInfo(), typeof(BTBase.AuthRes), CloudRequestCallback);
        }
        private void AuthDone(BTError result, BTBase.AuthRes res)
        {
            // Failures, a null response and an empty token leave the current token in place.
            // Otherwise the token is set in memory and saved, and _passiveLoginOut is cleared so
            // the next invalid-token error is reported again.
            if (result.code != (int)DWERROR.S_OK || res == null)
                return;
            if (string.IsNullOrEmpty(res.token))
                return;
            lock (CloudCommand.SyncLock)
            {
                CloudCommand.Token = res.token;
            }
            this._dbCommon.ConfigTable.SetToken(res.token);
            _passiveLoginOut = false;
        }
        private void AnalysisUpLoadUrl(BTError result, BTBase.FileServerRes res)
        {
            if (result.code != (int)DWERROR.S_OK || res == null)
                return;
            // Stores the returned server host on the static CloudCommand; a failure keeps the
            // previous host.
            CloudCommand.FileServerHost = res.server.server;
        }
        public void UpdateFileConfig()
        {
            new CloudCommand().RunGet(Constants.ApiFileConfigGet, null, typeof(BTBase.FileConfigRes), CloudRequestCallback);
        }
        public void GetUpLoadFileUrl()
        {
            new CloudCommand().RunGet(Constants.ApiFileUploadServerGet, null, typeof(BTBase.FileServerRes), CloudRequestCallback);
        }
        /// <summary>
        /// Reports an invalid token once: the first S_INVALIDTOKEN raises CloudRequest with
        /// Constants.AcceptRequestLog as the command, and repeats are ignored until AuthDone stores
        /// a new token. Other codes do nothing.
        /// </summary>
        public void ErrorShowDone(string cmd, Dictionary<string, Object> cmdParams, BTError result, Object data)
        {
            int status = result.code;
            switch (status)
            {
                case (int)DWERROR.S_INVALIDTOKEN:
                    {
                        if (!_passiveLoginOut)
                        {
                            _passiveLoginOut = true;
                            // Calls the base method directly, skipping this class's routing
                            // switch, and replaces the failed command name with AcceptRequestLog.
                            base.CloudRequestCallback(Constants.AcceptRequestLog, cmdParams, result, data);
                        }
                       break;
                    }
            }
        }
        private void UpdateFileConfigDone(BTError result, BTBase.FileConfigRes res)
        {
            if (result.code != (int)DWERROR.S_OK || res == null)
                return;
            // Both lists are set in FileUrlUtil and persisted, so the next Init starts with them.
            BTBase.FileUrlUtil.FarmDataList = res.farmDataList;
            BTBase.FileUrlUtil.FileTypeList = res.fileTypeList;
            this._dbCommon.ConfigTable.SetFarmDataList(BTBase.FileUrlUtil.FarmDataList);
            this._dbCommon.ConfigTable.SetFileTypeList(BTBase.FileUrlUtil.FileTypeList);
        }
        protected override void CloudRequestCallback(string cmd, Dictionary<string, Object> cmdParams, BTError result, Object data)
        {
            // Known commands are applied first, then every result, failed or not, is forwarded to
            // subscribers. Data is cast with as, so data of the wrong type arrives as null and the
            // handlers ignore it.
            switch (cmd)
            {
                case Constants.ApiAuth:
                    AuthDone(result, data as BTBase.AuthRes);
                    break;
                case Constants.ApiFileConfigGet:
                    UpdateFileConfigDone(result, data as BTBase.FileConfigRes);
                    break;
                case Constants.ApiFileUploadServerGet:
                    AnalysisUpLoadUrl(result, data as BTBase.FileServerRes);
                    break;
            }
            base.CloudRequestCallback(cmd, cmdParams, result, data);
        }
        private void NeedUpdateFileConfig()
        {
            this.UpdateFileConfig();
        }
        #region 日志
        public static BTLogInfo GetLogInfo()
        {
            // Frame 1 skips GetLogInfo itself, so the file and line are those of its caller; they
            // need debug symbols, without which the name is null and the line is 0.
            StackTrace st = new StackTrace(new StackFrame(1, true));
            StackFrame sf = st.GetFrame(0);
            return new BTLogInfo { filename = sf.GetFileName(), linenum = sf.GetFileLineNumber() };
        }
        public void Log(MsgType type, BTLogInfo li, string content)
        {
            // Writes the line to the local monthly log, then posts it to the log API; the result
            // of the post comes back through CloudRequestCallback to subscribers. Each line holds
            // the version, level, caller location, user id and then the content.
            BTBase.LogTrackData ld = new BTBase.LogTrackData();
            string version = Application.ProductVersion;
            ld.data = "[version]:" + version + "[level]:" + type.ToString() + li.ToString() + "[userId]:" + _user.UserID + "  [content]:" + content;
            mLog.Write(ld.data, type);
            new CloudCommand().RunPost(Constants.APIUploadLog, null, ld, typeof(BTBase.CommonRes), CloudRequestCallback);
        }
        public void Log(MsgType type, BTLogInfo li, Exception e)
        {
            // Same as the text overload, with the exception's message and stack trace as the
            // content.
            BTBase.LogTrackData ld = new BTBase.LogTrackData(); 
            string version = Application.ProductVersion;
            ld.data = "[version]:" + version + "[level]:" + type.ToString() + li.ToString() + "[userId]:" + _user.UserID + "  [content]:" + e.Message+ "  [stack]:"+e.StackTrace;
            mLog.Write(ld.data, type);
            new CloudCommand().RunPost(Constants.APIUploadLog, null, ld, typeof(BTBase.CommonRes), CloudRequestCallback);
        }
        #endregion
    }

}
