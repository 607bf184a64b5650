/*
 * Builds an HTML page in stages. Start copies a template file into the output file and opens a
 * script block that defines $.bookData. Derived classes and OutBabyData then append JavaScript
 * through WriteData, and Finish closes the script and the document. The path properties must be
 * set before output, because ConvertFileData uses them to turn stored file-data JSON into JSON
 * with a display URL and thumbnail links. It picks a thumbnail only when its file exists under the
 * thumbnail folder on disk. The writer belongs to the instance, and Finish or Dispose closes it.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Web.Script.Serialization;

using BTDB = BELMEZA.NorriLor.Database;
using BTBase = BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine.Book
{
	public class HTMLOut : IDisposable
	{
		private bool _disposed;

        public const string AvatarExt = ".avatar";
        public const string CoverExt = ".cover";
        public const string RelativeExt = ".relative";

		private StreamWriter _outStream;

        protected List<BTBase.FileType> _fileTypeList;
        protected List<BTBase.FarmData> _farmDataList;
        protected string _photoPath;
        protected string _thumbnailPath;
        protected string _thumbnailFullPath;

		#region Dispose
		/// <summary>
		/// The finalizer passes false, so it leaves _outStream alone; only an explicit Dispose
		/// closes the writer.
		/// </summary>
		~HTMLOut()
		{
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed) return;
			try
			{
				if (disposing)
				{
					if (_outStream != null)
					{
						_outStream.Close();
						_outStream = null;
					}
				}
			}
			finally
			{
				// Set in finally so a failing Close still marks the object disposed, and later
				// calls return at once.
				_disposed = true;
			}
		}
		#endregion

		#region properties
        /// <summary>
        /// _photoPath and _thumbnailPath are prefixes put into emitted URLs; _thumbnailFullPath is
        /// the disk folder where thumbnails are checked with File.Exists.
        /// </summary>
        public string PhotoPath
        {
            set { _photoPath = value; }
        }
        public string ThumbnailPath
        {
            set { _thumbnailPath = value; }
        }
        public string ThumbnailFullPath
        {
            set { _thumbnailFullPath = value; }
        }
        /// <summary>
        /// Replaces the text after the last dot anywhere in the string. With ".cover": "a/b.jpg"
        /// gives "a/b.cover", "photo" gives "photo.cover", and ".jpg" gives just ".cover".
        /// </summary>
        public static string ChangeExt(string srcName, string ext)
        {
            int p = srcName.LastIndexOf('.');
            if (p < 0)
            {
                return srcName + ext;
            }
            else if (p == 0)
            {
                return ext;
            }
            return srcName.Substring(0, p) + ext;
        }
        /// <summary>
        /// Returns the text after the last '/': "a/b/c.jpg" gives "c.jpg", while a path with no
        /// slash, or one ending in '/', gives "".
        /// </summary>
        public static string GetFileName(string filePath)
        {
            int p = filePath.LastIndexOf('/');
            if (p >= 0)
            {
                return filePath.Substring(p + 1, filePath.Length - p - 1);
            }
            return "";
        }

        public List<BTBase.FarmData> FarmDataList
        {
            get { return _farmDataList; }
            set { _farmDataList = value; }
        }
        public List<BTBase.FileType> FileTypeList
        {
            get { return _fileTypeList; }
            set { _fileTypeList = value; }
        }

		#endregion
		/// <summary>
		/// Each chunk goes on its own line; the writer exists only between a successful Start and
		/// Finish or Dispose.
		/// </summary>
		protected void WriteData(string str)
		{
			_outStream.Write(str+"\n");
		}

		/// <summary>
		/// Any old output is deleted first; if the template is missing, the method returns with the
		/// output gone and no writer opened.
		/// </summary>
		public void Start(string htlFile, string outFilePath)
		{
            FileInfo fi = new FileInfo(outFilePath);
            if (fi.Exists)
            {
                fi.Delete();
            }
            FileInfo hfi = new FileInfo(htlFile);
            if (!hfi.Exists)
            {
                return;
            }
            _outStream = new StreamWriter(outFilePath, false, Encoding.UTF8);
            StreamReader sr = new StreamReader(htlFile, Encoding.UTF8);
            char[] str = new char[1024];
            int readSize = 0;
            try
            {
                while (true)
                {
                    // Reads in 1024-char chunks and stops at the first short read: a 2500-char
                    // template is read as 1024, 1024 and 452, and a 2048-char one ends on a read
                    // of 0.
                    readSize = sr.Read(str, 0, 1024);
                    if (readSize > 0)
                    {
                        _outStream.Write(str, 0, readSize);
                    }
                    if (readSize < 1024)
                    {
                        break;
                    }
                }
                // Keeps the first generated line off the template's last line.
                _outStream.Write("\n");
            }
            finally
            {
                // Errors while closing the reader are ignored so they cannot mask an error from
                // the copy loop.
                try
                {
                    sr.Close();
                }
                catch
                {
                }
            }
			// Opens a function that takes jQuery as $; Finish closes it.
			WriteData("(function($) {");
            Dictionary<string, Object> bookData = new Dictionary<string, Object>();
            bookData.Add("updateTime", Utils.GetCurrentUNIXTime());
            JavaScriptSerializer jss = new JavaScriptSerializer();
            jss.MaxJsonLength = int.MaxValue;
            // When the template already defines $.bookData, that object is kept and this
            // updateTime object is not used.
            WriteData(string.Format("if( typeof( $.bookData )=='undefined')  $.bookData  ={0}; ", jss.Serialize(bookData)));// 图书相关的数据
		}
		/// <summary>
		/// The closing tags mean the template must end inside an open script element; afterwards
		/// the writer is null, so Dispose has nothing left to close.
		/// </summary>
		public void Finish()
		{
			WriteData("})(jQuery);");
            WriteData("//]]></script> </body></html>");
			_outStream.Flush();
			_outStream.Close();
			_outStream = null;
		}
        public void OutBabyData(BTBase.BabyData babyData)
        {
            WriteData("$.bookData.babyData=");
            string ownAvatar = babyData.avatar;
            // A baby without its own avatar falls back to defAvatar; both fields are restored
            // afterwards, so the stored avatar may be null again.
            string avtar = babyData.avatar != null ? babyData.avatar : babyData.defAvatar;
            string cover = babyData.cover;
            babyData.avatar = this.ConvertFileData(_thumbnailPath, avtar, AvatarExt);
            babyData.cover = this.ConvertFileData(_thumbnailPath, babyData.cover, CoverExt);
            JavaScriptSerializer jss = new JavaScriptSerializer();
            jss.MaxJsonLength = int.MaxValue;
            WriteData(jss.Serialize(babyData));
            babyData.avatar = ownAvatar;
            babyData.cover = cover;
        }
        /// <summary>
        /// Returns null for empty JSON, JSON that does not parse to FileData, or a file with no
        /// URLs. Otherwise it emits fileType, width, height, duration and url, plus imgM, imgS and
        /// img when their entries allow; index 0 of the URL array is not read here.
        /// </summary>
        protected string ConvertFileData(string savePath, string fileDataJson, string ext)
        {
            if (string.IsNullOrEmpty(fileDataJson))
            {
                return null;
            }
            BTBase.FileData fileData = BTBase.Json.FromJson(fileDataJson, typeof(BTBase.FileData)) as BTBase.FileData;
            if (fileData == null)
            {
                return null;
            }
            string[] urls = BTBase.FileUrlUtil.GetFileUrl(fileData);
            if (urls == null)
            {
                return null;
            }
            Dictionary<string, Object> fdo = new Dictionary<string, object>();
            fdo.Add("fileType", fileData.fileType);
            fdo.Add("width", fileData.width);
            fdo.Add("height", fileData.height);
            fdo.Add("duration", fileData.duration);

            string fileName = null;
            if (ext != null)
            {
                // Example: savePath "thumb", urls[1] "x/y.jpg" and ext ".avatar" give url
                // "thumb/x/y.avatar".
                fileName = ChangeExt(urls[1], ext);
            }
            else
            {
                fileName = urls[1];
            }
            string url = savePath + "/" + fileName;
            fdo.Add("url", url);
            // Medium and small images fall back to the main url when the thumbnail file is not on
            // disk, so the page still has an image.
            if (!string.IsNullOrEmpty(urls[2]))
            {
                string delPath = System.IO.Path.Combine(_thumbnailFullPath, urls[2]);
                if (File.Exists(delPath))
                {
                    fdo.Add("imgM", _thumbnailPath + "/" + urls[2]);
                }
                else
                {
                    fdo.Add("imgM", url);
                }
            }

            if (!string.IsNullOrEmpty(urls[3]))
            {
                string smallImgPath = System.IO.Path.Combine(_thumbnailFullPath, urls[3]);
                if (File.Exists(smallImgPath))
                {
                    fdo.Add("imgS", _thumbnailPath + "/" + urls[3]);
                }
                else
                {
                    fdo.Add("imgS", url);
                }
            }

            // A video file gets img only when that file exists; there is no fallback.
            if (this.IsVideoFile(fileData))
            {
                string videoPath = System.IO.Path.Combine(_thumbnailFullPath, urls[4]);
                if (File.Exists(videoPath))
                {
                    fdo.Add("img", _thumbnailPath + "/" + urls[4]);
                }
            }
            JavaScriptSerializer jss = new JavaScriptSerializer();
            jss.MaxJsonLength = int.MaxValue;
            return jss.Serialize(fdo);
        }
        private BTBase.FarmData GetFarmData(BTBase.FileData fileData)
        {
            // Returns the first entry whose id equals the file's farm, with both values present;
            // returns null when none matches.
            foreach (BTBase.FarmData farm in _farmDataList)
            {
                if (farm.id.HasValue && fileData.farm.HasValue && farm.id.Value == fileData.farm.Value)
                {
                    return farm;
                }
            }
            return null;
        }
        private BTBase.FileType GetFileType(BTBase.FileData fileData)
        {
            foreach (BTBase.FileType ft in _fileTypeList)
            {
                if (ft.fileType.HasValue && fileData.fileType.HasValue && ft.fileType.Value == fileData.fileType.Value)
                {
                    return ft;
                }
            }
            return null;
        }
        private bool IsVideoFile(BTBase.FileData fileData)
        {
            // Inclusive range: 2000 and 3000 count as video, 3001 does not, and a file with no
            // type is not video.
            return fileData.fileType.HasValue &&
                fileData.fileType.Value >= 2000 &&
                fileData.fileType.Value <= 3000;
        }
	}
}
