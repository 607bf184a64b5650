using System;
using System.Drawing.Imaging;
using Microsoft.Win32;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Raised when a file download finishes.
    /// </summary>
    public delegate void DownloadFinishedEventHandler(Object sender, FileDownloaderEventArgs e);
    /// <summary>
    /// Raised as a file download makes progress.
    /// </summary>
    public delegate void DownloadProgressEventHandler(Object sender, FileDownloaderEventArgs e);
}
