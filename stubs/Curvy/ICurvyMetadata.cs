// Spline package stand-in: ICurvyMetadata, the mark of a component that carries data on a control point.
namespace FluffyUnderware.Curvy
{
    public interface ICurvyMetadata
    {
    }
}
