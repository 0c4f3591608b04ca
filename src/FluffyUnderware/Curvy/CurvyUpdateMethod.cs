namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// Describes the Unity callback used for updating
    /// </summary>
    public enum CurvyUpdateMethod
    {
        /// <summary>
        /// Explicit values keep serialized choices stable when members are reordered.
        /// </summary>
        Update = 0,
        LateUpdate = 1,
        FixedUpdate = 2
    }
}
