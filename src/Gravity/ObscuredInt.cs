/*
 * Keeps an int XORed with a random key and decodes it when it is converted back to int or printed.
 * The implicit conversion from int picks a fresh key for each assignment. For that reason Equals
 * falls back to comparing decoded values, and GetHashCode hashes the decoded int.
 */
using System;
using Newtonsoft.Json;

namespace Gravity
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        /// <summary>
        /// These two private fields are what Json.NET serializes, so the JSON holds the encoded
        /// value and key, not the plain int.
        /// </summary>
        [JsonProperty]
        private int value;

        [JsonProperty]
        private int key;

        ObscuredInt(int value, int key)
        {
            this.value = value;
            this.key = key;
        }

        private int InternalDecrypt()
        {
            int result = Decrypt(value, key);
            return result;
        }

        static public int Encrypt(int value, int key)
        {
            // Example: value 5 with key 6 is stored as 3, and Decrypt(3, 6) returns 5.
            return value ^ key;
        }

        static public int Decrypt(int value, int key)
        {
            return value ^ key;
        }

        static public int GetRandomKey()
        {
            return ObscuredTypeUtility.GetRandomKeyInt32();
        }

        public override string ToString()
        {
            return InternalDecrypt().ToString();
        }

        public bool Equals(ObscuredInt other)
        {
            // Equal storage and key return true at once.
            if (value == other.value && key == other.key)
                return true;

            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt)
                return Equals((ObscuredInt)obj);

            return false;
        }

        public override int GetHashCode()
        {
            return InternalDecrypt().GetHashCode();
        }

        public static implicit operator ObscuredInt(int value)
        {
            int key = ObscuredInt.GetRandomKey();
            ObscuredInt obscured = new ObscuredInt(ObscuredInt.Encrypt(value, key), key);
            return obscured;
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.InternalDecrypt();
        }
    }
}
