using System;
using BELMEZA.NorriLor.Database;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Raised when a cached file's upload finishes.
    /// </summary>
    public delegate void FileUploadFinishedEventHandler(Object sender, FileUploaderEventArgs e);
    /// <summary>
    /// Raised as a cached file's upload makes progress.
    /// </summary>
    public delegate void FileUploadProgressEventHandler(Object sender, FileUploaderEventArgs e);
}
