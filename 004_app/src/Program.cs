using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using BELMEZA.NorriLor.Engine;
using Microsoft.Win32;

namespace app
{
    static class Program
    {
        /// <summary>
        /// The version code sent to the cloud; FormUpdate compares new versions against it.
        /// </summary>
        public const int VersionCode = 20;

        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        /// <summary>
        /// App.config's appSettings as read at the start: under Mono, ConfigurationManager stops
        /// answering them once System.Web's HttpUtility has been used, as every cloud request does.
        /// </summary>
        public static NameValueCollection Settings { get; private set; }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            InitEngine();
            Application.ThreadException += (sender, e) => ReportError(e.Exception);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => ReportError(e.ExceptionObject as Exception);
            Application.Run(new FormMain());
            Engine.Instance.Uninit();
        }

        /// <summary>
        /// Creates the engine on the user's data folders and the App.config settings: the cloud's
        /// host name, its environment and whether this is an admin build.
        /// </summary>
        public static void InitEngine()
        {
            Settings = new NameValueCollection(ConfigurationManager.AppSettings);
            Engine.NewInstance();
            Engine engine = Engine.Instance;
            engine.AppDataPath = CreateFolder(Environment.SpecialFolder.ApplicationData);
            engine.LocalAppDataPath = CreateFolder(Environment.SpecialFolder.LocalApplicationData);
            engine.Init(Settings["HostName"], Constants.APP_KEY_D, Constants.APP_SECRET_D, VersionCode,
                int.Parse(Settings["EnvCode"]), bool.Parse(Settings["Admin"]));
        }

        private static string CreateFolder(Environment.SpecialFolder root)
        {
            string path = Path.Combine(Environment.GetFolderPath(root), Constants.AppDataFolder);
            Directory.CreateDirectory(path);
            return path;
        }

        private static void ReportError(Exception e)
        {
            if (e == null)
                return;
            Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
            Engine.Instance.ReportClientError(1, e.ToString());
        }

        /// <summary>
        /// Adds or removes the program's value under the user's Run key.
        /// </summary>
        public static void RunWhenStart(bool start)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (start)
                    key.SetValue(Constants.RegistryRunKey, "\"" + Application.ExecutablePath + "\"");
                else
                    key.DeleteValue(Constants.RegistryRunKey, false);
            }
        }
    }
}
