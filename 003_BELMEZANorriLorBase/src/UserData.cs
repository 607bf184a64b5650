using System.Runtime.Serialization;

namespace BELMEZA.NorriLor.Base
{
    /// <summary>
    /// 用户信息类
    /// </summary>
    [DataContract]
    public class UserData
    {
        /// <summary>
        /// USER ID
        /// </summary>   
        [DataMember]
        public long? uid { get; set; }
        /// <summary>
        /// 账户类型
        /// </summary>   
        [DataMember]
        public int? accountType { get; set; }
        /// <summary>
        /// USER STATUS
        /// </summary>   
        [DataMember]
        public int? status { get; set; }        
        /// <summary>
        /// 记住注册时的APP ID
        /// </summary>   
        [DataMember]
        public int? regappid { get; set; }
        /// <summary>
        /// 记住注册时的Device ID,方便后续统计
        /// </summary>   
        [DataMember]
        public long? regDeviceid { get; set; }
        /// <summary>
        /// 注册时间
        /// </summary>   
        [DataMember]
        public long? regTime { get; set; }
        /// <summary>
        /// 最近登录时间，可以清楚的了解到用户大概或者上次登录时间，如果是刚注册，略过。   
        /// </summary>   
        [DataMember]
        public long? lastLogin { get; set; }
        /// <summary>
        /// 最大使用空间，以前是WEB版，可以存储更多。Andriod App只能存2000张，总空间大概在2G,故算2G。
        /// </summary>   
        [DataMember]
        public long? maxSpace { get; set; }
        /// <summary>
        /// 现在使用空间
        /// </summary>   
        [DataMember]
        public long? usedSpace { get; set; }
        /// <summary>
        /// USER'S 生日
        /// </summary>   
        [DataMember]
        public long? birthday { get; set; }
        /// <summary>
        /// PROVINCE CODE
        /// </summary>   
        [DataMember]
        public string province { get; set; }
        /// <summary>
        /// CITY CODE
        /// </summary>   
        [DataMember]
        public string city { get; set; }
        /// <summary>
        /// 是否允许地理位置识别
        /// </summary>   
        [DataMember]
        public bool? geoEnabled { get; set; }
        /// <summary>
        /// 用户性别
        /// </summary>   
        [DataMember]
        public string gender { get; set; }
        /// <summary>
        /// 密码
        /// </summary>   
        [DataMember]
        public string pwd { get; set; }
        /// <summary>
        /// 邮件地址
        /// </summary>   
        [DataMember]
        public string email { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>   
        [DataMember]
        public string phone { get; set; }
        /// <summary>
        /// 真实姓名
        /// </summary>   
        [DataMember]
        public string name { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>   
        [DataMember]
        public string screenName { get; set; }
        /// <summary>
        /// USER 简介
        /// </summary>   
        [DataMember]
        public string des { get; set; }
        /// <summary>
        /// 头像
        /// </summary>   
        [DataMember]
        public string avatar { get; set; }
        /// <summary>
        /// 当前所在地
        /// </summary>   
        [DataMember]
        public string location { get; set; }
        /// <summary>
        /// 活动数备
        /// </summary>   
        [DataMember]
        public int? actiNum { get; set; }
        /// <summary>
        /// 消息数备
        /// </summary>   
        [DataMember]
        public int? msgNum { get; set; }
        /// <summary>
        /// 用户宝宝计划的预产期时间
        /// </summary>   
        [DataMember]
        public long? babyBirthday { get; set; }
    }

    /// <summary>
    /// 授权相关结果类
    /// </summary>
    [DataContract]
    public class AuthRes: CommonRes
    {
        /// <summary>
        /// 已经生成的Session Token
        /// </summary>
        [DataMember]
        public string token { get; set; }
        /// <summary>
        /// 配置信息是否更新了。
        /// </summary>
        [DataMember]
        public bool isConfigUpdated { get; set; }
        /// <summary>
        /// 是否需求采集Device相关的一些信息
        /// </summary>
        [DataMember]
        public bool needDeviceInfo { get; set; }
        /// <summary>
        /// 是否有新的版本。
        /// </summary>
        [DataMember]
        public bool newVersion { get; set; }
        /// <summary>
        /// 用户基本信息UserData
        /// </summary>
        [DataMember]
        public UserData userData { get; set; }
        /// <summary>
        /// 使用类型字段
        /// </summary>
        [DataMember]
        public int? usage { get; set; }
        /// <summary>
        /// 是否为新创建的device
        /// </summary>
        [DataMember]
        public bool newDevice{ get; set; }
    }

    /// <summary>
    /// 登录参数类
    /// </summary>
    [DataContract]
    public class LoginParam
    {
        /// <summary>
        /// 账户的类型
        /// </summary>
        [DataMember]
        public int? accountType { get; set; }
        /// <summary>
        /// 登陆账户
        /// </summary>
        [DataMember]
        public string account { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string pwd { get; set; }
        /// <summary>
        /// 是否长期保存userData
        /// </summary>
        [DataMember]
        public bool? permanent { get; set; }
    }

    /// <summary>
    /// 登录结果类
    /// </summary>
    [DataContract]
    public class LoginRes: CommonRes
    {
        /// <summary>
        /// 是否新用户
        /// </summary>
        [DataMember]
        public bool newUser { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public long? uid { get; set; }
        /// <summary>
        /// 用户基本信息UserData
        /// </summary>
        [DataMember]
        public UserData userData { get; set; }
    }

    /// <summary>
    /// 第三方账户类
    /// </summary>
    [DataContract]
    public class SnsAccount
    {
        /// <summary>
        /// Known values for snsType.
        /// </summary>
        public const int TypeWeibo = 1;
        public const int TypeQQ = 2;

        /// <summary>
        /// sns uid
        /// </summary>
        [DataMember]
        public string snsUid { get; set; }
        /// <summary>
        /// sns类型
        /// </summary>
        [DataMember]
        public int snsType { get; set; }
        /// <summary>
        /// expires token
        /// </summary>
        [DataMember]
        public string snsToken { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        [DataMember]
        public long expireDate { get; set; }
        /// <summary>
        /// uid
        /// </summary>
        [DataMember]
        public long? uid { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        [DataMember]
        public string screenName { get; set; }
    }
}
