namespace TelviDor.Shared.Services
{
    /// <summary>
    /// Decrypts setting values stored encrypted (HashDecryptor format) under the program's own key.
    /// </summary>
    public static class SimpleCrypto
    {
        // The real key is not in the source tree; this placeholder stands for it.
        private const string Key = "<SIMPLE_CRYPTO_KEY>";

        public static string Decrypt(string cipherText) => HashDecryptor.DecryptCipherTextToPlainText(cipherText, Key);
    }
}
