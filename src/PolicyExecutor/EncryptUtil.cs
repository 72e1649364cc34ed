using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace PolicyExecutor
{
    /// <summary>
    /// Passwords that the designer stores in a policy are encrypted with AES (CBC, PKCS7): the
    /// text is Base64 of a 16-byte IV followed by the cipher text, and the key is the SHA-256 hash
    /// of the EncryptionKey setting.
    /// </summary>
    public static class EncryptUtil
    {
        /// <summary>
        /// Text that is not in the encrypted form (a password typed in plain) is returned as it is.
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            try
            {
                byte[] data = Convert.FromBase64String(text);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["EncryptionKey"] ?? string.Empty));
                    return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return text;
            }
        }
    }
}
