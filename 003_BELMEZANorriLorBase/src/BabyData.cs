using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// 宝宝信息类
    /// </summary>
    [DataContract]
    public class BabyData
    {
        /// <summary>
        /// 宝宝是不是属于待同意状态
        /// </summary>
        public const int RightWaiting = -1;
        /// <summary>
        /// 可写
        /// </summary>
        public const int RightWrite = 0;
        /// <summary>
        /// 所有权限
        /// </summary>
        public const int RightAll = 1;
        /// <summary>
        /// 只读
        /// </summary>
        public const int RightReadOnly = 2;
        /// <summary>
        /// BABY ID
        /// </summary>
        [DataMember]
        public long? bid;
        /// <summary>
        /// BABY NICKNAME
        /// </summary>
        [DataMember]
        public string nickName;
        /// <summary>
        /// BABY 生日
        /// </summary>
        [DataMember]
        public long? birthday;
        /// <summary>
        /// 性别
        /// </summary>
        [DataMember]
        public string gender;
        /// <summary>
        /// 身高
        /// </summary>
        [DataMember]
        public int? height;
        /// <summary>
        /// 重量
        /// </summary>
        [DataMember]
        public int? weight;
        /// <summary>
        /// 家属数量
        /// </summary>
        [DataMember]
        public int? relativesNum;
        /// <summary>
        /// 首次创建时间
        /// </summary>
        [DataMember]
        public long? regTime;
        /// <summary>
        /// 头像
        /// </summary>
        [DataMember]
        public string avatar;
        /// <summary>
        /// 默认头像，如果avatar为默认头像这里返回是否默认头像的类型与avatar一致
        /// </summary>
        [DataMember]
        public string defAvatar;
        /// <summary>
        /// 是否是监护人
        /// </summary>
        [DataMember]
        public bool? guardian;
        /// <summary>
        /// 与Guardian的关系名称。
        /// </summary>
        [DataMember]
        public int? relationship;
        /// <summary>
        /// 宝宝信息的secret
        /// </summary>
        [DataMember]
        public string secret;
        /// <summary>
        /// 活动数
        /// </summary>
        [DataMember]
        public int? actiNum;
        /// <summary>
        /// 封面
        /// </summary>
        [DataMember]
        public string cover;
        /// <summary>
        /// 宝宝血型
        /// </summary>
        [DataMember]
        public int? blood;
        /// <summary>
        /// 最近一次打针的时间
        /// </summary>
        [DataMember]
        public long? vaccTime;
        /// <summary>
        /// 宝宝豆子数量
        /// </summary>
        [DataMember]
        public int? beans;
        /// <summary>
        /// 访问当前宝宝的权限
        /// </summary>
        [DataMember]
        public int? right;
        /// <summary>
        /// 宝宝类型，1--宝宝 2--宠物 3--待生宝宝
        /// </summary>
        [DataMember]
        public int? babyType;
    }

    /// <summary>
    /// 宝宝信息结果类
    /// </summary>
    [DataContract]
    public class BabyListRes : CommonRes
        {
        /// <summary>
        /// BabyData作为元素的列表
        /// </summary>
        [DataMember]
        public List<BabyData> list;
    }
}
