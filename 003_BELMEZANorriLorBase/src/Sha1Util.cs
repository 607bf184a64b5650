/*
 * Computes an HMAC-SHA1 signature of data under key, both taken as ASCII bytes, and returns it as
 * Base64 with '/' turned into '_' and '+' into '.'.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Security;
namespace BELMEZA.NorriLor.Base
{
    public class Sha1Util
    {
        /// <summary>
        /// 计算RFC2104消息认证码（HMAC）签名。
        /// </summary>
        public static string CalculateRFC2104HMAC(string data, string key)
        {
            Encoding enc = Encoding.ASCII;
            byte[] keyBytes = enc.GetBytes(key);
            byte[] dataBytes = enc.GetBytes(data);
            byte[] res;
            using (HMACSHA1 sha1 = new HMACSHA1(keyBytes))
            using (MemoryStream stream = new MemoryStream(dataBytes))
                res = sha1.ComputeHash(stream);
            // The 20-byte hash gives 28 Base64 characters ending in one '=' pad, which the swaps
            // below leave in place.
            string returnValue = Convert.ToBase64String(res, Base64FormattingOptions.None);
            returnValue = returnValue.Replace('/', '_');
            returnValue = returnValue.Replace('+', '.');//返回签名结果
            return returnValue;
        }
    }     
}
