/*
 * Builds signed HTTPS URLs for the cloud API and runs requests in one of two ways: synchronously,
 * returning the parsed result, or on a background thread that reports through a callback. Both
 * paths map the API path to a host with GetConnectUrl. They then append a query from
 * GetRequestParam carrying appKey, token, versionCode, timestamp, an optional body hash and a
 * signature, and decompress, optionally decode and deserialize the JSON reply. The static AppKey,
 * AppSecret, Token, HostName, VersionCode and FileServerHost are shared by every request and must
 * be set before any call. Replies whose rc is not OK are passed to Engine.Instance.ErrorShowDone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using BELMEZA.NorriLor.Base;
using System.Windows.Forms;
using System.Management;

namespace BELMEZA.NorriLor.Engine {
    class CloudCommand
    {
        /// <summary>
        /// Milliseconds given to HttpWebRequest.Timeout, which bounds both GetRequestStream and
        /// GetResponse.
        /// </summary>
        private const int RequestTimeOut = 30000; // 30s

        /// <summary>
        /// Per-request state: RunGet or RunPost writes it just before starting the worker thread,
        /// and RunCommand reads it on that thread.
        /// </summary>
        private string _cmd;
        private Dictionary<string, object> _requestParams;
        private object _requestBody;
        private Type _retType;
        private CloudCommandCallback _callback;
        private bool _isGet;
        /// <summary>
        /// Value from GenerateRequestID. It is returned to the caller and added to the callback's
        /// parameters as "requestID", so a reply can be matched to its call.
        /// </summary>
        private int _requestID;

        /// <summary>
        /// Wraps the signed string at both ends and is the key for Sha1Util.CalculateRFC2104HMAC.
        /// PwdMaker also takes its first 8 characters as the DES key, so it needs at least 8
        /// characters there.
        /// </summary>
        public static string AppSecret { get; set; }
        public static string AppKey { get; set; }
        public static string HostName { get; set; }
        /// <summary>
        /// When null or empty, only the "/auth" command is allowed; any other command makes
        /// GetRequestParam throw TokenException.
        /// </summary>
        public static string Token { get; set; }
        public static int VersionCode { get; set; }

        /// <summary>
        /// When set, each "/file/" path except "/file/upload/server/get" goes straight to this
        /// host, and HostName is not used.
        /// </summary>
        public static string FileServerHost { get; set; }
        
        private static string GetConnectUrl(string api)
        {
            string url = "https://";
            int envCode = Engine.Instance.envCode;
            if (envCode == 3)
            {
                if (api.StartsWith("/file/upload/server/get", true, null))
                {
                    url += "apifilefrontdev";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost == null)
                {
                    url += "apifileprer";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost != null)
                {
                    url = url + FileServerHost + api + "?";
                    return url;
                }
                else if (api.StartsWith("/acti/", true, null))
                {
                    url += "apiactidev";
                }
                else if (api.StartsWith("/pctool", true, null))
                {
                    url += "apilogtest";
                }
                else if (api.StartsWith("/auth", true, null) ||
                    api.StartsWith("/user/login", true, null) ||
                    api.StartsWith("/user/login/sns", true, null) ||
                    api.StartsWith("/user/logout", true, null))
                {
                    url += "apiuserdev";
                }
                else
                {
                    url += "apidev";
                }
            }
            else if (envCode == 2)
            {
                if (api.StartsWith("/file/upload/server/get", true, null))
                {
                    url += "apifilefronttest";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost == null)
                {
                    url += "apifiletest";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost != null)
                {
                    url = url + FileServerHost + api + "?";
                    return url;
                }
                else if (api.StartsWith("/acti/", true, null))
                {
                    url += "apiactitest";
                }
                else if (api.StartsWith("/pctool", true, null))
                {
                    url += "apilogtest";
                }
                else if (api.StartsWith("/auth", true, null) ||
                    api.StartsWith("/user/login", true, null) ||
                    api.StartsWith("/user/login/sns", true, null) ||
                    api.StartsWith("/user/logout", true, null))
                {
                    url += "apiusertest";
                }
                else
                {
                    url += "apitest";
                }
            }
            else if (envCode == 1)
            {
                if (api.StartsWith("/file/upload/server/get", true, null))
                {
                    url += "apifilefrontprer";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost == null)
                {
                    url += "apifileprer";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost != null)
                {
                    url = url + FileServerHost + api + "?";
                    return url;
                }
                else if (api.StartsWith("/acti/", true, null))
                {
                    url += "apiactiprer";
                }
                else if (api.StartsWith("/pctool", true, null))
                {
                    url += "apilogprer";
                }
                else if (api.StartsWith("/auth", true, null) ||
                    api.StartsWith("/user/login", true, null) ||
                    api.StartsWith("/user/login/sns", true, null) ||
                    api.StartsWith("/user/logout", true, null))
                {
                    url += "apiuserprer";
                }
                else
                {
                    url += "apiprer";
                }
            }
            else
            {
                if (api.StartsWith("/file/upload/server/get", true, null))
                {
                    url += "apifilefront";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost == null)
                {
                    url += "apifile";
                }
                else if (api.StartsWith("/file/", true, null) && FileServerHost != null)
                {
                    url = url + FileServerHost + api + "?";
                    return url;
                }
                else if (api.StartsWith("/acti/", true, null))
                {
                    url += "apiacti";
                }
                else if (api.StartsWith("/pctool", true, null))
                {
                    url += "apilog";
                }
                else if (api.StartsWith("/auth", true, null) ||
                    api.StartsWith("/user/login", true, null) ||
                    api.StartsWith("/user/login/sns", true, null) ||
                    api.StartsWith("/user/logout", true, null))
                {
                    url += "apiuser";
                }
                else
                {
                    url += "api";
                }
            }
            // Every branch reaches this line except the FileServerHost early returns.
            url += "." + HostName + api + "?";

            return url;
        }

        /// <summary>
        /// Adds appKey, token, versionCode, timestamp and an optional bodysign to the caller's
        /// dictionary, or to a new one when it is null. Returns all pairs as key=value joined by
        /// "&amp;", followed by "&amp;sign=". Because Dictionary.Add is used, a dictionary that
        /// already holds any of these keys throws ArgumentException. The caller's dictionary keeps
        /// the added entries afterwards.
        /// </summary>
        private static string GetRequestParam(string cmd, Dictionary<string, object> requestParams, string requestbody)
        {
            if (requestParams == null)
            {
                requestParams = new Dictionary<string, object>();
            }

            requestParams.Add("appKey", AppKey);

            if (string.IsNullOrEmpty(Token))
            {
                // Only the exact command "/auth" may go without a token. Both request paths catch
                // the TokenException thrown here as an ordinary exception and log it.
                if ("/auth".CompareTo(cmd) != 0)
                {
                    throw new TokenException("token is null! command:" + cmd);
                }
            }
            else
            {
                requestParams.Add("token", Token);
            }

            requestParams.Add("versionCode", VersionCode);
            long timestamp = Utils.GetCurrentUNIXTime();
            requestParams.Add("timestamp", System.Convert.ToString(timestamp));

            if (requestbody != null)
            {
                // The body hash, not the body, goes into the parameters, so it enters the signed
                // values below and the signature covers the POST body.
                requestParams.Add("bodysign", requestbody);
            }

            //make string
            List<string> valList = new List<string>();
            // The query is written in the dictionary's enumeration order, with values as-is and
            // not URL-encoded.
            string predata = null;
            foreach (KeyValuePair<string, object> kvp in requestParams)
            {
                string key = kvp.Key;
                string value = Convert.ToString(kvp.Value);
                // Only values, not keys, feed the signature.
                valList.Add(value);
                if (predata == null)
                {
                    predata = key + "=" + value;
                }
                else
                {
                    predata += "&" + key + "=" + value;
                }
            }

            // The signed string follows ParamComp's order, not the dictionary's enumeration order.
            valList.Sort(new ParamComp());

            // The signed string is AppSecret + each sorted, URL-decoded value + AppSecret.
            // Example: sorted values "1" and "k" with secret S give "S1kS", which is then hashed
            // with S as the key.
            string signdata = AppSecret;
            foreach (string val in valList)
            {
                signdata += System.Web.HttpUtility.UrlDecode(val, System.Text.Encoding.UTF8);
            }
            signdata += AppSecret;
            
            String sign = null;
            try
            {
                sign = Sha1Util.CalculateRFC2104HMAC(signdata, AppSecret);
            }
            catch (Exception e)
            {
                // The exception is only printed, and sign stays null. Concatenating null adds
                // nothing, so the query then ends in "sign=" with no value.
                Console.WriteLine("{0} Exception caught.", e);
            }
            return predata + "&" + "sign=" + sign;
        }

        /// <summary>
        /// Joins the host and path from GetConnectUrl with the signed query. Like GetRequestParam,
        /// it adds entries to requestParams.
        /// </summary>
        public static string GetAPIUrl(string api, Dictionary<string, object> requestParams, string requestbody)
        {
            return GetConnectUrl(api) + GetRequestParam(api, requestParams, requestbody);
        }

        private static string GetLogUrl(string url)
        {
            if (url == null)
            {
                return null;
            }
            int index = url.IndexOf('?');
            return index < 0 ? url : url.Substring(0, index);
        }

        /// <summary>
        /// Keeps only characters 32 through 126, dropping control and non-ASCII characters, since
        /// the result becomes the User-Agent header value. Example: "a\tb" becomes "ab".
        /// </summary>
        private static string getValidString(String userAgent)
        {
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0, length = userAgent.Length; i < length; i++)
            {
                char c = userAgent.ToCharArray()[i];
                if (c > 31 && c < 127)
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds a user agent of the form name/version/pctool/env(PC;os;locale). It uses the
        /// product version, the WMI operating system caption and version, and the current culture
        /// name, then removes characters getValidString rejects. envCode 3, 1 and 0 map to dev,
        /// prer and prod; every other value, including 2, maps to test. Both request paths call
        /// this, so the WMI query runs for every request.
        /// </summary>
        public static string GetUseragent()
        {
            string osSize = null;
            string env = null;  // prd/prer/test/dev
            string version = null;
            string ua = null;
            string locale = null;
            
            int envCode = Engine.Instance.envCode;
            if (envCode == 3)
            {
                // DEV
                env = "dev";
            }
            else if (envCode == 1)
            {
                // PRER
                env = "prer";
            }
            else if(envCode == 0)
            {
                // PRD
                env = "prod";
            }
            else
            {
                // TEST
                env = "test";
            }
            version = Application.ProductVersion;
            string query = "select *from win32_OperatingSystem";
            SelectQuery sq = new SelectQuery(query);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(sq);
            // If several rows come back the last one wins; if none come back, osSize stays null
            // and adds nothing to the string.
            foreach (ManagementObject mos in searcher.Get())
            {
                osSize = (String)mos["Caption"] + (String)mos["Version"];
            }
            locale = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            ua = "Qbb/" + version + "/pctool/" + env + "(PC;" + osSize + ";" + locale + ")";
            return getValidString(ua);
        }

        /// <summary>
        /// Both request paths install this as the process-wide certificate callback. It accepts a
        /// server certificate only when there are no SSL policy errors.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Runs one request on the calling thread. A given body is serialized to JSON, and its hash
        /// goes into the signed query. The reply is decompressed according to Content-Encoding,
        /// decoded with PwdMaker when the "enctype" header is "1", and deserialized to T. Every
        /// exception is logged and swallowed, including TokenException and the WebException raised
        /// for error statuses, so a failed call yields null when T is a reference type.
        /// </summary>
        private static T CallCommandSync<T>(string cmd, Dictionary<string, object> requestParams, object requestBody, bool isGet)
        {
            object responseObj = null;

            string url = null;
            string error = null;
            string requestbodystr = null;
            String hascode = null;
            BTError e = new BTError();

            HttpWebRequest request = null;
            if (requestBody != null) //有请求体
            {
                requestbodystr = Json.ToJson(requestBody);
                hascode = Utils.GetHashString(requestbodystr);
            }

            try
            {
                url = GetAPIUrl(cmd, requestParams, hascode);
                // This assignment replaces the certificate callback for the whole process, not
                // just this request.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CloudCommand.CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.UserAgent = GetUseragent();
                request.Accept = "application/json";
                request.ContentType = "application/json";
                request.Timeout = RequestTimeOut;
                request.KeepAlive = false;
                // Only gzip is requested, but deflate and uncompressed replies are also handled
                // below.
                request.Headers.Add("Accept-Encoding", "gzip");
                if (isGet)
                {
                    request.Method = "GET";
                }
                else
                {
                    request.Method = "POST";

                    if (requestbodystr != null)
                    {
                        // write post data
                        byte[] bytes = Encoding.UTF8.GetBytes(requestbodystr);
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                // GetResponse throws WebException on non-success HTTP statuses; the catch below
                // handles it.
                using (HttpWebResponse hwresponse = request.GetResponse() as HttpWebResponse)
                {
                    string responseStr = "";
                    // Lowercasing first makes the match case-insensitive; an encoding with neither
                    // gzip nor deflate is read as plain UTF-8.
                    if (hwresponse.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        using (GZipStream stream = new GZipStream(hwresponse.GetResponseStream(), CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseStr = reader.ReadToEnd();
                            }
                        }
                    }
                    else if (hwresponse.ContentEncoding.ToLower().Contains("deflate"))
                    {
                        using (DeflateStream stream = new DeflateStream(hwresponse.GetResponseStream(), CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseStr = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        using (Stream stream = hwresponse.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseStr = reader.ReadToEnd();
                            }
                        }
                    }
                    // string.Compare treats a missing header (null) as unequal to "1", so such
                    // replies are parsed as plain JSON.
                    if (string.Compare(hwresponse.Headers.Get("enctype"), "1") == 0)
                    {
                        responseStr = PwdMaker.decode(responseStr);
                    }
                    responseObj = Json.FromJson<T>(responseStr);
                    // Only CommonRes replies have their rc checked; other types are returned
                    // without error handling.
                    if (responseObj != null && responseObj is CommonRes)
                    {
                        CommonRes commonRes1 = (CommonRes)responseObj;
                        e.code = commonRes1.rc;
                        e.message = commonRes1.errorInfo;
                        if(e.code != ErrorCode.OK)
                        {
                            Engine.Instance.ErrorShowDone(cmd, requestParams, e, responseObj);
                        }
                    }
                }
            }
            catch (WebException webex)
            {
                error = "url:" + GetLogUrl(url) + "[message]:" + webex.Message + "  [stack]:" + webex.StackTrace;
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), error);
                Console.WriteLine("{0} Exception caught.", webex);
            }
            catch (Exception e1)
            {
                error = "url:" + GetLogUrl(url) + "[message]:" + e1.Message + "  [stack]:" + e1.StackTrace;
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), error);
                Console.WriteLine("{0} Exception caught.", e1);
            }
            finally 
            {
                // Abort also runs after success, when the response has already been read and
                // disposed.
                if (request != null)
                {
                    request.Abort();
                }
            }

            return (T)responseObj;
        }

        /// <summary>
        /// Sends a GET with no body; requestParams gains the entries GetRequestParam adds.
        /// </summary>
        public static T RunGetSync<T>(string cmd, Dictionary<string, object> requestParams)
        {
            return CallCommandSync<T>(cmd, requestParams, null, true);
        }

        /// <summary>
        /// Sends a POST; a null requestBody means no body and no bodysign parameter.
        /// </summary>
        public static T RunPostSync<T>(string cmd, Dictionary<string, object> requestParams, object requestBody)
        {
            return CallCommandSync<T>(cmd, requestParams, requestBody, false);
        }

        /// <summary>
        /// Guards RequestID across threads in GenerateRequestID.
        /// </summary>
        public static readonly object SyncLock = new object();
        private static int RequestID = 0;

        /// <summary>
        /// Runs on the worker thread started by RunGet or RunPost. It follows the same request
        /// steps as CallCommandSync but deserializes to the runtime _retType and reports through
        /// _callback instead of returning. A WebException or any other exception sets e.code to
        /// ErrorNetwork; for other exceptions the message is copied too. Failures are logged with
        /// the query stripped. The callback runs in the finally block, so it fires on success and
        /// failure alike, on this background thread rather than the caller's.
        /// </summary>
        private void RunCommand()
        {
            BTError e = new BTError();
            object responseObj = null;

            String url = null;
            String error = null;
            String requestbodystr = null;
            String hascode = null;

            HttpWebRequest request = null;
            if (_requestBody != null) //有请求体
            {
                requestbodystr = Json.ToJson(_requestBody);
                hascode = Utils.GetHashString(requestbodystr);
            }

            try
            {
                url = GetAPIUrl(_cmd, _requestParams, hascode);
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CloudCommand.CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                request.UserAgent = GetUseragent();
                request.Accept = "application/json";
                request.ContentType = "application/json";
                request.Timeout = RequestTimeOut;
                request.KeepAlive = false;
                request.Headers.Add("Accept-Encoding", "gzip");
                if (_isGet)
                {
                    request.Method = "GET";
                }
                else
                {
                    request.Method = "POST";

                    if (requestbodystr != null)
                    {
                        // write post data
                        using (Stream stream = request.GetRequestStream())
                        {
                            byte[] bytes = Encoding.UTF8.GetBytes(requestbodystr);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                
                using (HttpWebResponse hwresponse = request.GetResponse() as HttpWebResponse)
                {
                    string responseStr = "";
                    if (hwresponse.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        using (GZipStream stream = new GZipStream(hwresponse.GetResponseStream(), CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseStr = reader.ReadToEnd();
                            }
                        }
                    }
                    else if (hwresponse.ContentEncoding.ToLower().Contains("deflate"))
                    {
                        using (DeflateStream stream = new DeflateStream(hwresponse.GetResponseStream(), CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseStr = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        using (Stream stream = hwresponse.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseStr = reader.ReadToEnd();
                            }
                        }
                    }
                    if (string.Compare(hwresponse.Headers.Get("enctype"), "1") == 0)
                    {
                        responseStr = PwdMaker.decode(responseStr);
                    }
                    // Deserializes to _retType and passes the local log file path to
                    // Json.FromJson.
                    responseObj = Json.FromJson(Engine.Instance.localLog.getFilePath(), responseStr, _retType);
                    if (responseObj != null && responseObj is CommonRes)
                    {
                        CommonRes btResultResult1 = (CommonRes)responseObj;
                        e.code = btResultResult1.rc;
                        e.message = btResultResult1.errorInfo;
                        if (e.code != ErrorCode.OK)
                        {
                            Engine.Instance.ErrorShowDone(_cmd, _requestParams, e, responseObj);
                            // Replies with a failing rc are also logged with the full response
                            // text.
                            WriteLog(_cmd, responseStr);
                        }
                    }
                    else
                    {
                        // Null replies and replies that are not CommonRes are logged with only the
                        // path and expected type; the callback still receives them.
                        WriteLog(_cmd, GetLogUrl(url)+" type="+_retType);
                    }
                }
            }
            catch (WebException webex)
            {
                error = "url:" + GetLogUrl(url) + "[message]:" + webex.Message + "  [stack]:" + webex.StackTrace;
                WriteLog(_cmd, error);
                e.code = ErrorCode.ErrorNetwork;
            }
            catch (Exception e1)
            {
                error = "url:" + GetLogUrl(url) + "[message]:" + e1.Message + "  [stack]:" + e1.StackTrace;
                WriteLog(_cmd, error);
                e.code = ErrorCode.ErrorNetwork;
                e.message = e1.Message;
            }
            finally 
            {
                if (request != null)
                {
                    request.Abort();
                }

                if (_callback != null)
                {
                    if (_requestParams == null)
                    {
                        _requestParams = new Dictionary<string, object>();
                    }
                    // Adds the ID that RunGet or RunPost returned, so the callback can tell which
                    // call it answers.
                    _requestParams.Add("requestID", _requestID);
                    _callback(_cmd, _requestParams, e, responseObj);
                }
            }
        }

        /// <summary>
        /// Returns the next ID under SyncLock. The increment comes first, so the first call returns
        /// 1. Once the counter passes 0x7ffffff0, that value is still returned but the counter
        /// resets to 0, so the next call returns 1 again.
        /// </summary>
        private int GenerateRequestID()
        {
            int requestID;
            lock (SyncLock)
            {
                requestID = ++RequestID;
                if (RequestID > 0x7ffffff0)
                {
                    RequestID = 0;
                }
            }
            return requestID;
        }

        /// <summary>
        /// Stores the request in this instance's fields and starts a background thread at
        /// below-normal priority that runs RunCommand. It returns the request ID at once; the
        /// result arrives later through callback. A background thread does not keep the process
        /// alive.
        /// </summary>
        public int RunGet(string cmd, Dictionary<string, object> requestParams, Type retType, CloudCommandCallback callback)
        {
            _cmd = cmd;
            _requestParams = requestParams;
            _requestBody = null;
            _retType = retType;
            _callback = callback;
            _isGet = true;
            _requestID = GenerateRequestID();
            Thread thread = new Thread(RunCommand);
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();

            return _requestID;
        }

        /// <summary>
        /// Same as RunGet, but sends requestBody as a JSON POST body and signs its hash.
        /// </summary>
        public int RunPost(string cmd, Dictionary<string, object> requestParams, object requestBody, Type retType, CloudCommandCallback callback)
        {
            _cmd = cmd;
            _requestParams = requestParams;
            _requestBody = requestBody;
            _retType = retType;
            _callback = callback;
            _isGet = false;
            _requestID = GenerateRequestID();
            Thread thread = new Thread(RunCommand);
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
            
            return _requestID;
        }

        private void WriteLog(string api, Exception e)
        {
            // Commands starting with "/pctool", in any case, go only to the console and skip
            // Engine.Instance.Log.
            if (!api.StartsWith("/pctool", true, null))
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), e);
            }
            System.Console.WriteLine("{0} Exception caught.", e);
        }

        private void WriteLog(string api, string message)
        {
            // Same routing as the exception overload: "/pctool" commands are printed to the
            // console only.
            if (!api.StartsWith("/pctool", true, null))
            {
                Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), message);
            }
            System.Console.WriteLine("Response: {0}", message);
        }
    }
}
