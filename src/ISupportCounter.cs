/// <summary>
/// 支持反击的接口.
/// </summary>
public interface ISupportCounter
{
    IDamageable DamageInstance { get; }

    int CounterMaxCount { get; }

    /// <summary>
    /// 可接受反击输入的时长
    /// </summary>
    float CounterTimeSpan { get; }

    /// <summary>
    /// 是否已被反击.是否已经接受过反击操作.
    /// </summary>
    bool IsCountered { get; set; }

    void OnCounterStart();

    /// <summary>
    /// success reports whether the counter succeeded when the counter window ends.
    /// </summary>
    void OnCounterEnd(bool success);

    CounterInputType InputType { get; }
}
