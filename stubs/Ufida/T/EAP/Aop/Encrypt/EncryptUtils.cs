// Stand-in for the platform's encoding helpers (Ufida.T.EAP.Aop.Encrypt.EncryptUtils): base64 text, and a reversible
// encryption of a setting (AES under a key of the stand-in's own) for what a program writes and reads back itself.
using System;
using System.Text;

namespace Ufida.T.EAP.Aop.Encrypt
{
    public class EncryptUtils
    {
        /// <summary>The UTF-8 text of a base64 string.</summary>
        public static string DecodeBase64(string data)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(data));
        }

        public string Encrypto(string text)
        {
            using (var aes = Aes())
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string Decrypto(string text)
        {
            using (var aes = Aes())
            using (var decryptor = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text ?? "");
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static System.Security.Cryptography.Aes Aes()
        {
            var aes = System.Security.Cryptography.Aes.Create();
            using (var sha = System.Security.Cryptography.SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("Ufida.T.EAP.Aop.Encrypt stand-in"));
            aes.IV = new byte[16];
            return aes;
        }
    }
}
