/*
 * Defines integer result codes: 0 for success, -1 for cancellation, the 100s for local failures
 * and the 200s for network or server failures.
 */
namespace BELMEZA.NorriLor.Engine
{
    public class ErrorCode
    {
        public const int OK             = 0;

        /// <summary>
        /// None and OK are both 0, so IsOK(None) is true.
        /// </summary>
        public const int None           = 0;

        public const int Cancelled      = -1;

        public const int ErrorBase      = 100;
        public const int ErrorUnknown   = 100;      // 未知
        public const int ErrorFileNoExist = 101;    // 本地文件丢失
      
        public const int ErrorNetwork             = 200;      // 网络错误
        public const int ErrorNetworkTimeout      = 201;      // 访问超时
        public const int ErrorServerEeception     = 202;      // 服务器异常

        public static bool IsOK(int code)
        {
            return code == ErrorCode.OK;
        }

        public static bool IsCancelled(int code)
        {
            return code == ErrorCode.Cancelled;
        }

        public static bool IsError(int code)
        {
            // Any code other than 0 and -1 counts as an error, including values not listed here.
            return code != ErrorCode.OK && code != ErrorCode.Cancelled;
        }
    }
}
