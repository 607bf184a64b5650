/*
 * Runs QQ's OAuth follow-up steps through the shared AgencySNS. Once AccessToken is set,
 * AccessQQToken requests the "me" endpoint, and the caller passes the reply text to ParseOpenID,
 * which stores the openid and client_id. GetQQUserInfo then sends the token with both IDs, and
 * ParseUserInfo deserializes that reply. Skipping ParseOpenID leaves the app ID null in the
 * user-info request.
 */
using Microsoft.Win32;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace BELMEZA.NorriLor.Engine
{
    public class AgencyQQ
    {
        AgencySNS _agencySNS;
        string _accessToken = null;
        string _openID=null;
        /// <summary>
        /// Set only by ParseOpenID and sent as oauth_consumer_key.
        /// </summary>
        string _appID = null;
        long _expiresIn = 0;
        long _oAuthTime = 0;

        public AgencyQQ(AgencySNS agencySNS)
        {
            _agencySNS = agencySNS;
        }
        public string AccessToken { get { return _accessToken; } set { _accessToken = value; } }
        public string UID { get { return _openID; } set { _openID = value; } }
        public long ExpiresIn { get { return _expiresIn; } set { _expiresIn = value; } }
        public long OAuthTime { get { return _oAuthTime; } set { _oAuthTime = value; } }
        /// <summary>
        /// Only sends the request. The result arrives through callback, and the caller must hand
        /// its text to ParseOpenID.
        /// </summary>
        public void AccessQQToken(AgencySNSCallback callback)
        {
            string url = "https://graph.qq.com/oauth2.0/me";
            Dictionary<string, string> parameters = new Dictionary<string, string>() 
            { 
                { "access_token", _accessToken }
            };

            _agencySNS.GetCommand(url, parameters, callback);
        }

        public bool ParseOpenID(string str)
        {
            // Keeps the span from the first '{' to the last '}', so text wrapped around the
            // object, as in "cb( {...} );", is dropped before parsing.
            int st = str.IndexOf('{');
            int ed = str.LastIndexOf('}');
            if (st < 0 || ed < 0 || ed <= st)
            {
                return false;
            }
            string fs = str.Substring(st, ed - st + 1);
            OpenID openid = BELMEZA.NorriLor.Base.Json.FromJson<OpenID>(fs);
            // On failure nothing is stored, so any IDs from an earlier call stay in place.
            if (openid == null || string.IsNullOrEmpty(openid.client_id) || string.IsNullOrEmpty(openid.openid))
            {
                return false;
            }
            _openID = openid.openid;
            _appID = openid.client_id;
            return true;
        }

        public void GetQQUserInfo(AgencySNSCallback callback)
        {
            string url = "https://graph.qq.com/user/get_user_info";
            Dictionary<string, string> parameters = new Dictionary<string, string>() 
            { 
                { "access_token", _accessToken},
                { "oauth_consumer_key", _appID},
                { "openid", _openID}
            };

            _agencySNS.GetCommand(url, parameters, callback);
        }

        public QQUserInfo ParseUserInfo(string str)
        {
            // ret and msg are not checked here, so the caller must inspect them.
            return BELMEZA.NorriLor.Base.Json.FromJson<QQUserInfo>(str);
        }
    }

    [DataContract]
    public class OpenID
    {
        [DataMember]
        public string client_id { get; set; }
        [DataMember]
        public string openid { get; set; }
    }

    [DataContract]
    public class QQUserInfo
    {
        [DataMember]
        public long ret { get; set; }
        [DataMember]
        public string msg { get; set; }
        [DataMember]
        public string nickname{ get; set; }
    }
    
}
