/*
 * Two numbered modes choosing individual or grouped cloning for path builders.
 */
namespace FluffyUnderware.Curvy.Legacy
{
    public enum SplinePathCloneBuilderMode
    {
        CloneIndividual = 0,
        CloneGroup = 1
    }
}
