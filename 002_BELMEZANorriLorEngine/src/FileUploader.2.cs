using System;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Reports upload progress for a single file.
    /// </summary>
    public delegate void UploadProgressEventHandler(Object sender, UploadProgressEventArgs e);
}
