/*
 * Wraps a string between two slices of CloudCommand.Token and DES-encrypts it with the first 8
 * characters of CloudCommand.AppSecret; decode reverses this. CloudCommand applies decode to
 * replies whose "enctype" header is "1". Both methods need Token and AppSecret set, and return
 * null for null or empty input.
 */
using BELMEZA.NorriLor.Base;
using System;

namespace BELMEZA.NorriLor.Engine
{
    class PwdMaker
    {
        public static string encode(String pwd)
        {
            if (string.IsNullOrEmpty(pwd))
            {
                return null;
            }
            String token = CloudCommand.Token;
            // For a 10-character token, token1 is characters 0 and 1, and token2 is Substring(6,
            // 2), characters 6 and 7.
            String token1 = token.Substring(0, token.Length/5);
            String token2 = token.Substring(token.Length*3/5, token.Length*4/5 - token.Length*3/5);
            return DESUtil.EncryptDES(token1 + pwd + token2, CloudCommand.AppSecret.Substring(0, 8));
        }

        public static String decode(string pwd)
        {
            if (string.IsNullOrEmpty(pwd))
            {
                return null;
            }
            String token = CloudCommand.Token;
            String token1 = token.Substring(0, token.Length / 5);
            String token2 = token.Substring(token.Length * 3 / 5, token.Length * 4 / 5 - token.Length * 3 / 5);

            pwd = DESUtil.DecryptDES(pwd, CloudCommand.AppSecret.Substring(0, 8));

            int token1_length = token1.Length;
            // Removes token1's length from the front and token2's length from the end of the
            // decrypted text.
            int length = pwd.Length - token2.Length - token1_length;
            pwd = pwd.Substring(token1_length,length);
            return pwd;

        }
    }
}
