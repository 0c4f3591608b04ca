// Spline package stand-in: CGModuleInputSlot, a generator module's input; named by CGInterfaces.cs only.
namespace FluffyUnderware.Curvy.Generator
{
    public class CGModuleInputSlot
    {
    }
}
