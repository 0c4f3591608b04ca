/// <summary>
/// 任务基础接口
/// </summary>
public interface ITask
{
    /// <summary>
    /// Progress and IsDone are read-only, and StartTask begins the work.
    /// </summary>
    float Progress { get; }

    bool IsDone { get; }

    void StartTask();
}
