namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes one of the 3D up/right planes
    /// </summary>
	public enum CurvyPlane {
		/// <summary>
		/// Explicit values keep stored plane choices stable if members are reordered.
		/// </summary>
		XY = 0,
		XZ = 1,
		YZ = 2
	}
}
