using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Gravity.DravoRo
{
    /// <summary>
    /// The save files' format: the JSON text as UTF-8, encrypted with AES (CBC, a fresh random IV
    /// ahead of the data) under the project's own key, and an HMAC-SHA1 of 20 bytes over the
    /// encrypted data, which SaveHelper appends and checks.
    /// </summary>
    public class EncryptionService
    {
        private const int IVLength = 16;

        private readonly Aes codec;
        private readonly HMACSHA1 hmac;

        public EncryptionService()
        {
            this.codec = Aes.Create();
            this.codec.Key = SHA256.HashData(Encoding.UTF8.GetBytes("Gravity.DravoRo save data"));
            this.hmac = new HMACSHA1(SHA256.HashData(Encoding.UTF8.GetBytes("Gravity.DravoRo save signature")));
        }

        public byte[] EncodeString(string text)
        {
            byte[] iv = RandomNumberGenerator.GetBytes(IVLength);
            return iv.Concat(this.codec.EncryptCbc(Encoding.UTF8.GetBytes(text), iv)).ToArray();
        }

        public string DecodeString(byte[] data)
        {
            return Encoding.UTF8.GetString(this.codec.DecryptCbc(data.AsSpan(IVLength), data.AsSpan(0, IVLength)));
        }

        public byte[] GetHmac(byte[] data)
        {
            return this.hmac.ComputeHash(data);
        }

        /// <summary>
        /// Decrypts data of the legacy format with the codec's own key and IV.
        /// </summary>
        public static string DecryptString(byte[] data, SymmetricAlgorithm codec)
        {
            using (ICryptoTransform decryptor = codec.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
