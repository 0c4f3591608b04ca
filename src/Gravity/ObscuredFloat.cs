/*
 * Keeps a float as its 32-bit pattern XORed with a random Int32 key, and gives the value back only
 * through the implicit conversion or ToString. The FloatIntUnion overlays float and int, so
 * encryption is a bit reinterpretation plus an XOR and decryption is the reverse. Equals first
 * compares raw storage and key, then falls back to comparing decoded floats. GetHashCode hashes
 * the decoded float so that it agrees with that fallback.
 */
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System;

namespace Gravity
{
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        /// <summary>
        /// Overlapping fields at offset 0 let the float's four bytes be read as an int with no
        /// numeric conversion.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct FloatIntUnion
        {
            [FieldOffset(0)]
            [JsonIgnore]
            public float FloatValue;

            [FieldOffset(0)]
            public int IntValue;
        }

        [JsonProperty]
        private FloatIntUnion value;

        [JsonProperty]
        private int key;

        private ObscuredFloat(int value, int key)
        {
            this.value = new FloatIntUnion { IntValue = value };
            this.key = key;
        }

        private float InternalDecrypt()
        {
            float result = Decrypt(value.IntValue, key);
            return result;
        }

        /// <summary>
        /// Encrypt specified value with key.
        /// </summary>
        static public int Encrypt(float value, int key)
        {
            FloatIntUnion u = new FloatIntUnion { FloatValue = value };
            // Example: 1.0f has the bits 0x3F800000; with key 0x0F000000 the stored int is
            // 0x30800000.
            return u.IntValue ^ key;
        }

        /// <summary>
        /// Decrypt specified value with key.
        /// </summary>
        static public float Decrypt(int value, int key)
        {
            // XOR undoes itself, so 0x30800000 ^ 0x0F000000 gives back 0x3F800000, which reads as
            // 1.0f.
            FloatIntUnion u = new FloatIntUnion { IntValue = value ^ key };
            return u.FloatValue;
        }

        static public int GetRandomKey()
        {
            return ObscuredTypeUtility.GetRandomKeyInt32();
        }

        public override string ToString()
        {
            return InternalDecrypt().ToString();
        }

        public bool Equals(ObscuredFloat other)
        {
            if (value.IntValue == other.value.IntValue && key == other.key)
                return true;

            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredFloat)
                return Equals((ObscuredFloat)obj);

            return false;
        }

        public override int GetHashCode()
        {
            return InternalDecrypt().GetHashCode();
        }

        public static implicit operator ObscuredFloat(float value)
        {
            int key = ObscuredFloat.GetRandomKey();
            ObscuredFloat obscured = new ObscuredFloat(ObscuredFloat.Encrypt(value, key), key);
            return obscured;
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.InternalDecrypt();
        }
    }
}
