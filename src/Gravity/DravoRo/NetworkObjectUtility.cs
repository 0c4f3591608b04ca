/*
 * Produces random 32-bit keys that are positive and nonzero. One overload also avoids any key
 * already in a given collection. Both draw from Utility.GenerateRandomInt32 and clear the sign
 * bit, and they retry up to a fixed count before throwing.
 */
using System.Collections.Generic;
using System.Linq;

namespace Gravity.DravoRo
{
    public static class NetworkObjectUtility
    {
        /// <summary>
        /// Caps the retry loop: after ten draws that were all zero or already taken, key generation
        /// throws instead of looping forever.
        /// </summary>
        private const int UniqueKeyMaxIterationCount = 10;

        public static int GenerateKey(ICollection<int> keys)
        {
            int id;

            int counter = 0;
            do
            {
                if (counter >= UniqueKeyMaxIterationCount)
                {
                    throw new System.ApplicationException("Key generation failed");
                }
                // Masking with 0x7FFFFFFF clears the sign bit, so a raw -1 (0xFFFFFFFF) becomes
                // 2147483647 and every draw lies in 0..int.MaxValue; zero is then rejected by the
                // loop condition.
                id = Utility.GenerateRandomInt32() & 0x7FFFFFFF;
                ++counter;
            }
            while (keys.Contains(id) || id == 0);

            return id;
        }

        public static int GenerateKey()
        {
            int id;
            int counter = 0;
            do
            {
                if (counter >= UniqueKeyMaxIterationCount)
                {
                    throw new System.ApplicationException("Key generation failed");
                }
                id = Utility.GenerateRandomInt32() & 0x7FFFFFFF;
                ++counter;
            }
            while (id == 0);
            return id;
        }
    }
}
