// Stand-in for the platform's user helper (Ufida.T.EAP.Login.UserManager): passwords are kept as the MD5 hex of the text, as the
// sign-in stand-in (LoginManager) checks them.
using System.Security.Cryptography;
using System.Text;

namespace Ufida.T.EAP.Login
{
    public class UserManager
    {
        public void EncryptPass(ref string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                var hex = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")))
                    hex.Append(b.ToString("x2"));
                password = hex.ToString();
            }
        }
    }
}
