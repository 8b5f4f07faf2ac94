// Stand-in for the cloud link's security helpers (Ufida.T.EAP.NetJoin.Utility.TSecurity).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Ufida.T.EAP.NetJoin.Utility
{
    public static class TSecurity
    {
        /// <summary>The MD5 of the UTF-8 text, as lower-case hex.</summary>
        public static string EndMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public static string DecodeBase64(string data)
        {
            return Ufida.T.EAP.Aop.Encrypt.EncryptUtils.DecodeBase64(data);
        }
    }
}
