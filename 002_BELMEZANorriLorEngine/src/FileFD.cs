/*
 * Wraps the Win32 _lopen and CloseHandle calls to test whether a file on disk can be opened for
 * read/write with no sharing restriction.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace BELMEZA.NorriLor.Engine
{
    public class FileFD
    {
        /// <summary>
        /// The handle value _lopen returns on failure.
        /// </summary>
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);
        public const int OF_READWRITE = 0x00000002;
        public const int OF_SHARE_DENY_NONE = 0x00000040;
        /// <summary>
        /// 将文件或设备读/写入指定打开的文件句柄中。
        /// </summary>
        /// <param name="lpPathName">指定文件的路径名。</param>
        /// <param name="iReadWrite">指定打开文件的方式。</param>
        /// <returns>指定文件的句柄</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr _lopen(string lpPathName, int iReadWrite);
        /// <summary>
        /// 关闭一个内核对象
        /// </summary>
        /// <param name="hObject">为刚才打开的文件的句柄</param>
        /// <returns>如果函数成功，返回值为TRUE</returns>
        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns 0 when the file does not exist, 2 when _lopen fails, and 1 when it succeeds; the
        /// handle is closed immediately. FileDownloader resumes a temp file only on 1.
        /// </summary>
        public static int IsFileOpen(string path)
        {
            string url = path;
            if (!File.Exists(url))
            {
                return 0;
            }
            IntPtr vHandle = _lopen(url, OF_READWRITE | OF_SHARE_DENY_NONE);
            if (vHandle == HFILE_ERROR)
            {
                return 2;
            }
            CloseHandle(vHandle);
            return 1;
        }

    }
}
