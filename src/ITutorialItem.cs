using Gravity.DravoRo;
using Gravity.DataBinding;

public interface ITutorialItem
{
    /// <summary>
    /// ExtraConditionValue and CompleteFunction are write-only, so the item only receives them.
    /// </summary>
    ContentPosition ContentPosition { get; }

    /// <summary>
    /// Stage and Step use separate enums, and ConditionStage uses the [Flags]
    /// ConditionTutorialStage.
    /// </summary>
    GuideStageType Stage { get; }

    GuideStepType Step { get; }

    /// <summary>
    /// 当前值:记录大于该值才显示.
    /// </summary>
    int CurrentValue { get; }

    /// <summary>
    /// 是否启用引导.
    /// </summary>
    bool EnableTutorial { get; set; }

    /// <summary>
    /// 显示内容.
    /// </summary>
    string Content { get; set; }

    /// <summary>
    /// 额外条件参数.
    /// </summary>
    int ExtraConditionValue { set; }

    /// <summary>
    /// 是否为额外条件参数.
    /// </summary>
    bool IsSameExtraCondition(int value);

    /// <summary>
    /// 完成引导的条件.
    /// </summary>
    KPICompleteFunction CompleteFunction { set; }

    /// <summary>
    /// 是否为条件型引导.
    /// </summary>
    bool IsConditionTutorial { get; }

    /// <summary>
    /// 条件制引导阶段类型.
    /// </summary>
    ConditionTutorialStage ConditionStage { get; }

    /// <summary>
    /// 禁用引导视图显示.
    /// </summary>
    bool DisableView { get; }

    /// <summary>
    /// 启用高亮显示.
    /// </summary>
    bool EnableHightLight { get; set; }

    /// <summary>
    /// 是否使用透明遮罩层.只有当EnableHightLight == true时有效.
    /// </summary>
    bool UseTransparentMask { get; set; }

}
