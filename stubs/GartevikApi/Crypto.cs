// Stand-in for the Gartevik app's REST backend (not available here): the wire encoding of PINs and OTP codes.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GartevikApi
{
    /// <summary>
    /// Undoes the app's Encryption.Encrypt: Base64 of salt (16 bytes), IV (16 bytes) and the
    /// AES-128-CBC/PKCS7 ciphertext, the key derived with PBKDF2 (SHA-1, 1000 rounds) from the pass
    /// phrase and the salt. The output is random per call, so only decrypted values are compared.
    /// </summary>
    public static class Crypto
    {
        /// <summary>The login PIN, the sign-up PIN (which the app then logs in with) and the OTP code use these keys.</summary>
        public const string LoginKey = "ENCRYPTION_KEY_PLACEHOLDER";
        public const string SignUpKey = "YOUR-ENCRYPTION-KEY";
        public const string OtpKey = "OTP_ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>Returns null when the text is not a ciphertext made with this key.</summary>
        public static string Decrypt(string cipherText, string key)
        {
            try
            {
                var all = Convert.FromBase64String(cipherText ?? "");
                if (all.Length < 48) { return null; }
                var salt = all.Take(16).ToArray();
                var iv = all.Skip(16).Take(16).ToArray();
                var keyBytes = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key), salt, 1000, HashAlgorithmName.SHA1, 16);
                using (var aes = Aes.Create())
                {
                    aes.Key = keyBytes;
                    return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(32), iv, PaddingMode.PKCS7));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>A PIN may come under the login key or, right after sign-up, under the sign-up key.</summary>
        public static bool PinMatches(string cipherText, string pin) =>
            pin != null && (Decrypt(cipherText, LoginKey) == pin || Decrypt(cipherText, SignUpKey) == pin);

        /// <summary>A wrong key now and then still yields valid padding, so only printable text counts.</summary>
        public static string DecryptPin(string cipherText) =>
            new[] { SignUpKey, LoginKey }.Select(k => Decrypt(cipherText, k))
                .FirstOrDefault(p => !string.IsNullOrEmpty(p) && p.All(ch => !char.IsControl(ch) && ch != '\uFFFD'));
    }
}
