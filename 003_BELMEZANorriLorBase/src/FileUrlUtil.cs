/*
 * Builds the URL strings for a stored file from its FileData, using two static configuration
 * lists, farms and file types, that must be filled before use. GetFileUrl looks up the farm by the
 * file's farm id, then the file type by its numeric code, and returns null if either is missing. A
 * miss also fires the UpdateFileConfig callback so the lists can be refreshed before a later call.
 * The thousand-range of the type code then picks which name variants are built.
 */
#region using
using System.Collections.Generic;
using System.Drawing.Imaging;
#endregion

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// 获取url方法
    /// </summary>
    public class FileUrlUtil
    {
        /// <summary>
        /// 512缩略图, 最大尺寸512
        /// </summary>
        public const int THUMB_512 = 512;

        /// <summary>
        ///  256缩略图, 短边宽度256
        /// </summary>
        public const int THUMB_256 = 256;

        /// <summary>
        /// 图像前缀
        /// </summary>
        private const string PrefixImage = "IMG";

        /// <summary>
        /// 音频前缀
        /// </summary>
        private const string PrefixAudio = "AUD";

        /// <summary>
        /// 视频前缀
        /// </summary>
        private const string PrefixVideo = "VID";

        /// <summary>
        /// farm配置列表
        /// </summary>
        public static List<FarmData> FarmDataList = null;

        /// <summary>
        /// fileType配置列表
        /// </summary>
        public static List<FileType> FileTypeList = null;

        /// <summary>
        /// 更文件上传配置回调
        /// </summary>
        private static UpdateFileConfigEventHandler _updateFileConfig;
        public static event UpdateFileConfigEventHandler UpdateFileConfig
        {
            add
            {
                _updateFileConfig = value;
            }
            // Detaches the given handler; GetFarm and GetFileType invoke whatever handler remains
            // when a lookup fails.
            remove
            {
                _updateFileConfig -= value;
            }
        }

        /// <summary>
        /// 根据FarmId获取配置信息，如果无此配置进行回调通知
        /// </summary>
        /// <returns></returns>
        private static FarmData GetFarm(FileData fileData)
        {
            if (fileData == null)
                return null;

            #region 从配置列表中获取farm配置
            // Reading the static field once into a local keeps the scan on one list even if
            // FarmDataList is reassigned meanwhile.
            List<FarmData> farmDataList = FarmDataList;
            if (farmDataList != null)
            {
                for (int i = 0; i < farmDataList.Count; i++)
                {
                    FarmData fd = farmDataList[i];
                    // Returns the first entry whose id equals the file's farm; entries with a null
                    // id never match, so a null farm on the file always misses.
                    if (fd != null && fd.id != null && fileData.farm != null && fd.id == fileData.farm)
                    {
                        return fd;
                    }
                }
            }
            #endregion

            #region  通知检查farm配置信息
            // The lists are not searched again in this call, so null is returned even if the
            // callback refreshes them; only a later call sees the new data.
            if (_updateFileConfig != null)
            {
                _updateFileConfig();
            }
            #endregion

            return null;
        }

        /// <summary>
        /// 根据FileType获取文件配置信息，如果无此配置进行回调通知
        /// </summary>
        /// <returns></returns>
        private static FileType GetFileType(int fileType)
        {
            #region 从配置列表中获取fileType配置
            List<FileType> fileTypeList = FileTypeList;
            if (fileTypeList != null)
            {
                for (int i = 0; i < fileTypeList.Count; i++)
                {
                    FileType ft = fileTypeList[i];
                    // A null fileType on an entry never matches; the first matching entry wins
                    // when codes are duplicated.
                    if (ft != null && ft.fileType != null && ft.fileType == fileType)
                    {
                        return ft;
                    }
                }
            }
            #endregion

            #region  通知检查FileType配置信息
            if (_updateFileConfig != null)
            {
                _updateFileConfig();
            }
            #endregion

            return null;
        }

        /// <summary>
        /// 获取文件url, string[0]原图文件，string[1]小图，string[2]缩略图大图，string[3]缩略图小图，string[4]VID原始数据，string[5]VID第一帧地址
        /// </summary>
        /// <returns></returns>
        public static string[] GetFileUrl(FileData fileData)
        {
            if (fileData == null || fileData.fileType == null)
                return null;

            #region 文件配置信息
            // The farm is checked first, so a farm miss returns before the file type lookup and
            // the callback fires at most once per GetFileUrl call.
            FarmData farmData = GetFarm(fileData);
            if (farmData == null)
                return null;
            FileType fileType = GetFileType(fileData.fileType.Value);
            if (fileType == null)
                return null;
            #endregion

            #region Url数据
            // A type with no ext gives names with no suffix, e.g. fid "a1" and secret "s9" give
            // "a1_s9".
            string ext = "";
            if (!string.IsNullOrEmpty(fileType.ext))
            {
                ext = fileType.ext;
            }
            string fileUrl = string.Format("{0}_{1}{2}", fileData.fid, fileData.secret, ext);

            string smallImgUrl;
            string thumb512 = null;
            string thumb256 = null;
            string vidUrl = null;
            string vidFirstFrameImg = null;

            // Codes below 1000 or from 4000 up, including negatives, fall through to the generic
            // branch.
            int fData = fileData.fileType.Value;
            //IMG => jpg,png
            if (fData >= 1000 && fData < 2000)
            {
                smallImgUrl = string.Format("{0}_{1}{2}", PrefixImage, fileData.secret, ext);
                thumb512 = string.Format("{0}_{1}_{2}{3}", THUMB_512, fileData.fid, fileData.secret, ".data");
                thumb256 = string.Format("{0}_{1}_{2}{3}", THUMB_256, fileData.fid, fileData.secret, ".data");
            }
            //VID => mpeg
            else if (fData >= 2000 && fData < 3000)
            {
                smallImgUrl = string.Format("{0}_{1}{2}", PrefixVideo, fileData.secret, ext);
                thumb512 = string.Format("{0}_{1}_{2}{3}", THUMB_512, fileData.fid, fileData.secret, ".data");
                thumb256 = string.Format("{0}_{1}_{2}{3}", THUMB_256, fileData.fid, fileData.secret, ".data");
                vidUrl = string.Format("{0}_{1}{2}", PrefixVideo, fileData.secret, ".data");
                // Unlike the other names in this branch, this one is prefixed with the farm url; a
                // null thumbExt adds no suffix.
                vidFirstFrameImg = farmData.url + "/" + string.Format("{0}_{1}{2}", fileData.fid, fileData.secret, fileType.thumbExt != null ? fileType.thumbExt : "");
            }
            //AUD => mp3
            else if (fData >= 3000 && fData < 4000)
            {
                smallImgUrl = string.Format("{0}_{1}{2}", PrefixAudio, fileData.secret, ext);
            }
            //FILE => any
            else
            {
                smallImgUrl = string.Format("{0}_{1}{2}", fileData.fid, fileData.secret, ext);
            }
            #endregion

            // Only the first and last elements carry the farm url. Example for code 1500, fid
            // "a1", secret "s9", ext ".jpg", farm url U: U+"/a1_s9.jpg", "IMG_s9.jpg",
            // "512_a1_s9.data", "256_a1_s9.data", null, null.
            return new string[] {
                farmData.url+"/"+fileUrl,
                smallImgUrl,
                thumb512,
                thumb256,
                vidUrl,
                vidFirstFrameImg
            };
        }
    }

}
