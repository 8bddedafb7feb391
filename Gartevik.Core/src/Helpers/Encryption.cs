/*
 * Encrypts strings into a Base64 token and reverses the process with the same passphrase. Encrypt
 * draws a fresh 16-byte salt and IV, derives a 16-byte key from the passphrase with PBKDF2
 * (Rfc2898DeriveBytes), and encrypts the UTF-8 bytes with Rijndael in CBC mode with PKCS7 padding.
 * It emits salt, IV and ciphertext in that order, and Decrypt depends on that exact layout, so
 * both methods must share Keysize, the iteration count and the cipher settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Gartevik.Core.Helpers
{
    public static class Encryption
    {
        /// <summary>
        /// Serves as the cipher block size and the derived key length in bits; Keysize / 8 = 16
        /// bytes is also the salt and IV length that Decrypt slices off the front.
        /// </summary>
        private const int Keysize = 128;
        /// <summary>
        /// Decrypt re-derives the key with this count, so changing it makes every earlier token
        /// undecryptable.
        /// </summary>
        private const int DerivationIterations = 1000;
        public const string DefaultEncryptionKey = "YOUR_DEFAULT_ENCRYPTION_KEY";

        public static string Encrypt(string plainText, string key)
        {
            // A new salt and IV on every call means encrypting the same text twice yields
            // different tokens.
            var saltBytes = Generate128BitsOfRandomEntropy();
            var ivBytes = Generate128BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (var password = new Rfc2898DeriveBytes(key, saltBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivBytes))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // Pushes out the final padded block before the stream is read.
                                // Example: 5 plaintext bytes pad to 16, so the token is 16 + 16 +
                                // 16 = 48 bytes, which is 64 Base64 characters.
                                cryptoStream.FlushFinalBlock();
                                var cipherTextBytes = saltBytes;
                                cipherTextBytes = cipherTextBytes.Concat(ivBytes).ToArray();
                                cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        public static string Decrypt(string cipherText, string key)
        {
            // Malformed Base64 throws FormatException here, and input shorter than 32 bytes leaves
            // the salt or IV under 16 bytes.
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
            var saltBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
            var ivBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2)
                    .Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
            using (var password = new Rfc2898DeriveBytes(key, saltBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivBytes))
                    {
                        using (var memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // PKCS7 plaintext is never longer than its ciphertext, so this
                                // buffer is large enough. The loop keeps reading because one Read
                                // may return fewer bytes than remain, and only decryptedByteCount
                                // bytes are decoded.
                                var plainTextBytes = new byte[cipherTextBytes.Length];
                                var decryptedByteCount = 0;
                                int bytesRead;
                                while ((bytesRead = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                                    decryptedByteCount += bytesRead;
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        private static byte[] Generate128BitsOfRandomEntropy()
        {
            var randomBytes = new byte[16];
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }
    }
}
