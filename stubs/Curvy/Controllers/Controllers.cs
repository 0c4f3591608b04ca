// Spline package stand-in: the namespace FluffyUnderware.Curvy.Controllers, which the game imports
// without calling any type of it.
namespace FluffyUnderware.Curvy.Controllers
{
}
