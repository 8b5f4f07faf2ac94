// Stand-in for the platform's encoding helpers (Ufida.T.EAP.Aop.Encrypt.EncryptUtils).
using System;
using System.Text;

namespace Ufida.T.EAP.Aop.Encrypt
{
    public static class EncryptUtils
    {
        /// <summary>The UTF-8 text of a base64 string.</summary>
        public static string DecodeBase64(string data)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(data));
        }
    }
}
