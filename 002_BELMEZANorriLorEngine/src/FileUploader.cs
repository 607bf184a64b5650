/*
 * Uploads one local image to the cloud "/file/upload" API on a background thread started from the
 * constructor. Run first copies the source to a temporary file through ImageUtil.CopyPhoto, using
 * the width and height limits. It then streams that copy as a single multipart/form-data part,
 * raising UploadProgress after the header and after each 4 KB chunk. The reply's rc becomes the
 * result code, and UploadFinished carries that code, the file data and the parsed reply. Early
 * exits also raise UploadFinished, with a null reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using BELMEZA.NorriLor.Base;
using System.Drawing;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// The FileUploader delegate for each event handler.
    /// Raised when a cached file's upload finishes.
    /// </summary>
    public delegate void FileUploadFinishedEventHandler(object sender, FileUploaderEventArgs e);
    public delegate void FileUploadProgressEventHandler(object sender, FileUploaderEventArgs e);

    /// <summary>
    /// A singal file uploader(with a dedicated background thread)
    /// </summary>
    public class FileUploader
    {
        /// <summary>
        /// GenerateBoundary picks from these characters to build the multipart boundary.
        /// </summary>
        private static string _allowedCharacters = "abcdefghijklmnopqrstuvwxyz1234567890";

        /// <summary>
        /// event fired when upload is finished.
        /// </summary>
        public event FileUploadFinishedEventHandler UploadFinished;

        /// <summary>
        /// event fired when upload is progressing.
        /// </summary>
        public event FileUploadProgressEventHandler UploadProgress;

        /// <summary>
        /// Every event argument is built with this same object, so handlers see the code as it
        /// stands when the event fires.
        /// </summary>
        private BTError _result = new BTError();
        private LocalFileData _fileData = null;
        private int _maxWidth;
        private int _maxHeight;

        /// <summary>
        /// This is volatile because Cancel sets it from another thread while Run reads it on the
        /// upload thread.
        /// </summary>
        private volatile bool _cancel;

        /// <summary>
        /// The upload thread starts inside the constructor, so the handlers are attached before
        /// it starts. It is a background thread, so an unfinished upload does not keep the
        /// process alive.
        /// </summary>
        public FileUploader(LocalFileData fileData, int maxWidth, int maxHeight, FileUploadFinishedEventHandler finished, FileUploadProgressEventHandler progress)
        {
            _fileData = fileData;
            _maxWidth = maxWidth;
            _maxHeight = maxHeight;
            _cancel = false;
            UploadFinished += finished;
            UploadProgress += progress;

            var thread = new System.Threading.Thread(Run);
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }

        /// <summary>
        /// cancel upload task
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        /// <summary>
        /// Raise UploadFinishedEvent
        /// </summary>
        private void UploadFinishedEvent(FileDataRes res)
        {
            if (UploadFinished != null)
            {
                // The byte counts are passed as 0 here; only progress events carry totals.
                FileUploaderEventArgs e = new FileUploaderEventArgs(_result, _fileData, 0, 0, res);
                UploadFinished(this, e);
            }
        }

        /// <summary>
        /// Raise UploadProgressEvent
        /// </summary>
        private void UploadProgressEvent(long total, long current)
        {
            if (UploadProgress != null)
            {
                FileUploaderEventArgs e = new FileUploaderEventArgs(_result, _fileData, total, current, null);
                UploadProgress(this, e);
            }
        }

        /// <summary>
        /// Builds a random string of 30 to 40 characters, since r.Next(11) yields 0 to 10 and 30 is
        /// added. A long random separator makes it unlikely that the boundary also appears inside
        /// the file bytes.
        /// </summary>
        private string GenerateBoundary()
        {
            string bs;
            var r = new Random(DateTime.Now.Millisecond);
            StringBuilder sb = new StringBuilder();
            int len = r.Next(11) + 30;
            for (int i = 0; i < len; i++) sb.Append(_allowedCharacters[r.Next(_allowedCharacters.Length - 1)]);
            {
                bs = sb.ToString();
            }
            return bs;
        }

        /// <summary>
        /// This method will be invoked by a seperated background thread.
        /// </summary>
        private void Run()
        {
        	// Every failure branch below sets code 100, except a missing source file, which sets
        	// 101. Success leaves the server's rc, and a cancel leaves -1.
        	_result.code = 100;
            long current = 0;
            long total = 0;
            // must exist
            if (!File.Exists(_fileData.filePath))
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "File does not exist:" + _fileData.filePath);
                _result.code = 101;
                UploadFinishedEvent(null);
                return;
            }

            // make temp file
            string tempFile = null;
            try
            {
                // GetTempFileName creates an empty file with a unique name. That file is deleted
                // at once and only its name is reused, with the source extension appended, as the
                // path for the resized copy.
                tempFile = Path.GetTempFileName();
            }
            catch (Exception e)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                System.Console.WriteLine("{0} Exception caught.", e);
                tempFile = null;
            }

            if (tempFile == null)
            {
                _result.code = 100;
                UploadFinishedEvent(null);
                return;
            }

            // A failed delete does not stop the upload, because the copy is written to the name
            // with the extension, not to this file.
            try
            {
                FileInfo tempFileInfo = new FileInfo(tempFile);
                tempFileInfo.Delete();
            }
            catch (Exception e)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                System.Console.WriteLine("{0} Exception caught.", e);
            }

            FileInfo orginalFileInfo = new FileInfo(_fileData.filePath);
            string extension = orginalFileInfo.Extension;
            // For "photo.jpg" the extension is ".jpg", so a temp name such as "tmpA1.tmp" becomes
            // "tmpA1.tmp.jpg".
            if (extension == null)
            {
                extension = "";
            }
            tempFile += extension;

            // A false return ends the upload with code 100 before any request is built.
            if (!ImageUtil.CopyPhoto(_fileData.filePath, tempFile, new Size(_maxWidth, _maxHeight)))
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "failed to copy photo");
                _result.code = 100;
                UploadFinishedEvent(null);
                return;
            }

            MIMEUtils.GetMimeType(extension);
            string boundaryToken = GenerateBoundary();
            FileDataRes upRes = null;
            HttpWebRequest httpWebRequest = null;
            FileStream fileStream = null;
            try
            {
                // The code is reset to 0 before the request. From here on, any exception lands in
                // the catch below and sets code 100.
                _result.code = 0;
                // 文件大小
                FileInfo uploadFile = new FileInfo(tempFile);
                total = uploadFile.Length;

                UploadProgressEvent(total, current);

                // The same arguments build the query URL and are passed to ErrorShowDone if the
                // server reports an error. Duration is added only when positive, and farm only
                // when non-null.
                Dictionary<string, object> fileArgs = new Dictionary<string, object>();
                fileArgs.Add("type", "file");
                if (_fileData.duration > 0) {
                    fileArgs.Add("duration", _fileData.duration);
                }
				if (_fileData.farm != null) {
					fileArgs.Add("farm", _fileData.farm);
				}
                string url = CloudCommand.GetAPIUrl("/file/upload", fileArgs, null);

                // ServicePointManager settings are process-wide, so this validation callback also
                // applies to every later HTTPS request in the process.
                ServicePointManager.ServerCertificateValidationCallback = CloudCommand.CheckValidationResult;
                httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundaryToken;
                httpWebRequest.UserAgent = CloudCommand.GetUseragent();
                httpWebRequest.Accept = "application/json";
                // 30000 ms is 30 seconds, and it limits both GetRequestStream and GetResponse.
                httpWebRequest.Timeout = 30000;
                httpWebRequest.KeepAlive = false;

                //文件流: 开始
                var requestStreamBuilder = new StringBuilder();
                // The part header is "--" plus the boundary, a Content-Disposition line, a
                // Content-Type line and a blank line. The multipart format requires CRLF line
                // ends.
                requestStreamBuilder.Append("--");
                requestStreamBuilder.Append(boundaryToken);
                requestStreamBuilder.Append("\r\n");
                requestStreamBuilder.Append("Content-Disposition: form-data; name=\"file\"; filename=\"" + orginalFileInfo.Name + "\"");//使用原始的文件名而非临时文件的名字
                requestStreamBuilder.Append("\r\n");
                requestStreamBuilder.Append("Content-Type: application/octet-stream");
                requestStreamBuilder.Append("\r\n\r\n");

                var fileBaseStreamPackage = Encoding.UTF8.GetBytes(requestStreamBuilder.ToString());//得到请求前的字符串转byte[]并放入开头
                var endBaseStreamPackage = Encoding.UTF8.GetBytes("\r\n--" + boundaryToken + "--\r\n");//得到结束的两个--的byte[]

                fileStream = File.OpenRead(tempFile);

                // ContentLength must equal the bytes actually written. A 35-character boundary
                // gives a trailer of 4 + 35 + 4 = 43 bytes, so a 10000-byte file with a 150-byte
                // header sends 10193 bytes.
                long length = fileBaseStreamPackage.Length + fileStream.Length + endBaseStreamPackage.Length;
                httpWebRequest.ContentLength = length;

                //获取请求流
                const int BUFFER_SIZE = 4096;
                var buffer = new byte[BUFFER_SIZE];
                int count = 0;
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    //头部
                    requestStream.Write(fileBaseStreamPackage, 0, fileBaseStreamPackage.Length);
                    //文件内容
                    while ((count = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        //传输
                        current += count;
                        // For a 10000-byte file the progress events report 0 (before the request),
                        // then 4096, 8192 and 10000.
                        requestStream.Write(buffer, 0, count);
                        //传输进度的回调
                        UploadProgressEvent(total, current);
                    }
                    //底部
                    requestStream.Write(endBaseStreamPackage, 0, endBaseStreamPackage.Length);
                }
                //获取响应
                using (var response = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    string str = "";
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            str = sr.ReadToEnd();
                            // If the reply can't be read as a FileDataRes, the result is null and
                            // the code is 100. Otherwise the server's rc becomes the result, and a
                            // nonzero rc is also passed to ErrorShowDone.
                            upRes = Json.FromJson(str, typeof(FileDataRes)) as FileDataRes;
                            if (upRes != null)
                            {
                                var cus = upRes as CommonRes;
                                _result.code = cus.rc;
                                if (_result.code != 0)
                                {
                                    Engine.Instance.ErrorShowDone("/file/upload", fileArgs, _result, upRes);
                                }
                            }
                            else
                            {
                                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), "Failed to read file. code=" + upRes);
                                _result.code = 100;
                            }
                        }
                    }
                    //Reset the request while the cancel operation invoked.
                    if (_cancel)
                    {
                        // The flag is read only here, after the whole file has been sent and the
                        // reply read. A cancel therefore replaces the result code with -1 but does
                        // not stop the transfer.
                        _result.code = -1;
                    }
                }
            }
            catch (Exception e)
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                System.Console.WriteLine("{0} Exception caught.", e);
                _result.code = 100;
            }
            finally
            {
                // The read stream is closed first so the temporary copy can then be deleted. A
                // failed delete is only logged.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
                if (tempFile != null)
                {
                    try
                    {
                        FileInfo tempFileInfo = new FileInfo(tempFile);
                        tempFileInfo.Delete();
                    }
                    catch (Exception e)
                    {
                        Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
                        System.Console.WriteLine("{0} Exception caught.", e);
                    }
                }
            }
            // This is raised after the finally block, so handlers see the final code and the temp
            // copy has already been removed. upRes stays null if the request failed before a reply
            // was parsed.
            UploadFinishedEvent(upRes);
        }
    }
}
