/*
 * Drives the main window and its dialogs through button clicks and private handlers to check whole
 * jobs. These include a baby's backup with stop, resume, failure and refusal, the free space
 * check, and automatic backup. They also cover settings, the update check, closing to the
 * notification area, log reports and uninstalling. Each test opens a form through Ui, points
 * Engine.Instance at a temporary backup folder and waits on background work with
 * TestEngine.WaitFor. Ui.Dialogs records the message boxes shown, or answers a dialog through the
 * handler it is given.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using app;
using BELMEZA.NorriLor.Engine;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class JobTests
    {
        /// <summary>
        /// Where a finished backup of baby 2001 puts its book: the backup path, then the resource's
        /// backup folder, then the baby's folder, then babybook.html.
        /// </summary>
        private static string BabyBook(string backupPath)
        {
            return Path.Combine(backupPath, app.Properties.Resources.BackupFolder, "Lily", "babybook.html");
        }

        /// <summary>
        /// The backup copies WebContent from the program's folder, which under the test host is
        /// not ValviNo.exe's: the templates are laid in the backup folder as that copy would.
        /// </summary>
        private static void LayTemplates(string backupPath, string baby = "Lily")
        {
            string htl = Path.Combine(backupPath, app.Properties.Resources.BackupFolder, baby, "book-data", "htl");
            Directory.CreateDirectory(htl);
            // File.Copy throws if a template is already there, so each call needs a fresh backup
            // folder.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebContent", "book-data", "htl")))
                File.Copy(file, Path.Combine(htl, Path.GetFileName(file)));
        }

        [Fact]
        public void BackupStopsResumesAndWritesTheBabyBook()
        {
            using (FormMain form = Ui.StartSignedIn())
            using (var dir = new TempFolder())
            using (var dialogs = new Ui.Dialogs())
            {
                // The shortcut setting is turned on so the backup writes the desktop shortcut
                // checked further down.
                Engine.Instance.BackupPath = dir.Path;
                Engine.Instance.DesktopLNK = true;
                LayTemplates(dir.Path);
                MainPanel panel = form.MainPanel;
                Baby lily = Engine.Instance.User.FindBaby(2001);
                Button backup = Ui.Field<Button>(panel, "btnBackup");
                // The same button starts and stops a backup. The first click starts it at once;
                // the second asks it to stop, which completes in the background, and a stopped
                // backup leaves no book.
                backup.PerformClick();
                Assert.True(lily.IsBackup());
                backup.PerformClick();
                TestEngine.WaitFor(() => !lily.IsBackup());
                Assert.False(File.Exists(BabyBook(dir.Path)));

                // The test waits for the button to be enabled before clicking again. This run goes
                // to the end, writes the book and enables preview.
                TestEngine.WaitFor(() => backup.Enabled);
                backup.PerformClick();
                TestEngine.WaitFor(() => !lily.IsBackup() && File.Exists(BabyBook(dir.Path)), 60);
                TestEngine.WaitFor(() => Ui.Field<Button>(panel, "btnPreview").Enabled);
                // Only the text before backup_done's first placeholder is compared, because the
                // rest is filled in at run time.
                Assert.StartsWith(app.Properties.Resources.backup_done.Split('{')[0], Ui.Field<Label>(panel, "labelBackup").Text);
                // Photos go under the book's folder by month, named IMG_ plus the file's secret,
                // as in BookTests.
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(BabyBook(dir.Path)), "photos", "2025-11", "IMG_p1.jpg")));
                string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Lily.lnk");
                // On Mono the shortcut is written as text, and its TargetPath line points at the
                // book.
                Assert.Contains("TargetPath=" + BabyBook(dir.Path), File.ReadAllText(shortcut));

                // Mono cannot hand a folder to the desktop's opener: Process.Start of it throws.
                Assert.Throws<System.ComponentModel.Win32Exception>(() => Ui.Field<Button>(panel, "btnPreview").PerformClick());
                // The failed preview showed no message. Once the book file is gone, preview
                // reports ErrorNoBookFile instead.
                Assert.Empty(dialogs.Messages);
                File.Delete(BabyBook(dir.Path));
                Ui.Field<Button>(panel, "btnPreview").PerformClick();
                Assert.Equal(new[] { app.Properties.Resources.ErrorNoBookFile }, dialogs.Messages);

                // A folder in the way of a relative's avatar: the download fails, and so does the backup.
                string avatar = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(BabyBook(dir.Path)), "book-data", "thumbnail", "relative")).Single();
                File.Delete(avatar);
                // With the avatar deleted and a folder at its name plus .tmp, the next run cannot
                // fetch the avatar again: the state turns Failed and the file stays absent.
                Directory.CreateDirectory(avatar + ".tmp");
                backup.PerformClick();
                TestEngine.WaitFor(() => lily.State == BabyBackupState.Failed, 60);
                Assert.False(File.Exists(avatar));
                // UpdateUI is called directly so the label is refreshed from the baby's state
                // before it is read.
                Ui.Call(panel, "UpdateUI", lily);
                Assert.Equal(app.Properties.Resources.backup_failed, Ui.Field<Label>(panel, "labelBackup").Text);

                // With right set to 2, the click refuses at once: no backup starts and the
                // no-right message names the baby.
                lily.BabyData.right = 2;
                backup.PerformClick();
                Assert.False(lily.IsBackup());
                Assert.Equal(string.Format(app.Properties.Resources.BackupNoRight, "Lily"), dialogs.Messages.Last());
            }
        }

        private static void Run(string file, string args)
        {
            // UseShellExecute false runs the tool directly in the test's own environment, and a
            // nonzero exit code fails the test.
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void TooLittleFreeSpaceWarnsAndStartsNoBackup()
        {
            using (var dir = new TempFolder())
            using (FormMain form = Ui.StartSignedIn())
            using (var dialogs = new Ui.Dialogs())
            {
                // A 20 MB drive of its own, far under the 500 MB a backup asks for.
                string image = dir.Path + ".img";
                // The image is made beside the temp folder, formatted and loop-mounted over it.
                // This needs truncate, mkfs.ext4 and mount, and the rights to mount.
                Run("truncate", "-s 20M " + image);
                Run("mkfs.ext4", "-q " + image);
                Run("mount", "-o loop " + image + " " + dir.Path);
                try
                {
                    // The expected warning is the resource text with 500 filled in.
                    string warning = string.Format(app.Properties.Resources.PoorFreeSpace, 500);
                    Engine.Instance.BackupPath = dir.Path;
                    MainPanel panel = form.MainPanel;
                    Baby lily = Engine.Instance.User.FindBaby(2001);
                    Ui.Field<Button>(panel, "btnBackup").PerformClick();
                    // The click only warns: no backup starts, one dialog shows the warning, and
                    // after UpdateUI the label shows it too.
                    Assert.False(lily.IsBackup());
                    Assert.Equal(new[] { warning }, dialogs.Messages);
                    Ui.Call(panel, "UpdateUI", lily);
                    Assert.Equal(warning, Ui.Field<Label>(panel, "labelBackup").Text);
                }
                finally
                {
                    // The unmount runs even when an assertion fails, and it comes before the
                    // TempFolder is disposed, as the order of the using blocks makes it.
                    Run("umount", dir.Path);
                    File.Delete(image);
                }
            }
        }

        [Fact]
        public void AutomaticBackupStartsAtOnceThenAfterTheInterval()
        {
            // Deletes any data file for baby 2002 left in the engine's local app data folder,
            // before the form opens.
            File.Delete(Path.Combine(TestEngine.Init().LocalAppDataPath, "2002.data"));
            using (FormMain form = Ui.StartSignedIn())
            using (var dir = new TempFolder())
            {
                Engine.Instance.BackupPath = dir.Path;
                LayTemplates(dir.Path, "Leo");
                MainPanel panel = form.MainPanel;
                // Auto backup is turned off for baby 2001, so only 2002 is backed up here.
                Engine.Instance.SetAutoBackup(2001, false);
                Baby leo = Engine.Instance.User.FindBaby(2002);
                panel.SetCurrentBaby(2002);
                CheckBox auto = Ui.Field<CheckBox>(panel, "cbAutoBackup");
                // Setting Checked does not raise Click, so the handler is called by hand; turning
                // auto backup on starts a backup at once.
                auto.Checked = true;
                Ui.Call(panel, "cbAutoBackup_Click", auto, EventArgs.Empty);
                Assert.True(Engine.Instance.GetAutoBackup(2002));
                Assert.True(leo.IsBackup());
                TestEngine.WaitFor(() => !leo.IsBackup(), 60);
                long first = leo.GetLastBackupTime();
                // Of the entry's three photos, the two whose files are not ready are not fetched.
                string month = Path.Combine(dir.Path, app.Properties.Resources.BackupFolder, "Leo", "photos", "2025-11");
                Assert.Equal(new[] { "IMG_p4.jpg" }, Directory.GetFiles(month).Select(Path.GetFileName));

                // With an interval of 3600 set just after a finished backup, AutoBackup starts
                // nothing. With an interval of 1 and a pump of 1100, the next call starts a new
                // run whose last backup time is later than the first.
                Engine.Instance.BackupTime = 3600;
                Ui.Call(panel, "AutoBackup");
                Assert.False(leo.IsBackup());
                Engine.Instance.BackupTime = 1;
                TestEngine.Pump(1100);
                Ui.Call(panel, "AutoBackup");
                TestEngine.WaitFor(() => !leo.IsBackup() && leo.GetLastBackupTime() > first, 60);
            }
        }

        [Fact]
        public void SettingsAreSavedAndAFolderNameThatIsNotValidIsRefused()
        {
            using (FormMain form = Ui.StartSignedIn())
            using (var dir = new TempFolder())
            using (var dialogs = new Ui.Dialogs())
            {
                // Auto start is turned off and the Run value removed first, so that checking auto
                // start in the dialog has a change to make.
                Engine.Instance.AutoStart = false;
                Program.RunWhenStart(false);
                using (var settings = new FormSetting())
                {
                    settings.Show();
                    // A folder that does not exist is refused with FolderFormatError, and the same
                    // dialog then takes a second try.
                    Ui.Field<TextBox>(settings, "textBoxFolder").Text = Path.Combine(dir.Path, "not", "there");
                    Ui.Field<Button>(settings, "btnOK").PerformClick();
                    Assert.Equal(new[] { app.Properties.Resources.FolderFormatError }, dialogs.Messages);
                    Ui.Field<TextBox>(settings, "textBoxFolder").Text = dir.Path;
                    Ui.Field<CheckBox>(settings, "cbAutoStart").Checked = true;
                    Ui.Field<CheckBox>(settings, "cbDesktopLNK").Checked = false;
                    Ui.Field<RadioButton>(settings, "rbExit").Checked = true;
                    // Index 1 is the entry whose value is 10800, which the reopened dialog then
                    // shows as its selected item.
                    Ui.Field<ComboBox>(settings, "comboBoxTime").SelectedIndex = 1;
                    Ui.Field<Button>(settings, "btnOK").PerformClick();
                }
                Engine engine = Engine.Instance;
                Assert.Equal(dir.Path, engine.BackupPath);
                Assert.True(engine.AutoStart);
                Assert.False(engine.DesktopLNK);
                Assert.Equal(1, engine.CloseAction);
                Assert.Equal(10800, engine.BackupTime);
                // On Mono this key lives in Mono's own registry files under the user's home.
                using (RegistryKey run = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"))
                    Assert.NotNull(run.GetValue(Constants.RegistryRunKey));
                using (var settings = new FormSetting())
                {
                    settings.Show();
                    Assert.Equal(dir.Path, Ui.Field<TextBox>(settings, "textBoxFolder").Text);
                    Assert.Equal(10800, ((ItemObject)Ui.Field<ComboBox>(settings, "comboBoxTime").SelectedItem).Value);
                    // Unchecking auto start and saving removes the Run value again.
                    Ui.Field<CheckBox>(settings, "cbAutoStart").Checked = false;
                    Ui.Field<Button>(settings, "btnOK").PerformClick();
                }
                using (RegistryKey run = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"))
                    Assert.Null(run.GetValue(Constants.RegistryRunKey));
            }
        }

        [Fact]
        public void UpdateShowsTheNotesDownloadsAndRunsTheInstaller()
        {
            string ran = Path.Combine(Path.GetTempPath(), "ValviNoSetup.ran");
            // The installer program records each run in this file. Deleting the file first means
            // its later appearance proves that this test's run happened.
            File.Delete(ran);
            using (FormMain form = Ui.StartSignedIn())
            using (new Ui.Dialogs(dialog =>
            {
                var update = (FormUpdate)dialog;
                TextBox notes = Ui.Field<TextBox>(update, "textBoxDes");
                TestEngine.WaitFor(() => notes.Visible);
                Assert.Equal("修复了已知问题。", notes.Text);
                Ui.Field<Button>(update, "btnOK").PerformClick();
            }))
            {
                Ui.Call(form, "CheckUpdate");
                // After CheckUpdate returns, the main window is closed or hidden, and the marker
                // file appears once the installer has run.
                Assert.True(form.IsDisposed || !form.Visible);
                TestEngine.WaitFor(() => File.Exists(ran));
            }
        }

        [Fact]
        public void UpdateCheckThatCannotAuthoriseShowsTheError()
        {
            string host = CloudCommand.HostName;
            using (FormMain form = Ui.StartSignedOut())
            using (var update = new FormUpdate())
            {
                // Nothing answers on port 1.
                CloudCommand.HostName = "cloud.test:1";
                try
                {
                    update.Show();
                    Label title = Ui.Field<Label>(update, "labelTitle");
                    // When no connection can be made, the dialog's title becomes CheckNewVersion4.
                    // The host is restored in finally because HostName is static.
                    TestEngine.WaitFor(() => title.Text == app.Properties.Resources.CheckNewVersion4);
                }
                finally
                {
                    CloudCommand.HostName = host;
                }
            }
        }

        [Fact]
        public void ClosingHidesToTheNotificationAreaOrExits()
        {
            using (FormMain form = Ui.StartSignedIn())
            {
                // Close action 0 hides the window into the notification area instead of disposing
                // it, and ShowFromTray brings it back; close action 1 closes and disposes it.
                Engine.Instance.CloseAction = 0;
                form.Close();
                Assert.False(form.Visible);
                Assert.False(form.IsDisposed);
                Assert.True(Ui.Field<NotifyIcon>(form, "_notifyIcon").Visible);
                Ui.Call(form, "ShowFromTray");
                Assert.True(form.Visible);

                Engine.Instance.CloseAction = 1;
                form.Close();
                Assert.True(form.IsDisposed);
            }
        }

        /// <summary>
        /// NoInlining keeps Fail's own frame in the stack trace, and its ref Message parameter
        /// gives that frame a signature with Message&amp;.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void Fail(ref Message m, string text)
        {
            throw new InvalidOperationException(text);
        }

        [Fact]
        public void LogLinesGoToTheMonthsFileAndTheCloud()
        {
            Engine engine = TestEngine.Init();
            // A Guid makes the line unique, so matching it in the file and in the cloud's state
            // cannot pick up an earlier run.
            string text = "log line " + Guid.NewGuid();
            engine.Log(MsgType.Information, Engine.GetLogInfo(), text);
            // The line is in the monthly file as soon as Log returns, but it reaches the cloud
            // later, so that part is waited for.
            Assert.Contains(text, File.ReadAllText(engine.localLog.getFilePath()));
            TestEngine.WaitFor(() => TestEngine.CloudState().Contains(text));
            // An error report carries the exception's stack trace, with frames such as WndProc (Message& m).
            string report = null;
            Message message = new Message();
            try { Fail(ref message, "error " + text); } catch (Exception e) { report = e.ToString(); }
            // The report carries Fail's exception text, including its Message& frame, and reaches
            // the cloud in the background.
            engine.ReportClientError(1, report);
            TestEngine.WaitFor(() => TestEngine.CloudState().Contains("error " + text));
        }

        [Fact]
        public void UninstallRemovesTheDataFoldersAndTheRunValue()
        {
            using (var home = new TempFolder())
            {
                // Data folders under a temporary home, which the uninstaller reaches through HOME.
                string[] folders = { Path.Combine(home.Path, ".config", "SelneNia"), Path.Combine(home.Path, ".local", "share", "SelneNia") };
                foreach (string folder in folders)
                    Directory.CreateDirectory(folder);
                // Mono keeps the current user's registry as files under the home's .mono folder.
                // This values.xml holds a Run value for the uninstaller to remove.
                string run = Path.Combine(home.Path, ".mono/registry/CurrentUser/software/microsoft/windows/currentversion/run");
                Directory.CreateDirectory(run);
                File.WriteAllText(Path.Combine(run, "values.xml"), "<values><value name=\"SelneNia\" type=\"string\">ValviNo.exe</value></values>");

                // installutil /u runs the executable's installers in uninstall mode. HOME is set
                // to the temporary home, so the uninstaller works on that home and not the user's
                // own.
                var start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe /u ValviNo.exe") { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
                start.EnvironmentVariables["HOME"] = home.Path;
                using (Process p = Process.Start(start))
                    Assert.True(p.WaitForExit(60000));
                // Both folders are gone, and the Run value no longer appears in the file.
                Assert.DoesNotContain(folders, Directory.Exists);
                Assert.DoesNotContain("SelneNia", File.ReadAllText(Path.Combine(run, "values.xml")));
            }
        }
    }
}
