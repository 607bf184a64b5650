/*
 * Writes the app's log as UTF-8 text under the user's roaming application data folder. The file is
 * picked from the current local date on every write, so entries roll over to a new file when the
 * period changes. The lock serializes writes made through one Log instance.
 */
using System;
using System.IO;
using System.Text;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// The local log: one text file under the app's data folder for each period of the LogType.
    /// Each write appends a line and closes the file again.
    /// </summary>
    public class Log : IDisposable
    {
        private readonly LogType _type;
        private readonly int _envCode;
        private readonly object _lock = new object();

        public Log(LogType type, int envCode)
        {
            _type = type;
            _envCode = envCode;
        }

        public static string Folder
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.AppDataFolder), "log");
            }
        }

        public string getFilePath()
        {
            DateTime now = DateTime.Now;
            string period;
            switch (_type)
            {
                case LogType.Daily: period = now.ToString("yyyyMMdd"); break;
                // Weekly files are named by the Sunday that starts the week, e.g. a Wednesday goes
                // back 3 days.
                case LogType.Weekly: period = now.AddDays(-(int)now.DayOfWeek).ToString("yyyyMMdd"); break;
                case LogType.Annually: period = now.ToString("yyyy"); break;
                default: period = now.ToString("yyyyMM"); break;
            }
            return Path.Combine(Folder, string.Format("log_{0}_{1}.txt", _envCode, period));
        }

        public void Write(string text, MsgType type)
        {
            string path = getFilePath();
            lock (_lock)
            {
                // Recreated on each write, so a deleted log folder does not stop logging.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, new Msg("[" + type + "] " + text, type).ToString(), Encoding.UTF8);
            }
        }

        public void Write(Exception e, MsgType type)
        {
            Write(e.Message + "  [stack]:" + e.StackTrace, type);
        }

        /// <summary>
        /// Nothing to release: no file stays open between writes.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
