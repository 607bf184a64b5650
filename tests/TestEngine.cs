using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BELMEZA.NorriLor.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The tests that use the engine share it, and stop it at the end as the program does.
    /// </summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineCollection>, IDisposable
    {
        public void Dispose()
        {
            if (Engine.Instance != null)
                Engine.Instance.Uninit();
        }
    }

    /// <summary>
    /// The engine as the program starts it (Program.InitEngine with the test App.config),
    /// once per run.
    /// </summary>
    public static class TestEngine
    {
        public static Engine Init()
        {
            if (Engine.Instance == null)
                app.Program.InitEngine();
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

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            WaitFor(() => DateTime.Now > end);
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
