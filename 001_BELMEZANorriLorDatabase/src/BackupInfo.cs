/*
 * Holds the progress of one backup run as four per-category states plus timestamps and a retry
 * count. It also repairs states that a stopped run left half-done. A new instance has every time
 * at zero and every state at Wait. TableBackupStates loads and saves it, but retryNum is not among
 * the stored names, so it is never persisted. Call CheckState after loading to resume from the
 * last completed step, or call ResetState to start all categories over.
 */
using System.Data.Common;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Database
{
    /// <summary>
    /// 备份的状态。
    /// </summary>
    public enum BackupState : long
    {
        Wait = 0,        // 未开始。
        
        DbSyncing = 1,   // 上传数据中。
        DbFinished = 2,  // 数据完成上传。
        DbError = 3,     // 数据遇到错误。

        DataSyncing = 4, // 上传文件中（图片，语音等）。
        DataFinished= 5, // 文件完成上传。
        DataError = 6,   // 文件出错。

        Finished = 20,   // 备份成功。
    }

    /// <summary>
    /// 备份信息。
    /// </summary>
    public class BackupInfo
    {
        public long lastStartTime;
        public long lastFinishedTime;
        public long startTime;
        public long updateTime;

        public BackupState vaccine;     // 疫苗
        public BackupState relative;    // 亲友
        public BackupState growth;      // 成长记录
        public BackupState activity;    // 活动

        public int retryNum;

        public BackupInfo()
        {
            lastStartTime = 0;
            lastFinishedTime = 0;
            startTime = 0;
            updateTime = 0;

            vaccine = BackupState.Wait;
            relative = BackupState.Wait;
            growth = BackupState.Wait;
            activity = BackupState.Wait;

            retryNum = 0;
        }

        // 重置状态。
        private BackupState CheckState(BackupState state)
        {
            BackupState result = state;

            // 所有在Db（数据库）中正在上传或者出错的状态，重置为等待
            if (state == BackupState.DbError ||
                state == BackupState.DbSyncing)
            {
                result = BackupState.Wait;
            }
            
            // 所有在Data（数据）中而且是出错或者结束，如果是不管出错还是结束，都重置为db的结束。
            if (state == BackupState.DataError ||
                state == BackupState.DataFinished)
            {
                result = BackupState.DbFinished;
            }

            return result;
        }

        /// <summary>
        /// 检查备份信息中的状态，如果是上传中或出错的状态，重置为等待或开始，（主要是软件当前递交的时候，备份程序被终止出现没有完成上传的状态</summary>
        public void CheckState()
        {
            vaccine = CheckState(vaccine);
            relative = CheckState(relative);
            growth = CheckState(growth);
            activity = CheckState(activity);
        }

        public void ResetState()
        {
            vaccine = BackupState.Wait;
            relative = BackupState.Wait;
            growth = BackupState.Wait;
            activity = BackupState.Wait;
        }
    }
}
