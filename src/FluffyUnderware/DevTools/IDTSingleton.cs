/*
 * Singleton contract whose MergeDoubleLoaded hook receives a second, newly loaded instance.
 */
using UnityEngine;

namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Singleton interface!
    /// </summary>
    public interface IDTSingleton
    {
        void MergeDoubleLoaded(IDTSingleton newInstance);
    }
}
