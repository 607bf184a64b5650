/*
 * An installer class whose only active hooks run during uninstall. Before uninstall, it kills
 * running copies of the app from the install folder. After uninstall, it deletes per-user data
 * folders and a Run-key startup value. The install and commit hooks are empty. Each step swallows
 * its exceptions so that no failure aborts the uninstall, and only the registry step logs its
 * error.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;

namespace app {
	using System.ComponentModel;

	[RunInstaller(true)]
	public class MyInstaller : Installer {

		private IContainer components = null;

		public MyInstaller() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.BeforeUninstall += new InstallEventHandler(this.MyInstaller_BeforeUninstall);
			this.Committed += new InstallEventHandler(this.MyInstaller_Committed);
			this.Committing += new InstallEventHandler(this.MyInstaller_Committing);
			this.BeforeInstall += new InstallEventHandler(this.MyInstaller_BeforeInstall);
			this.AfterUninstall += new InstallEventHandler(this.MyInstaller_AfterUninstall);
		}

		/// <summary>
		/// This kills only processes started from targetdir\ValviNo.exe, compared ignoring case,
		/// so its files are not in use during uninstall. Copies with the same name elsewhere keep
		/// running.
		/// </summary>
		private void MyInstaller_BeforeUninstall(object sender, InstallEventArgs e) {
			try {
				// Comes from the setup's context parameters. If it is absent, Path.Combine throws
				// on null, the outer catch absorbs it, and nothing is killed.
				string target = this.Context.Parameters["targetdir"];
				string exe = Path.Combine(target, "ValviNo.exe");

				Process[] processList = Process.GetProcessesByName("ValviNo");
				foreach (Process p in processList) {
					try {
						// Reading MainModule can throw for protected or other-bitness processes;
						// the inner catch skips that process and moves on to the next one.
						if (exe.Equals(p.MainModule.FileName, StringComparison.OrdinalIgnoreCase)) {
							p.Kill();
							// Waits at most 3000 ms for the process to exit, then continues either
							// way.
							p.WaitForExit(3000);
						}
					} catch {
					}
				}
			} catch {
			}
		}

		private void MyInstaller_AfterUninstall(object sender, InstallEventArgs e) {
			try {
				// Local and roaming data are handled in separate try blocks, so a failure on one
				// does not skip the other.
				string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				string rallanorPath = Path.Combine(appDataPath, "SelneNia");
				if (System.IO.Directory.Exists(rallanorPath)) {
					DirectoryInfo directoryInfo = new DirectoryInfo(rallanorPath);
					directoryInfo.Delete(true);
				}
			} catch {
			}
			try {
				string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				string rallanorPath = Path.Combine(appDataPath, "SelneNia");
				if (System.IO.Directory.Exists(rallanorPath)) {
					DirectoryInfo directoryInfo = new DirectoryInfo(rallanorPath);
					directoryInfo.Delete(true);
				}
			} catch {
			}

			try {
				// Only the uninstalling user's hive is touched. CreateSubKey opens the Run key, or
				// creates it if absent, with write access.
				Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
				// DeleteValue throws when there is no SelneNia value, and that case is logged.
				using (Microsoft.Win32.RegistryKey stkey = rk.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"))
					stkey.DeleteValue("SelneNia");
				rk.Close();
			} catch (Exception ex) {
				BELMEZA.NorriLor.Engine.Engine.Instance.Log(BELMEZA.NorriLor.Engine.MsgType.Error, BELMEZA.NorriLor.Engine.Engine.GetLogInfo(), ex);
				Console.WriteLine("{0} Exception caught.", ex);
			}
		}

		private void MyInstaller_BeforeInstall(object sender, InstallEventArgs e) {
		}

		private void MyInstaller_Committed(object sender, InstallEventArgs e) {
		}

		private void MyInstaller_Committing(object sender, InstallEventArgs e) {
		}
	}
}
