/// <summary>
/// 效果可合并的.
/// </summary>
public interface IEffectCombinable
{
    /// <summary>
    /// 组合效果.
    /// </summary>
    bool CombineEffect(BaseEffect other);
}
