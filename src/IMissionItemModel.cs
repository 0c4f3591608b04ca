/*
 * Mission row data: description, target and current values, progress, done and award flags,
 * rewards, navigation target and two settable commands.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using Gravity.ExcelSerializer;

public interface IMissionItemModel
{
    string ItemDesc { get; }

    /// <summary>
    /// Target and current values are long, so counts may exceed int range.
    /// </summary>
    long ItemValue { get; }

    long ItemCurrentValue { get; }

    /// <summary>
    /// 当前进度格式化显示文本.
    /// </summary>
    string CurrentProgressFormatDesc { get; }

    float Progress { get; }

    bool IsDone { get; }

    bool IsGetAward { get; }

    ObservableList<RewardItemModel> AwardList { get; }

    /// <summary>
    /// 跳转菜单名称.
    /// </summary>
    string GotoMenuName { get; }

    OpenPageType OpenPageName { get; }

    ICommand GoToTaskMenu { get; set; }

    ICommand GetAwardCommand { get; set; }

    CollectWayItemModel NestWayItem { get; }
}
