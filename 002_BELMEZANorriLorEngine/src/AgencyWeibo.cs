/*
 * Holds the Weibo sign-in state (access token, user id and expiry values) and uses it to ask the
 * Weibo users/show endpoint for the signed-in user's profile. The request goes to the AgencySNS
 * given at construction, which reports the reply through a callback. ParseUserInfo then turns that
 * JSON reply into a WeiboUserInfo.
 */
using System.Collections.Generic;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    /// <summary>
    /// 微博的相关参数
    /// </summary>
    public class AgencyWeibo
    {

        private AgencySNS _agencySNS = null;
        private string _accessToken = null;
        private string _uid = null;
        /// <summary>
        /// ExpiresIn and OAuthTime are only stored and returned here. Nothing in this class reads
        /// them to decide whether the token has expired.
        /// </summary>
        private long _expiresIn = 0;
        private long _oAuthTime = 0;

        public AgencyWeibo(AgencySNS agencySNS)
        {
            _agencySNS = agencySNS;
        }

        public string AccessToken
        {
            set { _accessToken = value; }
            get { return _accessToken; }
        }

        public string UID
        {
            set { _uid = value; }
            get { return _uid; }
        }

        public long ExpiresIn
        {
            set { _expiresIn = value; }
            get { return _expiresIn; }
        }

        public long OAuthTime
        {
            set { _oAuthTime = value; }
            get { return _oAuthTime; }
        }

        /// <summary>
        /// Set AccessToken and UID first, because both go into the query arguments exactly as they
        /// are. A null value is passed on unchanged.
        /// </summary>
        public void AccessWeiboToken(AgencySNSCallback callback)
        {
            //获取用户信息的方法 返回参数为json格式。
            string url = "https://api.weibo.com/2/users/show.json";
            //参数
            Dictionary<string, string> args = new Dictionary<string, string>()
            {
                {"access_token", _accessToken},
                {"uid", _uid},
            };
            _agencySNS.GetCommand(url, args, callback);
        }

        /// <summary>
        /// Only the fields marked DataMember on WeiboUserInfo (id, screen_name, name) are filled in
        /// from the reply.
        /// </summary>
        public WeiboUserInfo ParseUserInfo(string info)
        {
            return Json.FromJson<WeiboUserInfo>(info);
        }
    }

    //微博用户信息返回数据
    [System.Runtime.Serialization.DataContract]
    public class WeiboUserInfo
    {
        [System.Runtime.Serialization.DataMember]
        public long id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string screen_name { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string name { get; set; }
    }

}
