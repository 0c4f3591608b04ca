/*
 * Contracts for generator modules. A resource collection is exposed as a count and a Component
 * array, and a loader creates and destroys components per module and context string. Request hooks
 * answer slot requests with CGData arrays, and path sources also report length and closure.
 */
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    public interface ICGResourceCollection
    {
        int Count { get; }
        Component[] ItemsArray { get; }
    }

    public interface ICGResourceLoader
    {
        Component Create(CGModule module, string context);
        void Destroy(CGModule module, Component obj, string context, bool kill);
    }

    public interface IExternalInput
    {
        bool SupportsIPE { get; }
    }

    public interface IOnRequestProcessing
    {
        CGData[] OnSlotDataRequest(CGModuleInputSlot requestedBy, CGModuleOutputSlot requestedSlot, params CGDataRequestParameter[] requests);
    }

    public interface IOnRequestPath : IOnRequestProcessing
    {
        float PathLength { get; }
        bool PathIsClosed { get; }
    }
}
