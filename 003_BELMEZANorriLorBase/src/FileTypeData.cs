using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// 图像尺寸类
    /// </summary>    
    [DataContract]
    public class PhotoCacheSize
    {
        /// <summary>
        /// 尺寸值
        /// </summary>
        [DataMember]
        public int? size;
        /// <summary>
        /// 否为正方形
        /// </summary>
        [DataMember]
        public bool? square;
        /// <summary>
        /// 缓存类型
        /// </summary>
        [DataMember]
        public int? type;
        /// <summary>
        /// id has no comment of its own. It goes over the wire like the other members.
        /// </summary>
        [DataMember]
        public int? id;
    }
    /// <summary>
    /// Farm信息类
    /// </summary>
    [DataContract]
    public class FarmData
    {
        /// <summary>
        /// 服务器 ID ，自增
        /// </summary>
        [DataMember]
        public int? id;
        /// <summary>
        /// 服务器地址
        /// </summary>
        [DataMember]
        public string url;
        /// <summary>
        /// 类名，用于完成文件操作，一般使用第三方操作包，不同操作包的类名不同
        /// </summary>
        [DataMember]
        public string className;
        /// <summary>
        /// 服务器相关配件json，如space_id等
        /// </summary>
        [DataMember]
        public string config;
        /// <summary>
        /// 缓存服务器类型，是哪家的缓存服务器
        /// </summary>
        [DataMember]
        public int? cacheType;
        /// <summary>
        /// 用于缓存的图片大小，尺寸和方图
        /// </summary>
        [DataMember]
        public List<PhotoCacheSize> cacheSizeList;    
    }

    /// <summary>
    /// 文件类型类
    /// </summary>
    [DataContract]
    public class FileType
    {
        /// <summary>
        /// 文件类型
        /// </summary>
        [DataMember]
        public int? fileType;
        /// <summary>
        /// 文件后缀名
        /// </summary>
        [DataMember]
        public string ext;
        /// <summary>
        /// 文件预览扩展名
        /// </summary>
        [DataMember]
        public string thumbExt;
        /// <summary>
        /// 文件Http上传文件时的Content-Type
        /// </summary>
        [DataMember]
        public string fileContentType;
        /// <summary>
        /// 图片预览Http上传文件时的Content-Type
        /// </summary>
        [DataMember]
        public string thumbContentType;      
    }

    /// <summary>
    /// File配置相关结果类
    /// </summary>
    [DataContract]
    public class FileConfigRes: CommonRes
    {
        /// <summary>
        /// 文件类型列表
        /// </summary>
        [DataMember]
        public List<FileType> fileTypeList;
        /// <summary>
        /// Farm列表
        /// </summary>
        [DataMember]
        public List<FarmData> farmDataList;
    }
}
