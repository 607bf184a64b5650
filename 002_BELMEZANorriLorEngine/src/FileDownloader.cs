/*
 * Downloads one URL to a local file on its own thread, writing into filename + ".tmp" and renaming
 * it when the download completes. When Breakpoint is set, it resumes an existing temp file with an
 * HTTP Range request. DownloadProgress fires for each chunk read, and one DownloadFinished event
 * ends every run with a BTErrorCode value. If the target file already exists, the run reports
 * success without any network access. Setting Cancel stops the read loop and reports Cancel.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using BELMEZA.NorriLor.Base;
using System.Xml;

namespace BELMEZA.NorriLor.Engine
{
    public delegate void DownloadFinishedEventHandler(object sender, FileDownloaderEventArgs e);
    public delegate void DownloadProgressEventHandler(object sender, FileDownloaderEventArgs e);

    public class FileDownloader
    {
        #region 成员变量
        private string _url;
        private string _filename;
        private object _tag;
        /// <summary>
        /// When true (the default), an existing temp file is resumed; when false, it is recreated
        /// empty.
        /// </summary>
        private bool _breakpoint;
        /// <summary>
        /// Reset to ServCloudDownError at the start of each run; only the success, cancel and
        /// not-found paths change it.
        /// </summary>
        private Int32 _result;
        volatile bool _cancel;
        /// <summary>
        /// Makes Start ignore calls while a run is active; DownloadFinishedEvent clears it after
        /// the handlers return.
        /// </summary>
        volatile bool _downloading;
        #endregion

        #region 事件
        public event DownloadFinishedEventHandler DownloadFinished;
        public event DownloadProgressEventHandler DownloadProgress;
        #endregion

        #region 构造方法
        public FileDownloader(string url, string filename, Object tag)
        {
            this._url = url;
            this._filename = filename;
            this._tag = tag;
            this._cancel = false;
            this._breakpoint = true;
            this._downloading = false;
        }
        #endregion

        #region 属性
        public bool Breakpoint
        {
            get
            {
                return this._breakpoint;
            }
            set
            {
                this._breakpoint = value;
            }
        }
        public bool Cancel
        {
            get
            {
                return this._cancel;
            }
            set
            {
                this._cancel = value;
            }
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// Returns at once; the result arrives through DownloadFinished, raised on the download
        /// thread.
        /// </summary>
        public void Start()
        {
            if (this._downloading)
                return;
            this._downloading = true;

            Thread thread = new Thread(new ThreadStart(RunDownload));
            thread.Start();
        }
        #endregion

        private void DownloadFinishedEvent()
        {
            if (DownloadFinished != null)
            {
                // Both length values are passed as 0 in this event.
                FileDownloaderEventArgs eventArgs = new FileDownloaderEventArgs(this._result, this._filename, this._url, this._tag, 0, 0);
                DownloadFinished(this, eventArgs);
            }
            this._downloading = false;
        }

        #region 运行
        private void RunDownload()
        {
            this._result = (int)BTErrorCode.ServCloudDownError;
            long          completedLength = 0;
            long          length = 0;
            // An existing final file counts as a finished download.
            if (System.IO.File.Exists(_filename))
            {
                this._result = (int)BTErrorCode.Ok;
                DownloadFinishedEvent();
                return;
            }
            FileStream fileStream = null;
            string tempFile = null;
            try
            {
                tempFile = this._filename + ".tmp";
                // Resumes only when _lopen can open the temp file for read/write (IsFileOpen
                // returns 1). Any other result leaves the stream null, and the run fails. With
                // Breakpoint off, FileMode.Create truncates any existing temp file.
                if (System.IO.File.Exists(tempFile) && this._breakpoint)
                {
                    if (FileFD.IsFileOpen(tempFile) == 1)
                    {
                        fileStream = System.IO.File.OpenWrite(tempFile);
                        completedLength = fileStream.Length;
                        // OpenWrite starts at position 0, so seeking by Length from Current lands
                        // at the end; e.g. 5000 bytes on disk puts writing at 5000 with
                        // completedLength 5000.
                        fileStream.Seek(completedLength, SeekOrigin.Current);
                    }
                }
                else
                {
                    fileStream = new FileStream(tempFile, System.IO.FileMode.Create);
                    completedLength = 0;
                }
            }
            catch (Exception e)
            {
                Engine.Instance.localLog.Write(e, MsgType.Error);
                Console.WriteLine("{0} Exception caught.", e);
            }

            if (fileStream == null)
            {
                this._result = (int)BTErrorCode.ServCloudDownError;
                DownloadFinishedEvent();
                return;
            }

            // Both this connection limit and the certificate callback below are process-wide
            // settings and affect every request, not just this one.
            System.Net.ServicePointManager.DefaultConnectionLimit = 200;
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            try
            {
                System.GC.Collect();

                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CloudCommand.CheckValidationResult);
                request = HttpWebRequest.Create(this._url) as HttpWebRequest;
                request.UserAgent = CloudCommand.GetUseragent();
                request.KeepAlive = false;
                // When resuming, the server returns only the remaining bytes, so its ContentLength
                // is added to what is already on disk: 5000 on disk plus 3000 sent gives length
                // 8000.
                if (completedLength > 0)
                    request.AddRange(completedLength);
                
                response = (HttpWebResponse)request.GetResponse();
                length = response.ContentLength + completedLength;

                byte[] buf = new byte[32768];
                FileDownloaderEventArgs eventArgs;
                if (DownloadProgress != null)
                {
                    eventArgs = new FileDownloaderEventArgs(this._result, this._filename, this._url, this._tag, length, completedLength);
                    DownloadProgress(this, eventArgs);
                }

                Stream sm = response.GetResponseStream();
                int rc;
                try
                {
                    // Reads up to 32768 bytes at a time until the stream ends or Cancel is set,
                    // raising progress with the running total after each write.
                    while (!this._cancel && (rc = sm.Read(buf, 0, 32768)) > 0)
                    {
                        fileStream.Write(buf, 0, rc);
                        completedLength += rc;

                        if (DownloadProgress != null)
                        {
                            eventArgs = new FileDownloaderEventArgs(this._result, this._filename, this._url, this._tag, length, completedLength);
                            DownloadProgress(this, eventArgs);
                        }
                    }
                    sm.Close();
                }
                finally
                {
                    if (sm != null)
                        ((IDisposable)(sm)).Dispose();
                }
                fileStream.Flush();
                fileStream.Close();
                fileStream = null;
                response.Close();
                response = null;

                // The temp file is renamed only on a full read; after a cancel it stays on disk
                // for a later resume.
                if (!this._cancel)
                {
                    System.IO.File.Move(tempFile, this._filename);
                    this._result = (int)BTErrorCode.Ok;
                }
                else
                {
                    this._result = (int)BTErrorCode.Cancel;
                }
            }
            catch (WebException w)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), w);
                Console.WriteLine("{0} Exception caught.", w);
                // For a 404, the response body is parsed as XML; a first "Code" element equal to
                // "NoSuchKey" sets CloudDownNotFound. Otherwise the default error stays. Any
                // failure while reading or parsing the body is ignored.
                var ret = w.Response as HttpWebResponse;
                if (ret != null && ret.StatusCode == HttpStatusCode.NotFound)
                {
                    try
                    {
                        string str = "";
                        using (System.IO.Stream stream = ret.GetResponseStream())
                        {
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                            {
                                str = sr.ReadToEnd();

                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(str);
                                XmlNodeList nodeLst = doc.GetElementsByTagName("Code");
                                if (nodeLst.Count > 0 && "NoSuchKey".Equals(nodeLst[0].InnerText))
                                {
                                    this._result = (int)BTErrorCode.CloudDownNotFound;
                                }

                                Console.WriteLine("Response: {0}", str);
                                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), str);
                            }
                        }
                    } catch { }
                }
                if (ret != null)
                    ret.Close();
            }
            catch (Exception e)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                Console.WriteLine("{0} Exception caught.", e);
            }
            finally
            {
                if (fileStream != null)
                {
                    try
                    {
                        fileStream.Flush();
                        fileStream.Close();
                        fileStream = null;
                    }
                    catch (Exception e)
                    {
                        Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                        Console.WriteLine("{0} Exception caught.", e);
                    }
                }
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (request != null)
                {
                    request.Abort();
                    request = null;
                }
                // Removes the temp file only when the recorded byte counts say it is complete or
                // empty. A failure before any data leaves 0 and 0 and deletes it. A resumed run
                // that fails before the response, with 5000 completed and a length of 0, keeps it.
                // A successful run has already renamed it, so there is nothing to delete.
                if ((length > 0 || completedLength == 0) && (completedLength >= length) && System.IO.File.Exists(tempFile))
                {
                    try
                    {
                        System.IO.File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
            }

            // Every path that reaches the end waits 500 ms before the finished event; the early
            // returns above do not.
            Thread.Sleep(500);
            DownloadFinishedEvent();
        }
        #endregion
    }
}
