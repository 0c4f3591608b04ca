/// <summary>
/// 粒子用户.
/// </summary>
public interface IParticleUser
{
    /// <summary>
    /// The only member, called with no arguments.
    /// </summary>
    void RecycleParticle();
}
