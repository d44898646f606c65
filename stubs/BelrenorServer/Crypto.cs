// Stand-in for the Belrenor JSON server that the syvinor app talks to: the app's password encryption
// (TripleDES, CBC, PKCS7, Base64 text), which security_login / security_thirdlogin / security_authlogin undo.
using System.Security.Cryptography;
using System.Text;

namespace BelrenorServer
{
    public static class Crypto
    {
        static readonly byte[] Key = Encoding.UTF8.GetBytes("belrenor.syvinor.2.2.3.k");   // 24 bytes
        static readonly byte[] IV = Encoding.UTF8.GetBytes("syvinor!");                    // 8 bytes

        public static string Encrypt(string plain)
        {
            using var des = TripleDES.Create();
            des.Key = Key;
            return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(plain), IV, PaddingMode.PKCS7));
        }

        /// <summary>The plain password, or null when the text is not something Encrypt made.
        /// Spaces are read as '+': the app puts the Base64 text into the form body unencoded.</summary>
        public static string Decrypt(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;
            try
            {
                using var des = TripleDES.Create();
                des.Key = Key;
                return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(base64.Replace(' ', '+')), IV, PaddingMode.PKCS7));
            }
            catch (FormatException) { return null; }
            catch (CryptographicException) { return null; }
        }
    }
}
