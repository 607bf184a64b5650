/*
 * Encrypts and decrypts strings with DES, using the ASCII bytes of a caller key and a fixed
 * eight-byte IV, and carries the ciphertext as Base64 text. EncryptDES swaps '/' for '_' and '+'
 * for '.' after encoding, and DecryptDES undoes those swaps before decoding, so DecryptDES expects
 * EncryptDES output made with the same key. Both methods print any exception to the console and
 * return null instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace BELMEZA.NorriLor.Base
{
    public class DESUtil
    {

        /// <summary>
        /// 对字符串进行DES加密
        /// </summary>
        /// <param name="encryptString">要加密的字符串</param>
        /// <param name="encryptKey">加密密钥,要求为8位</param>
        /// <returns>加密成功返回加密后的字符串，失败返回null</returns>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            // Stays null if any step throws, for example on a null input string.
            string result = null;
            try
            {
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                    // DES takes a 64-bit key, so the key must give exactly eight ASCII bytes; any
                    // other length throws here and the method returns null.
                    des.Key = Encoding.ASCII.GetBytes(encryptKey);
                    // DecryptDES sets this same constant IV, which is what lets it decrypt this
                    // output without an IV being stored with it.
                    des.IV = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(inputByteArray, 0, inputByteArray.Length);
                            // Writes the final padded block; without it the last partial block
                            // would be missing from ms.
                            cs.FlushFinalBlock();
                        }
                        // ToArray still returns the bytes even though disposing the CryptoStream
                        // has closed ms.
                        result = Convert.ToBase64String(ms.ToArray());
                        // Example: Base64 "ab+/cd==" becomes "ab._cd=="; the '=' padding is left
                        // as is.
                        result = result.Replace('/', '_');
                        result = result.Replace('+', '.');
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }

            return result;
        }

        /// <summary>
        /// 对字符串进行DES解密
        /// </summary>
        /// <param name="pToDecrypt">要解密的字符串</param>
        /// <param name="sKey">密钥,要求为8位，和加密密钥相同</param>
        /// <returns>解密成功返回解密后的字符串，失败返回null</returns>
        public static string DecryptDES(string pToDecrypt, string sKey)
        {
            string resault = null;
            try
            {
                // Reverses the EncryptDES swaps, turning "ab._cd==" back into "ab+/cd=="; a null
                // input throws here and yields null.
                string base64 = pToDecrypt.Replace('_', '/').Replace('.', '+');
                byte[] inputByteArray = Convert.FromBase64String(base64);

                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    des.Key = Encoding.ASCII.GetBytes(sKey);
                    des.IV = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(inputByteArray, 0, inputByteArray.Length);
                            // A wrong key or altered ciphertext usually fails the padding check
                            // here and throws, so the method returns null.
                            cs.FlushFinalBlock();
                            cs.Close();
                        }
                        resault = Encoding.UTF8.GetString(ms.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} Exception caught.", e);
            }

            return resault;
        }
    }
}
