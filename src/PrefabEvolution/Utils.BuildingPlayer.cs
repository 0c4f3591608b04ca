/*
 * Create returns default(T), which is null for the class types it accepts. IsBuildingPlayer always
 * returns false.
 */
using Gravity;
using Gravity.Platform.Android;
using UnityEngine;

namespace PrefabEvolution
{
    public static class Utils
    {

        public static T Create<T>() where T : class, new()
        {
            return default(T);
        }

        public static bool IsBuildingPlayer
        {
            get { return false; }
        }
    }
}
