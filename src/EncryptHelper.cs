/*
 * Encrypts and decrypts strings with TripleDES under a key and IV fixed in the class, turning
 * UTF-8 text into Base64 and back. DecryptTripleDES only reverses text made by EncryptTripleDES
 * with the same key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace syvinor
{
    /// <summary>
    /// 3DES加密密码(与服务器约定的密钥)
    /// </summary>
    public static class EncryptHelper
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("belrenor.syvinor.2.2.3.k");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("syvinor!");

        public static string EncryptTripleDES(string text)
        {
            using (TripleDES des = TripleDES.Create())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(des.CreateEncryptor(Key, IV).TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DecryptTripleDES(string text)
        {
            using (TripleDES des = TripleDES.Create())
            {
                // Input that is not valid Base64 throws FormatException here, before any
                // decryption.
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor(Key, IV).TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
