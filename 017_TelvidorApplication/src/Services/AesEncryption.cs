/*
 * Packs a device type and count as the text "type:count", encrypts it with AES under a key hashed
 * from a secret string, and returns Base64 of a random IV followed by the ciphertext. DecryptCount
 * splits that IV back off to decrypt and read the count.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Telvidor.Application.Services;

public static class AesEncryption
{
    public static string EncryptCount(int deviceType, int count, string secretKey)
    {
        var raw = $"{deviceType}:{count}";

        var aes = Aes.Create();
        aes.Key = GetKey(secretKey);
        // A new random IV on each call makes equal inputs encrypt differently, so the IV is stored
        // in front of the ciphertext for decryption.
        aes.GenerateIV();

        var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
        var data = Encoding.UTF8.GetBytes(raw);
        var encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);

        // IV + Encrypted => Base64
        var result = aes.IV.Concat(encrypted).ToArray();
        return Convert.ToBase64String(result);
    }

    public static int? DecryptCount(string encryptedBase64, string secretKey)
    {
        var fullData = Convert.FromBase64String(encryptedBase64);

        var aes = Aes.Create();
        aes.Key = GetKey(secretKey);
        // The first 16 bytes are the IV that EncryptCount put in front, one AES block long.
        aes.IV = fullData.Take(16).ToArray();

        var encryptedBytes = fullData.Skip(16).ToArray();

        var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
        var decrypted = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);

        var decoded = Encoding.UTF8.GetString(decrypted).Split(':');
        if (decoded.Length != 2)
            return null;

        // Only the part after the colon is read, so "3:15" yields 15, and a non-numeric count
        // gives null.
        return int.TryParse(decoded[1], out var count) ? count : null;
    }

    private static byte[] GetKey(string secretKey)
    {
        using var sha256 = SHA256.Create();
        // SHA-256 turns any secret string into 32 bytes, an AES-256 key.
        return sha256.ComputeHash(Encoding.UTF8.GetBytes(secretKey));
    }
}
