using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Encrypts text with a pass phrase: AES with a key derived from the phrase and a random salt,
    /// salt and IV stored in front of the cipher text, all as base64.
    /// </summary>
    public static class StringCipher
    {
        private const int SaltSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            using var aes = Aes.Create();
            aes.Key = DeriveKey(passPhrase, salt);
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);

            using var stream = new MemoryStream();
            stream.Write(salt, 0, salt.Length);
            stream.Write(aes.IV, 0, aes.IV.Length);
            stream.Write(cipher, 0, cipher.Length);
            return Convert.ToBase64String(stream.ToArray());
        }

        /// <summary>
        /// Throws a CryptographicException when the phrase is not the one the text was encrypted
        /// with, or the text was not made by Encrypt.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            var ivSize = aes.BlockSize / 8;
            if (data.Length < SaltSize + ivSize)
            {
                throw new CryptographicException("The text is too short to hold a cipher.");
            }

            aes.Key = DeriveKey(passPhrase, data.AsSpan(0, SaltSize).ToArray());
            aes.IV = data.AsSpan(SaltSize, ivSize).ToArray();
            var plain = aes.DecryptCbc(data.AsSpan(SaltSize + ivSize), aes.IV);
            return Encoding.UTF8.GetString(plain);
        }

        private static byte[] DeriveKey(string passPhrase, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
        }
    }
}
