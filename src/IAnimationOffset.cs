/// <summary>
/// Implementers accept a single float offset to apply to their animation.
/// </summary>
public interface IAnimationOffset
{
    void SetAnimationOffset(float offset);
}
