/// <summary>
/// 答案状态.
/// </summary>
public enum AnswerState
{
    /// <summary>
    /// None is 0, the value of an unset answer.
    /// </summary>
    None,

    Error,

    Correct
}
