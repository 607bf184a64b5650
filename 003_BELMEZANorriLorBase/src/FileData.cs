using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// NorriLor file data structure
    /// </summary>
    [DataContract]
    public class FileData
    {
        /// <summary>
        /// 文件 ID，自增
        /// </summary>
        [DataMember]
        public long? fid;
        /// <summary>
        /// 拥有者，冗余存储
        /// </summary>
        [DataMember]
        public long? owner;
        /// <summary>
        /// 文件密钥
        /// </summary>
        [DataMember]
        public string secret;
        /// <summary>
        /// 存储location
        /// </summary>
        [DataMember]
        public int? farm;        
        /// <summary>
        /// 文件类型 0—图片  1--视频
        /// </summary>
        [DataMember]
        public int? fileType;        
        /// <summary>
        /// 文件大小 单位：B
        /// </summary>
        [DataMember]
        public long? size;        
        /// <summary>
        /// 上传时间，图片和视频均有效
        /// </summary>
        [DataMember]
        public long? uploadTime;        
        /// <summary>
        /// 文件状态
        /// </summary>
        [DataMember]
        public int? status;        
        /// <summary>
        /// 宽 图片和视频均有效
        /// </summary>
        [DataMember]
        public int? width;        
        /// <summary>
        /// 高 图片和视频均有效      
        /// </summary>
        [DataMember]
        public int? height;        
        /// <summary>
        /// 设定的名称，MD5值 小文件
        /// </summary>
        [DataMember]
        public string name;        
        /// <summary>
        /// 视频播放时长，单位是秒
        /// </summary>
        [DataMember]
        public int? duration;        
        /// <summary>
        /// 图片的拍照时间，图片EXIF中DateTimeOriginal，EXIF中DateTime，文件创建时间中的一个
        /// </summary>
        [DataMember]
        public long? origTime;        
        /// <summary>
        /// 图片拍照地点，可能为空，暂时没有实际作用，是从EXIF中读取的并存储
        /// </summary>
        [DataMember]
        public string gpsInfo;        
        /// <summary>
        /// 上传至我们服务器的文件存储位置
        /// </summary>
        [DataMember]
        public string srcPath;    
    }
}
