/*
 * Checks engine helpers that need no window. They cover how CloudCommand builds and signs API
 * URLs, the Unix millisecond time helpers, and the monthly log file. They also check how
 * ActivityUploader stores a failed upload, so that a new uploader still reports it. The test that
 * changes CloudCommand's static Token puts it back in finally, because the value is shared with
 * the other tests in the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Database;
using BELMEZA.NorriLor.Engine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class EngineTests
    {
        public EngineTests()
        {
            TestEngine.Init();
        }

        [Fact]
        public void ApiUrlSignsTheSortedValuesWithTheAppSecret()
        {
            string token = CloudCommand.Token;
            try
            {
                CloudCommand.Token = "tok";
                var parms = new Dictionary<string, object> { { "bid", 12 }, { "sort", "ASC" } };
                // The parameters keep the given order and are followed by appKey, token,
                // versionCode and timestamp. The host follows the path: apiacti for /acti and
                // apiuser for /auth here.
                string url = CloudCommand.GetAPIUrl("/acti/pctools/get", parms, "body");
                Assert.StartsWith("https://apiacti.cloud.test:8443/acti/pctools/get?bid=12&sort=ASC&appKey=YOUR_APP_KEY_D&token=tok&versionCode=20&timestamp=", url);
                var query = HttpUtility.ParseQueryString(new Uri(url).Query);
                // The sign is recomputed here from every value except sign's own. The values are
                // sorted ordinally, concatenated and wrapped in the app secret on both sides, then
                // passed through Sha1Util's RFC 2104 HMAC keyed with that same secret.
                var values = query.AllKeys.Where(k => k != "sign").Select(k => query[k]).ToList();
                values.Sort(string.CompareOrdinal);
                string expected = Sha1Util.CalculateRFC2104HMAC(Constants.APP_SECRET_D + string.Concat(values) + Constants.APP_SECRET_D, Constants.APP_SECRET_D);
                Assert.Equal(expected, query["sign"]);
                Assert.Equal("body", query["bodysign"]);

                Assert.StartsWith("https://apiuser.cloud.test:8443/auth?", CloudCommand.GetAPIUrl("/auth", null, null));
                CloudCommand.Token = null;
                // Without a token, /auth still builds a URL with no token parameter, while a path
                // that needs a token throws TokenException.
                Assert.DoesNotContain("token=", CloudCommand.GetAPIUrl("/auth", null, null));
                Assert.Throws<TokenException>(() => CloudCommand.GetAPIUrl("/baby/list/get", null, null));
            }
            finally
            {
                CloudCommand.Token = token;
            }
        }

        [Fact]
        public void UnixTimesAreMillisecondsAndNameTheSaveFolder()
        {
            long before = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            Assert.InRange(Utils.GetCurrentUNIXTime() - before, 0, 5000);
            // Times are milliseconds since the epoch in UTC. GetSaveFolder names the year-month
            // folder, and an activity with no actiTime gets null.
            DateTime date = Utils.UNIXTimeToDateTime(1767225600000);
            Assert.Equal(new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc), date);
            Assert.Equal("2026-01", Utils.GetSaveFolder(1767225600000));
            Assert.Equal(Utils.GetSaveFolder(1767225600000), Utils.GetSaveFolder(new Activity { actiTime = 1767225600000 }));
            Assert.Null(Utils.GetSaveFolder(new Activity()));
        }

        [Fact]
        public void LogWritesTheMonthsFile()
        {
            // The file name joins the number passed here with the current local year and month.
            var log = new Log(LogType.Monthly, 7);
            string path = log.getFilePath();
            Assert.EndsWith("log_7_" + DateTime.Now.ToString("yyyyMM") + ".txt", path);
            // Each line carries its message type in brackets, and an exception is written by its
            // message.
            log.Write("hello log", MsgType.Warning);
            log.Write(new InvalidOperationException("broken"), MsgType.Error);
            string text = File.ReadAllText(path);
            Assert.Contains("[Warning] hello log", text);
            Assert.Contains("[Error] broken", text);
        }

        [Fact]
        public void FailedUploadComesBackFailedAfterAReload()
        {
            using (var dir = new TempFolder())
            {
                var db = new DbCommon(dir.Path);
                db.Open();
                // The photo's file path does not exist, so this upload can only fail.
                var acti = new Activity
                {
                    bid = 2001, actid = 123, actiTime = 1767225600000,
                    itemList = new List<ActivityItem> { new ActivityItem { type = (int)ActivityItemType.Image, data = Json.ToJson(new LocalFileData { filePath = Path.Combine(dir.Path, "missing.jpg") }) } }
                };
                using (var uploader = new ActivityUploader(db))
                {
                    uploader.AddActivity(acti);
                    // The first uploader marks the entry failed and stores local 4 for it;
                    // disposing the uploader leaves that row in the table.
                    TestEngine.WaitFor(() => uploader.GetFailedCount(2001) == 1);
                    Assert.False(uploader.IsUploading());
                }
                Assert.Equal(4, db.LocalActivityTable.QueryLocalActivityList().Single().local);
                // A new uploader on the same store reloads the failed entry from the table, so the
                // count reaches 1 again without any AddActivity.
                using (var uploader = new ActivityUploader(db))
                {
                    TestEngine.WaitFor(() => uploader.GetFailedCount(2001) == 1);
                    Assert.Equal(123, uploader.GetFailedActivities(2001)[0].Activity.actid);
                }
                db.Close();
            }
        }
    }
}
