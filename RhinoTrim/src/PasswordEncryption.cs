/*
 * Encrypts a string under a password with Rijndael in CBC mode and PKCS7 padding, and reverses the
 * result. Encrypt draws a fresh 16-byte salt and a fresh 16-byte IV for every call. It derives a
 * 16-byte key from the password and salt with Rfc2898DeriveBytes, then returns Base64 of salt, IV
 * and ciphertext joined in that order. Decrypt splits that layout at byte offsets 16 and 32 and
 * derives the same key, so both methods must keep matching iteration counts, key lengths and
 * offsets.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

internal static class PasswordEncryption
{
    /// <summary>
    /// A 128-bit block is 16 bytes, which matches the 16-byte IV that both methods pass to the
    /// cipher.
    /// </summary>
    private const int BlockSizeBits = 128;
    /// <summary>
    /// Changing this changes every derived key, so text encrypted under the old count no longer
    /// decrypts.
    /// </summary>
    private const int DerivationIterations = 1000;

    internal static string Encrypt(string plainText, string password)
    {
        var salt = GenerateRandomBytes(16);
        var iv = GenerateRandomBytes(16);
        var plainBytes = Encoding.UTF8.GetBytes(plainText);
        using (var keyDerivation = new Rfc2898DeriveBytes(password, salt, DerivationIterations))
        {
            // Requesting 16 bytes gives a 128-bit key, and Decrypt must request the same length.
            var key = keyDerivation.GetBytes(16);
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.BlockSize = BlockSizeBits;
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                using (var encryptor = rijndael.CreateEncryptor(key, iv))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                            // Writes the last PKCS7-padded block; without it the memory stream
                            // would lack the final block, for example a 5-byte plaintext yields 16
                            // bytes of ciphertext and 48 bytes in all before Base64.
                            cryptoStream.FlushFinalBlock();
                            var result = salt.Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            return Convert.ToBase64String(result);
                        }
                    }
                }
            }
        }
    }

    internal static string Decrypt(string cipherText, string password)
    {
        var allBytes = Convert.FromBase64String(cipherText);
        var salt = allBytes.Take(16).ToArray();
        var iv = allBytes.Skip(16).Take(16).ToArray();
        // Everything after the salt and IV is ciphertext; input shorter than 32 bytes leaves this
        // empty.
        var cipherBytes = allBytes.Skip(32).Take(allBytes.Length - 32).ToArray();
        using (var keyDerivation = new Rfc2898DeriveBytes(password, salt, DerivationIterations))
        {
            var key = keyDerivation.GetBytes(16);
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.BlockSize = BlockSizeBits;
                rijndael.Mode = CipherMode.CBC;
                rijndael.Padding = PaddingMode.PKCS7;
                var decryptor = rijndael.CreateDecryptor(key, iv);
                try
                {
                    using (var memoryStream = new MemoryStream(cipherBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Padding only adds bytes, so a buffer the size of the ciphertext
                            // always fits the plaintext, and bytesRead trims off the padding
                            // length.
                            var plainBytes = new byte[cipherBytes.Length];
                            var bytesRead = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                            memoryStream.Close();
                            cryptoStream.Close();
                            return Encoding.UTF8.GetString(plainBytes, 0, bytesRead);
                        }
                    }
                }
                finally
                {
                    decryptor?.Dispose();
                }
            }
        }
    }

    private static byte[] GenerateRandomBytes(int length)
    {
        var bytes = new byte[length];
        using (var random = new RNGCryptoServiceProvider())
        {
            random.GetBytes(bytes);
        }

        return bytes;
    }
}
