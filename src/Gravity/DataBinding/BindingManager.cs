// BindingManager: the scene's register of named binding sources (the view models and shared models).
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.DataBinding
{
    public class BindingManager : MonoBehaviour
    {
        private static BindingManager instance;

        /// <summary>
        /// The manager of the loaded scene; null when the scene has none.
        /// </summary>
        public static BindingManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<BindingManager>();
                }
                return instance;
            }
        }

        private Dictionary<string, object> sources = new Dictionary<string, object>();

        /// <summary>
        /// A source added under a name already used replaces the one registered before.
        /// </summary>
        public void AddSource(object source, string name)
        {
            sources[name] = source;
        }

        /// <summary>
        /// Removes the source under every name it was added with.
        /// </summary>
        public void RemoveSource(object source)
        {
            var names = new List<string>();
            foreach (var pair in sources)
            {
                if (pair.Value == source)
                {
                    names.Add(pair.Key);
                }
            }
            foreach (var name in names)
            {
                sources.Remove(name);
            }
        }

        public object GetSource(string name)
        {
            object source;
            sources.TryGetValue(name, out source);
            return source;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
