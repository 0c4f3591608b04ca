// Spline package stand-in: CGDataRequestParameter, a parameter of a slot data request; named by CGInterfaces.cs only.
namespace FluffyUnderware.Curvy.Generator
{
    public class CGDataRequestParameter
    {
    }
}
