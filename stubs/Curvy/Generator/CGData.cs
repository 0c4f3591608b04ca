// Spline package stand-in: CGData, the data a generator slot hands on; named by CGInterfaces.cs only.
namespace FluffyUnderware.Curvy.Generator
{
    public class CGData
    {
    }
}
