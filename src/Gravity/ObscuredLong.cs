using System;
using Newtonsoft.Json;

namespace Gravity
{
    /// <summary>
    /// A long kept in memory XORed with a random key, as ObscuredInt does for an int (PlayerMessage
    /// keeps gold and diamonds in it).
    /// </summary>
    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        /// <summary>
        /// value holds the number XORed with key, never the plain number.
        /// </summary>
        [JsonProperty]
        private long value;

        [JsonProperty]
        private long key;

        ObscuredLong(long value, long key)
        {
            this.value = value;
            this.key = key;
        }

        private long InternalDecrypt()
        {
            long result = Decrypt(value, key);
            return result;
        }

        /// <summary>
        /// Encrypt and Decrypt are both XOR, so either one undoes the other. For example, 5 ^ 3 = 6
        /// and 6 ^ 3 = 5.
        /// </summary>
        static public long Encrypt(long value, long key)
        {
            return value ^ key;
        }

        static public long Decrypt(long value, long key)
        {
            return value ^ key;
        }

        static public long GetRandomKey()
        {
            return ObscuredTypeUtility.GetRandomKeyInt64();
        }

        public override string ToString()
        {
            return InternalDecrypt().ToString();
        }

        /// <summary>
        /// The same long under two keys is stored differently, so a mismatch in bits falls back to
        /// comparing the decrypted values.
        /// </summary>
        public bool Equals(ObscuredLong other)
        {
            if (value == other.value && key == other.key)
                return true;

            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredLong)
                return Equals((ObscuredLong)obj);

            return false;
        }

        /// <summary>
        /// Based on the decrypted long, so equal values give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return InternalDecrypt().GetHashCode();
        }

        /// <summary>
        /// Each conversion picks a new random key.
        /// </summary>
        public static implicit operator ObscuredLong(long value)
        {
            long key = ObscuredLong.GetRandomKey();
            ObscuredLong obscured = new ObscuredLong(ObscuredLong.Encrypt(value, key), key);
            return obscured;
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.InternalDecrypt();
        }
    }
}
