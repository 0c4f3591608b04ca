// Spline package stand-in: CGModule, a module of the mesh generator; named by
// src/FluffyUnderware/Curvy/Generator/CGInterfaces.cs only.
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    public class CGModule : MonoBehaviour
    {
    }
}
