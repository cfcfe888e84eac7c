using System;
using System.IO;
using System.Security.Cryptography;

namespace RenroVik {

    /// <summary>
    /// Encrypts the program's data files with AES under a key fixed in the program. The random IV
    /// is written in front of the cipher text.
    /// </summary>
    public static class BCCypher {

        private static readonly byte[] KEY = new Rfc2898DeriveBytes("RenroVik.DataFiles", new byte[] { 82, 86, 105, 107, 45, 75, 101, 121 }, 1000).GetBytes(32);

        /// <summary>
        /// Returns null when the data cannot be encrypted.
        /// </summary>
        public static byte[] Encrypt(byte[] data) {
            try {
                using (Aes aes = Aes.Create()) {
                    aes.Key = KEY;
                    aes.GenerateIV();
                    using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
                        byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                        byte[] result = new byte[aes.IV.Length + cipher.Length];
                        Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                        Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                        return result;
                    }
                }
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Throws when the data was not written by Encrypt.
        /// </summary>
        public static byte[] Decrypt(byte[] data) {
            using (Aes aes = Aes.Create()) {
                int ivLength = aes.BlockSize / 8;
                if (data.Length <= ivLength) {
                    throw new CryptographicException("The data file is too short to be read.");
                }
                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                aes.Key = KEY;
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor()) {
                    return decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                }
            }
        }
    }
}
