// Spline package stand-in: the namespace FluffyUnderware.DevTools.Extensions, which the game imports
// without calling any member of it.
namespace FluffyUnderware.DevTools.Extensions
{
}
