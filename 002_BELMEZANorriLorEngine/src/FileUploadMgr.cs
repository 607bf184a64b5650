/*
 * Queues files for upload and keeps at most MaxThreads FileUploader instances running at once. A
 * dedicated thread, started in the constructor, loops in Run. When the queue has a file and a slot
 * is free, it takes the oldest file and starts a FileUploader; otherwise it waits on _uploadLock.
 * UploadFile and each uploader's finish callback pulse that lock, so the loop wakes when work
 * arrives or a slot frees up. Dispose sets the abort flag, pulses and joins the thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    internal class FileUploadMgr : IDisposable
    {
        //Files to be uploaded
        private List<LocalFileData> _uploadQueue;
        private List<FileUploader> _fileUploaders;
        private Thread _uploadThread;
        /// <summary>
        /// This is volatile because Run reads it outside the lock on each loop test, while Dispose
        /// writes it from another thread.
        /// </summary>
        private volatile bool _uploadAbort;
        public FileUploadFinishedEventHandler UploadFinished;
        public FileUploadProgressEventHandler UploadProgress;

        public FileUploadMgr()
        {
            _uploadQueue = new List<LocalFileData>();
            _fileUploaders = new List<FileUploader>();
            _uploadAbort = false;
            _uploadThread = new Thread(Run);
            _uploadThread.Start(null);
        }

        ~FileUploadMgr()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            try
            {
                if (disposing)
                {
                    lock (_uploadLock)
                    {
                        _uploadAbort = true;
                        Monitor.PulseAll(_uploadLock);
                    }

                    // The join happens after the lock is released. Holding the lock here would
                    // keep Run from reacquiring it after its Wait, so Run could never see the flag
                    // and exit.
                    _uploadThread.Join();
                    _uploadThread = null;
                }
            }
            finally
            {
                _disposed = true;
            }
        }

        #region 属性字段
        /// <summary>
        /// The width and height limits are copied into each FileUploader when it is created, so a
        /// change applies only to files started later.
        /// </summary>
        private int _maxImageWidth = 1600;
        private int _maxImageHeight = 1600;
        /// <summary>
        /// Run reads this under the lock on each pass, so a changed value is acted on the next time
        /// the loop wakes.
        /// </summary>
        private int _maxThreads = 2;
        private object _uploadLock = new object(); // used to sync on _uploadQueue and uploaderList.
        private bool _disposed;

        /// <summary>
        /// 获取或设置最大线程(同时可以多少个上传线程)
        /// </summary>
        public int MaxThreads
        {
            get { return _maxThreads; }
            set { _maxThreads = value; }
        }

        /// <summary>
        /// 获取或设置图片的最大宽度
        /// </summary>
        public int MaxImageWidth
        {
            get
            {
                return _maxImageWidth;
            }
            set
            {
                _maxImageWidth = value;
            }
        }

        /// <summary>
        /// 获取或设置图片的最大高度
        /// </summary>
        public int MaxImageHeight
        {
            set
            {
                _maxImageHeight = value;
            }
            get
            {
                return _maxImageHeight;
            }
        }
        #endregion

        public void UploadFile(LocalFileData fileData)
        {
            if (fileData == null)
            {
                return;
            }

            lock (_uploadLock)
            {
                _uploadQueue.Add(fileData);
                Monitor.PulseAll(_uploadLock);
            }
        }

        /// <summary>
        /// This runs on the finished uploader's own thread. Removing the uploader frees a slot, and
        /// the pulse wakes Run so the next queued file can start. The outside event is raised after
        /// the lock is released.
        /// </summary>
        private void UploadFinishedEvent(object sender, FileUploaderEventArgs e)
        {
            lock (_uploadLock)
            {
                _fileUploaders.Remove(sender as FileUploader);
                Monitor.PulseAll(_uploadLock);
            }

            if (UploadFinished != null)
            {
                UploadFinished(this, e);
            }
        }

        private void UploadProgressEvent(object sender, FileUploaderEventArgs e)
        {
            if (UploadProgress != null)
            {
                UploadProgress(this, e);
            }
        }

        private void Run(Object data)
        {
            while (!_uploadAbort)
            {
                lock (_uploadLock)
                {
                    // With MaxThreads 2 and two uploaders running, a third queued file waits here
                    // until one of them finishes and UploadFinishedEvent pulses.
                    if (_uploadQueue.Count <= 0 || _fileUploaders.Count >= _maxThreads)
                    {
                        // Dispose sets the flag under this same lock, so the check keeps the
                        // thread from waiting after the final pulse. The continue then re-tests
                        // the loop condition.
                        if (!_uploadAbort)
                            Monitor.Wait(_uploadLock);
                        continue;
                    }
                    LocalFileData fileData = _uploadQueue[0];
                    _uploadQueue.RemoveAt(0);
                    if (fileData != null)
                    {
                        FileUploader uploader = new FileUploader(fileData, _maxImageWidth, _maxImageHeight,
                            new FileUploadFinishedEventHandler(UploadFinishedEvent), new FileUploadProgressEventHandler(UploadProgressEvent));
                        _fileUploaders.Add(uploader);
                    }
                }
            }
        }

    }
}
