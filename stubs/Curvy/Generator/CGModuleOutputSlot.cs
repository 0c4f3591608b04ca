// Spline package stand-in: CGModuleOutputSlot, a generator module's output; named by CGInterfaces.cs only.
namespace FluffyUnderware.Curvy.Generator
{
    public class CGModuleOutputSlot
    {
    }
}
