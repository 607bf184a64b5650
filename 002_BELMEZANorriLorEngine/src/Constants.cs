/*
 * Collects constants shared by the engine: a free-space minimum, invalid-ID results, names for the
 * registry and the app data folder, app key and secret pairs, and message-queue parameter keys. It
 * also holds environment codes, host-name prefixes for each service and environment, and API
 * paths. The path strings also serve as command names, because Engine.CloudRequestCallback
 * switches on them to route results. Changing a value therefore changes both the request sent and
 * how its result is handled.
 */
using BTDB = BELMEZA.NorriLor.Database;
using BTBase = BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    public class Constants
    {
        /// <summary>
        /// 524288000 bytes is 500 × 1024 × 1024.
        /// </summary>
        public const long MIN_FREE_SPACE = 524288000;//0.5G最小保证空间
        // 方法返回值
        public const int InvalidRequestID = 0;
        public const long InvalidID = 0;

        // 和系统相关的常量
        public const string RegistryRunKey = "SelneNia";

        /// <summary>
        /// Same text as RegistryRunKey.
        /// </summary>
        public const string AppDataFolder = "SelneNia";
        public const string APP_KEY_D = "YOUR_APP_KEY_D";
        public const string APP_SECRET_D = "YOUR_APP_SECRET_D";
        public const string APP_KEY_R = "YOUR_APP_KEY_R"; //以前的
        public const string APP_SECRET_R = "YOUR_APP_SECRET_R";
        // 和消息队列处理相关的常量
        public const string KeyRequestID = "requestID";
        /// <summary>
        /// Parameter names for request dictionaries.
        /// </summary>
        public const string KeyBid = "bid";
        public const string KeyStart = "start";
        public const string KeyEnd = "end";
        public const string KeyCount = "count";
        public const string KeyScope = "scope";
        public const string KeySort = "sort";

        //环境
        public const int ENV_PROD = 0;
        public const int ENV_PRER = 1;
        public const int ENV_TEST = 2;
        public const int ENV_DEV = 3;

		/// <summary>
		/// Prefixes are given for each service, with variants for each environment; the log service
		/// has no dev variant, and the dev and test download prefixes are the same text.
		/// </summary>
		public const string API_DOMAIN = "api";
        public const string API_DOMAIN_DEV = "apidev";
        public const string API_DOMAIN_TEST = "apitest";
        public const string API_DOMAIN_PRER = "apiprer";
       
        public const string API_DOMAIN_USER = "apiuser";
        public const string API_DOMAIN_USER_TEST = "apiusertest";
        public const string API_DOMAIN_USER_DEV = "apiuserdev";
        public const string API_DOMAIN_USER_PRER = "apiuserprer";

        public const string FILE_DOMAIN = "apifile";   //download
        public const string FILE_DOMAIN_DEV = "apifiletest";
        public const string FILE_DOMAIN_TEST = "apifiletest";
        public const string FILE_DOMAIN_PRER = "apifileprer";

        /// <summary>
        /// Uploads use their own prefixes, separate from the download ones above.
        /// </summary>
        public const string FILE_DOMAIN_UPLOAD_DEV = "apifilefrontdev";
        public const string FILE_DOMAIN_UPLOAD_TEST = "apifilefronttest";
        public const string FILE_DOMAIN_UPLOAD_PRER = "apifilefrontprer";
        public const string FILE_DOMAIN_UPLOAD = "apifilefront";
       
        public const string ACTI_DOMAIN = "apiacti";
        public const string ACTI_DOMAIN_DEV = "apiactidev";
        public const string ACTI_DOMAIN_TEST = "apiactitest";
        public const string ACTI_DOMAIN_PRER = "apiactiprer";

		public const string LOG_DOMAIN = "apilog";
		public const string LOG_DOMAIN_TEST = "apilogtest";
		public const string LOG_DOMAIN_PRER = "apilogprer";

		#region api path
		//user api path
        public const string ApiAuth = "/auth";
        public const string ApiLogin = "/user/login";
        public const string ApiSNSLogin = "/user/login/sns";
        public const string ApiLogout = "/user/logout";
        
        //file api path
        public const string APIFILE_PREFIX = "/file/";
        /// <summary>
        /// Built by concatenation, e.g. "/file/" + "config/get" gives "/file/config/get".
        /// </summary>
        public const string ApiFileConfigGet = APIFILE_PREFIX + "config/get";
        public const string ApiFileUpload = APIFILE_PREFIX + "upload";
        public const string ApiFileUploadServerGet = APIFILE_PREFIX + "upload/server/get";

        //activity api path
        public const string APIACTI_PREFIX = "/acti/";
        public const string ApiActiNew = APIACTI_PREFIX + "new";
        /// <summary>
        /// Resolves to "/acti/pctools/get".
        /// </summary>
        public const string ApiActiListGet = APIACTI_PREFIX + "pctools/get";

		//baby api path
		public const string ApiBabyListGet = "/baby/list/get";
		public const string ApiBabyRelativeListGet = "/baby/relative/list/get";
		public const string ApiBabyVaccineListGet = "/vaccine/baby/data/get";
		public const string ApiBabyGrowthListGet = "/growth/get";

        public const string ApiCheckUpdate = "/commons/app/update";
		public const string ApiReportClientError = "/commons/report/client/error";

		public const string APIUploadLog = "/pctool";
		/// <summary>
		/// Engine.ErrorShowDone raises CloudRequest with this value as the command when a token is
		/// reported invalid, so subscribers can tell that case apart.
		/// </summary>
		public const string AcceptRequestLog = "/accept/request";
		#endregion
	}
}
