using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// 设备信息类
    /// </summary>
    [DataContract]
    public class DeviceInfo
    {
        /// <summary>
        /// 设备Id
        /// </summary>
        [DataMember]
        public long deviceid{get;set;}
        /// <summary>
        /// 设备唯一标志符
        /// </summary>
        [DataMember]
        public string uuid{get;set;}
        /// <summary>
        /// 型号
        /// </summary>
        [DataMember]
        public string name{get;set;}
        /// <summary>
        /// OS
        /// </summary>
        [DataMember]
        public string os{get;set;}
        /// <summary>
        /// 版本
        /// </summary>
        [DataMember]
        public string version{get;set;}
        /// <summary>
        /// 型号
        /// </summary>
        [DataMember]
        public string model{get;set;}
        /// <summary>
        /// 宽度
        /// </summary>
        [DataMember]
        public int dw{get;set;}
        /// <summary>
        /// 高度
        /// </summary>
        [DataMember]
        public int dh{get;set;}
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public long createTime{get;set;}
        /// <summary>
        /// 用途
        /// </summary>
        [DataMember]
        public int usage{get;set;}
        /// <summary>
        /// 渠道
        /// </summary>
        [DataMember]
        public int channel { get; set; }
    }
}
