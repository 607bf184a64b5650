/*
 * Exercises the local stores. DbCommon is opened on a folder and holds the settings, config, local
 * activity, baby list and baby setting tables; DbBaby is opened on a single file and holds backup
 * states. Each test opens a store in a fresh TempFolder, works through its tables and closes it,
 * and Open returns null when it succeeds. Where persistence matters, the store is closed and
 * reopened on the same folder, so values are read back from disk rather than from the same object.
 */
using System.Collections.Generic;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Database;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void SettingsHaveDefaultsAndKeepWhatIsSet()
        {
            using (var dir = new TempFolder())
            {
                // Defaults on a fresh folder: backup time 0, auto start and desktop shortcut on,
                // close action 0, and a backup path that is already filled in.
                var db = new DbCommon(dir.Path);
                Assert.Null(db.Open());
                Assert.Equal(0, db.SettingTable.BackupTime);
                Assert.True(db.SettingTable.AutoStart);
                Assert.True(db.SettingTable.DesktopLNK);
                Assert.Equal(0, db.SettingTable.CloseAction);
                Assert.False(string.IsNullOrEmpty(db.SettingTable.BackupPath));

                db.SettingTable.BackupPath = dir.Path;
                db.SettingTable.BackupTime = 10800;
                db.SettingTable.AutoStart = false;
                db.SettingTable.CloseAction = 1;
                // The store is closed before the reopen, so the second DbCommon has to find the
                // values the first one wrote.
                db.Close();

                db = new DbCommon(dir.Path);
                db.Open();
                Assert.Equal(dir.Path, db.SettingTable.BackupPath);
                Assert.Equal(10800, db.SettingTable.BackupTime);
                Assert.False(db.SettingTable.AutoStart);
                Assert.Equal(1, db.SettingTable.CloseAction);
                db.Close();
            }
        }

        [Fact]
        public void ConfigKeepsTokenUserDataAndFileConfig()
        {
            using (var dir = new TempFolder())
            {
                var db = new DbCommon(dir.Path);
                db.Open();
                // A fresh store has no token; the check passes for both null and empty.
                Assert.True(string.IsNullOrEmpty(db.ConfigTable.GetToken()));
                db.ConfigTable.SetToken("tok-1");
                db.ConfigTable.SetUserData(new UserData { uid = 7, screenName = "Ann" });
                db.ConfigTable.SetFarmDataList(new List<FarmData> { new FarmData { id = 1, url = "https://f/" } });
                db.ConfigTable.SetDefaultBaby(42);
                Assert.Equal("tok-1", db.ConfigTable.GetToken());
                Assert.Equal("Ann", db.ConfigTable.GetUserData().screenName);
                Assert.Equal("https://f/", db.ConfigTable.GetFarmDataList()[0].url);
                // All four values are read back through the same open store.
                Assert.Equal(42, db.ConfigTable.GetDefaultBaby());
                db.Close();
            }
        }

        [Fact]
        public void LocalActivityIsInsertedUpdatedAndReadBackWhileNotDone()
        {
            using (var dir = new TempFolder())
            {
                var db = new DbCommon(dir.Path);
                db.Open();
                var table = db.LocalActivityTable;
                table.Insert(new Activity { actid = 2, bid = 1, actiTime = 200, local = 1, des = "later" });
                // The rows are inserted out of time order, and the query returns them ascending:
                // entry 1 (time 100) comes before entry 2 (time 200).
                table.Insert(new Activity { actid = 1, bid = 1, actiTime = 100, local = 3, des = "first" });
                List<Activity> list = table.QueryLocalActivityList();
                Assert.Equal(new long?[] { 1, 2 }, list.ConvertAll(a => a.actid).ToArray());

                // Setting local to 0 takes an entry out of the query's results, while local 4
                // keeps it listed with its description unchanged.
                list[0].local = 0;
                list[1].local = 4;
                table.Update(list[0]);
                table.Update(list[1]);
                list = table.QueryLocalActivityList();
                Assert.Single(list);
                Assert.Equal(4, list[0].local);
                Assert.Equal("later", list[0].des);
                db.Close();
            }
        }

        [Fact]
        public void BabyListAndBabySettings()
        {
            using (var dir = new TempFolder())
            {
                var db = new DbCommon(dir.Path);
                db.Open();
                db.BabyListTable.Insert(new List<BabyData> { new BabyData { bid = 5, nickName = "Bo" } });
                // Null filter arguments return the whole list.
                Assert.Equal("Bo", db.BabyListTable.QueryList<BabyData>(null, null)[0].nickName);

                // A baby with no stored setting still gets one with autoBackup on, as bid 6 shows
                // below.
                BabySetting bs = db.BabysettingTable.GetBabySetting(5);
                Assert.True(bs.autoBackup);
                bs.autoBackup = false;
                bs.folder = "Bo";
                db.BabysettingTable.SetBabySetting(5, bs);
                Assert.False(db.BabysettingTable.GetBabySetting(5).autoBackup);
                Assert.Equal("Bo", db.BabysettingTable.GetBabySetting(5).folder);
                Assert.True(db.BabysettingTable.GetBabySetting(6).autoBackup);
                db.Close();
            }
        }

        [Fact]
        public void BabyBackupStatesAreStoredAndResetOnResume()
        {
            using (var dir = new TempFolder())
            {
                // DbBaby takes the path of one data file rather than a folder.
                var db = new DbBaby(System.IO.Path.Combine(dir.Path, "b.data"));
                Assert.Null(db.Open());
                BackupInfo info = db.BackupStates.GetBackupInfo();
                Assert.Equal(BackupState.Wait, info.activity);
                info.vaccine = BackupState.Finished;
                info.growth = BackupState.DbSyncing;
                info.relative = BackupState.DataError;
                info.activity = BackupState.DataSyncing;
                info.lastFinishedTime = 99;
                db.BackupStates.UpdateBackupInfo(info);

                info = db.BackupStates.GetBackupInfo();
                // CheckState adjusts the stored states: Finished and DataSyncing stay, DbSyncing
                // drops back to Wait, DataError falls back to DbFinished, and lastFinishedTime is
                // kept.
                info.CheckState();
                Assert.Equal(BackupState.Finished, info.vaccine);
                Assert.Equal(BackupState.Wait, info.growth);
                Assert.Equal(BackupState.DbFinished, info.relative);
                Assert.Equal(BackupState.DataSyncing, info.activity);
                Assert.Equal(99, info.lastFinishedTime);

                // ResetState puts vaccine's Finished back to Wait.
                info.ResetState();
                Assert.Equal(BackupState.Wait, info.vaccine);
                db.Close();
            }
        }
    }
}
