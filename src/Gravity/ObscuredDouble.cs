/*
 * Stores a double as its 64-bit pattern XORed with a per-instance random key, and yields the
 * number only when converted back. Assigning a double goes through the implicit operator, which
 * draws a new key and encrypts. Reading XORs with the same key and reinterprets the bits as a
 * double. Equality and hashing use the decoded value, so instances holding the same number under
 * different keys still match.
 */
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System;

namespace Gravity
{
    [Serializable]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        /// <summary>
        /// Both fields sit at offset 0, so writing DoubleValue and reading LongValue reinterprets
        /// the same eight bytes without any arithmetic conversion.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DoubleLongUnion
        {
            [FieldOffset(0)]
            [JsonIgnore]
            public double DoubleValue;

            [FieldOffset(0)]
            public long LongValue;
        }

        /// <summary>
        /// Json.NET writes the private encoded union and key; DoubleValue is ignored, so only the
        /// union's LongValue appears.
        /// </summary>
        [JsonProperty]
        private DoubleLongUnion value;

        [JsonProperty]
        private long key;

        private ObscuredDouble(long value, long key)
        {
            this.value = new DoubleLongUnion { LongValue = value };
            this.key = key;
        }

        private double InternalDecrypt()
        {
            double result = Decrypt(value.LongValue, key);
            return result;
        }

        /// <summary>
        /// Encrypt specified value with key.
        /// </summary>
        static public long Encrypt(double value, long key)
        {
            DoubleLongUnion u = new DoubleLongUnion { DoubleValue = value };
            return u.LongValue ^ key;
        }

        /// <summary>
        /// Decrypt specified value with key.
        /// </summary>
        static public double Decrypt(long value, long key)
        {
            DoubleLongUnion u = new DoubleLongUnion { LongValue = value ^ key };
            return u.DoubleValue;
        }

        static public long GetRandomKey()
        {
            return ObscuredTypeUtility.GetRandomKeyInt64();
        }

        public override string ToString()
        {
            return InternalDecrypt().ToString();
        }

        public bool Equals(ObscuredDouble other)
        {
            // Identical stored bits and keys return true without decoding.
            if (value.LongValue == other.value.LongValue && key == other.key)
                return true;

            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredDouble)
                return Equals((ObscuredDouble)obj);

            return false;
        }

        public override int GetHashCode()
        {
            return InternalDecrypt().GetHashCode();
        }

        public static implicit operator ObscuredDouble(double value)
        {
            // Because each conversion draws a fresh key, the same double stored twice usually ends
            // up with different bits.
            long key = ObscuredDouble.GetRandomKey();
            ObscuredDouble obscured = new ObscuredDouble(ObscuredDouble.Encrypt(value, key), key);
            return obscured;
        }

        public static implicit operator double(ObscuredDouble value)
        {
            return value.InternalDecrypt();
        }
    }
}
