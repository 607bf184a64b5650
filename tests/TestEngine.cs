using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BELMEZA.NorriLor.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The engine as the program starts it (Program.InitEngine with the test App.config),
    /// once per run, on data folders of its own under the temp folder.
    /// </summary>
    public static class TestEngine
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "tests-home-" + Process.GetCurrentProcess().Id);

        public static Engine Init()
        {
            if (Engine.Instance == null)
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
                app.Program.InitEngine();
            }
            return Engine.Instance;
        }

        /// <summary>
        /// Runs the UI thread's queue until the condition holds, or fails after the timeout.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// What the cloud stand-in holds (GET /_state).
        /// </summary>
        public static string CloudState()
        {
            using (WebClient client = new WebClient())
                return client.DownloadString("https://api.cloud.test:8443/_state");
        }
    }
}
