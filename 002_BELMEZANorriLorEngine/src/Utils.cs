using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Server times are UNIX times in milliseconds, in UTC.
    /// </summary>
    public class Utils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long GetCurrentUNIXTime()
        {
            return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
        }

        public static DateTime UNIXTimeToDateTime(long time)
        {
            return Epoch.AddMilliseconds(time);
        }

        /// <summary>
        /// Bytes free on the drive that holds path: the mounted drive whose root is the longest
        /// prefix of the full path.
        /// </summary>
        public static long GetAvailableFreeSpace(string path)
        {
            string full = Path.GetFullPath(path);
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName;
                if (full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && drive.IsReady
                    && (best == null || root.Length > best.RootDirectory.FullName.Length))
                    best = drive;
            }
            return best != null ? best.AvailableFreeSpace : 0;
        }

        /// <summary>
        /// The folder under photos/ that an entry's files go to: the year and month of its time.
        /// </summary>
        public static string GetSaveFolder(Activity activity)
        {
            if (activity == null || !activity.actiTime.HasValue)
                return null;
            return GetSaveFolder(activity.actiTime.Value);
        }

        public static string GetSaveFolder(long time)
        {
            return UNIXTimeToDateTime(time).ToString("yyyy-MM");
        }

        public static string GetDeviceId()
        {
            return GetHashString(Environment.MachineName + "/" + Environment.UserName);
        }

        public static DeviceInfo GetDeviceInfo()
        {
            DeviceInfo info = new DeviceInfo();
            info.uuid = GetDeviceId();
            info.name = Environment.MachineName;
            info.os = Environment.OSVersion.Platform.ToString();
            info.version = Environment.OSVersion.Version.ToString();
            info.model = "PC";
            info.dw = SystemInformation.PrimaryMonitorSize.Width;
            info.dh = SystemInformation.PrimaryMonitorSize.Height;
            return info;
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text.
        /// </summary>
        public static string GetHashString(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// Orders the request's parameter values before they are signed.
    /// </summary>
    class ParamComp : System.Collections.Generic.IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return string.CompareOrdinal(x, y);
        }
    }

    public class MIMEUtils
    {
        public static string GetMimeType(string ext)
        {
            switch ((ext ?? "").TrimStart('.').ToLowerInvariant())
            {
                case "jpg":
                case "jpeg": return "image/jpeg";
                case "png": return "image/png";
                case "gif": return "image/gif";
                case "bmp": return "image/bmp";
                case "mp4": return "video/mp4";
                case "mp3": return "audio/mpeg";
                default: return "application/octet-stream";
            }
        }
    }
}
