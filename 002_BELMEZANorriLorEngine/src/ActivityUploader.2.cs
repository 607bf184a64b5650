using System;
using BELMEZA.NorriLor.Database;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Raised when an activity upload finishes; the arguments describe the activity.
    /// </summary>
    public delegate void ActivityUploadFinishedEventHandler(Object sender, ActivityUploaderEventArgs e);
    /// <summary>
    /// Raised as an activity upload makes progress.
    /// </summary>
    public delegate void ActivityUploadProgressEventHandler(Object sender, ActivityUploaderEventArgs e);
}
