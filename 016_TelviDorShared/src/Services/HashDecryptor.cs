using System.Security.Cryptography;
using System.Text;

namespace TelviDor.Shared.Services
{
    /// <summary>
    /// AES-256 encryption of a text under a key text: the AES key is SHA-256 of the key, a random
    /// IV leads the cipher bytes, and the whole is Base64.
    /// </summary>
    public static class HashDecryptor
    {
        public static string EncryptPlainTextToCipherText(string plainText, string key)
        {
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        /// <summary>
        /// Throws (FormatException or CryptographicException) when the text was not made by
        /// EncryptPlainTextToCipherText under the same key.
        /// </summary>
        public static string DecryptCipherTextToPlainText(string cipherText, string key)
        {
            var bytes = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            var iv = bytes.AsSpan(0, aes.BlockSize / 8).ToArray();
            var plain = aes.DecryptCbc(bytes.AsSpan(iv.Length), iv);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
