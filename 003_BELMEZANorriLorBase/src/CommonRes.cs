using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// 通用结果类
    /// </summary>
    [DataContract]
    public class CommonRes
    {
        /// <summary>
        /// rc starts at 0 on every result, so a response that never sets rc reports 0.
        /// </summary>
        public CommonRes()
        {
            rc = 0;
        }

        /// <summary>
        /// 返回操作结果状态值
        /// </summary>
        [DataMember]
        public int rc { get; set; }
        /// <summary>
        /// Error 信息,如果出错误的时候返回。
        /// </summary>
        [DataMember]
        public string errorInfo { get; set; }
        /// <summary>
        /// 存在跳转的URL
        /// </summary>
        [DataMember]
        public string redirect { get; set; }
        /// <summary>
        /// 跳转验证信息
        /// </summary>
        [DataMember]
        public string redirectSign { get; set; }
        /// <summary>
        /// CCD数据所对应的版本，为了方便调试。
        /// </summary>
        [DataMember]
        public int? ccdVersion { get; set; }
        /// <summary>
        /// 当前Server的服务时间
        /// </summary>
        [DataMember]
        public long? serverTime { get; set; }
    }
}
