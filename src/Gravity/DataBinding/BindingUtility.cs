// BindingUtility: helpers the binders use to find their DataContext and to read a source path.
using UnityEngine;

namespace Gravity.DataBinding
{
    public static class BindingUtility
    {
        /// <summary>
        /// The nearest IDataContext on the transform or its parents; null when there is none.
        /// </summary>
        public static IDataContext FindDataContext(Transform transform)
        {
            while (transform != null)
            {
                var dataContext = transform.GetComponent<IDataContext>();
                if (dataContext != null)
                {
                    return dataContext;
                }
                transform = transform.parent;
            }
            return null;
        }

        public static void AddBinding(IBinding binding, Transform transform, out IDataContext dataContext)
        {
            dataContext = FindDataContext(transform);
            if (dataContext != null)
            {
                dataContext.AddBinding(binding);
            }
        }

        /// <summary>
        /// Does nothing when no binding was made or no DataContext was found.
        /// </summary>
        public static void RemoveBinding(IBinding binding, IDataContext dataContext)
        {
            if (binding != null && dataContext != null)
            {
                dataContext.RemoveBinding(binding);
            }
        }

        public static object GetPropertyValue(object source, string path)
        {
            return Utility.GetPropertyValue(source, path);
        }
    }
}
