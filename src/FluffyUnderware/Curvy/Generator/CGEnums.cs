/*
 * Option sets for generator modules with fixed numeric values. CGYesNoAuto has Yes = 0, so an
 * unset field of that type reads as Yes, not Auto.
 */
namespace FluffyUnderware.Curvy.Generator
{
    public enum CGColliderEnum
    {
        None = 0,
        Mesh = 1,
        Box = 2,
        Sphere = 3
    }

    public enum CGKeepAspectMode
    {
        Off = 0,
        ScaleU = 1,
        ScaleV = 2
    }

    public enum CGReferenceMode
    {
        Source = 0,
        Self = 1
    }

    public enum CGUVEnum
    {
        U = 0,
        V = 1
    }

    public enum CGYesNoAuto
    {
        Yes = 0,
        No = 1,
        Auto = 2
    }
}
