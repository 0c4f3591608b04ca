// ScreenManager: the base of the screen manager a menu scene holds; it knows which one the loaded scene has.
using UnityEngine;

namespace Gravity.Octagon
{
    public class ScreenManager : MonoBehaviour
    {
        private static ScreenManager instance;

        /// <summary>
        /// The screen manager of the loaded scene; it tests false once that scene is unloaded.
        /// </summary>
        public static ScreenManager Instance
        {
            get { return instance; }
        }

        protected virtual void Awake()
        {
            instance = this;
        }
    }
}
