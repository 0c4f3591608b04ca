/// <summary>
/// Per-frame animator updates, counter-hurt animation, coin explosion and a camera-rotation flag.
/// </summary>
public interface ICounterHurtSupport
{
    void UpdateAnimator(float deltaTime);

    void PlayCounterHurtAnimation();

    void DoCoinExplode();

    bool NeedRotateCamera { get; }
}
