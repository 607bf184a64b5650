/*
 * Defines the event-argument types that carry the results of cloud requests, file downloads and
 * uploads, activity uploads, upload progress and backups, together with an error made of a code
 * and a message and a log location made of a file and a line. Base exposes a CloudRequest event.
 * Its CloudRequestCallback wraps a command, its parameters, the result and the data in
 * CloudRequestEventArgs and starts each subscriber asynchronously. Derived classes such as Engine
 * pass that method as the completion callback of a request and override it to act on results
 * before forwarding them.
 */
using System;
using System.Collections.Generic;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// Callers such as Engine test code against (int)DWERROR.S_OK and treat any other value as
    /// failure; in this class, message is read only by ToString.
    /// </summary>
    public class BTError
    {
        public int code;
        public string message;
        public override string ToString()
        {
            // Example: code 5 and message "busy" give "code:5 message:busy"; a null message
            // becomes empty text in the concatenation.
            return "code:" + code + " message:" + message;
        }
    };
    public class BTLogInfo
    {
        public int linenum;
        public string filename;
        public override string ToString()
        {
            // Engine.Log appends this text to each log line, e.g. "[filename:Engine.cs][line:42]";
            // a null filename prints as empty text.
            return "[filename:" + filename + "][line:" + linenum + "]";
        }
    };
    public class CloudRequestEventArgs : EventArgs
    {
        public readonly string Command;
        public readonly Dictionary<string, Object> CommandParams;
        public readonly BTError Result;
        public readonly Object Data;
        /// <summary>
        /// The dictionary and data object are kept as the same references the caller passed, so
        /// later changes by the caller are visible to handlers.
        /// </summary>
        public CloudRequestEventArgs(string command, Dictionary<string, Object> commandParams, BTError result, Object data)
        {
            this.Command = command;
            this.CommandParams = commandParams;
            this.Result = result;
            this.Data = data;
        }
    }
    public class FileDownloaderEventArgs : EventArgs
    {
        /// <summary>
        /// Result is a plain int here, unlike the BTError results of the other argument types.
        /// </summary>
        public readonly int Result;
        public readonly string Filename;  //当Result为Completed时有意义
        public readonly string Url;
        public readonly object Tag;
        public readonly long Length;
        /// <summary>
        /// CompletedLength counts progress against Length, the total size.
        /// </summary>
        public readonly long CompletedLength;
        public FileDownloaderEventArgs(int result, string filename, string url, object tag, long length, long completedLength)
        {
            this.Result = result;
            this.Filename = filename;
            this.Url = url;
            this.Tag = tag;
            this.Length = length;
            this.CompletedLength = completedLength;
        }
    }
    public class FileUploaderEventArgs : EventArgs
    {
        public readonly BTError Result;
        public readonly BELMEZA.NorriLor.Base.LocalFileData FileData;
        public readonly Int64 Length;
        public readonly Int64 CompletedLength;
        public readonly BELMEZA.NorriLor.Base.FileDataRes Res;
        public FileUploaderEventArgs(BTError result, BELMEZA.NorriLor.Base.LocalFileData fileData, Int64 length, Int64 completedLength, BELMEZA.NorriLor.Base.FileDataRes res)
        {
            this.Result = result;
            this.FileData = fileData;
            this.Length = length;
            this.CompletedLength = completedLength;
            this.Res = res;
        }
    }

    public class ActivityUploaderEventArgs : EventArgs
    {
        public readonly long BabyId;
        public readonly long ActId;
        public readonly BTError Result;
        public readonly int Progress;
        public ActivityUploaderEventArgs(BTError result, long bid, long actId, int progress)
        {
            this.BabyId = bid;
            this.ActId = actId;
            this.Result = result;
            this.Progress = progress;
        }
    }

    public class UploadProgressEventArgs : EventArgs
    {
        public readonly long BabyId;
        public readonly bool Finished;
        public readonly int Progress;

        public UploadProgressEventArgs(long bid, int progress, bool finished)
        {
            this.BabyId = bid;
            this.Finished = finished;
            this.Progress = progress;
        }
    }
    public class BackupEventArgs : EventArgs
    {
        public readonly BabyBackupState State;
        public readonly int Progress;
        public readonly long Bid;
        public BackupEventArgs(long bid, BabyBackupState state, int progress)
        {
            this.Bid = bid;
            this.State = state;
            this.Progress = progress;
        }
    }
    public class BackupInfoEventArgs : EventArgs
    {
        public readonly bool IsData;
        public readonly int Count;
        public readonly long Bid;
        public BackupInfoEventArgs(long bid, bool isData, int count)
        {
            this.Bid = bid;
            this.IsData = isData;
            this.Count = count;
        }
    }

    /// <summary>
    /// Base
    /// </summary>
    public class Base
    {
        public event EventHandler CloudRequest;
        /// <summary>
        /// Raises CloudRequest with one CloudRequestEventArgs shared by all handlers; when no
        /// handler is attached, nothing happens and the result is dropped.
        /// </summary>
        protected virtual void CloudRequestCallback(string cmd, Dictionary<string, Object> cmdParams, BTError result, Object data)
        {
            if (CloudRequest != null)
            {
                CloudRequestEventArgs args = new CloudRequestEventArgs(cmd, cmdParams, result, data);
                // Each target is invoked separately because BeginInvoke on a delegate with more
                // than one target throws ArgumentException.
                Delegate[] ds = CloudRequest.GetInvocationList();
                foreach (Delegate d in ds)
                {
                    EventHandler s = (EventHandler)d;
                    // Handlers run on thread-pool threads with a null sender and are not awaited,
                    // so they may run concurrently and after this method returns.
                    s.BeginInvoke(null, args, null, null);
                }
            }
        }
    }
}
