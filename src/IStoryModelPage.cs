/*
 * Paged story state: page, node, child count, background prefab, page scrolling and a roll-done
 * event.
 */
using UnityEngine.Events;

public interface IStoryModelPage
{
    int CurrentPage { get; set; }

    int CurrentNode { get; set; }

    int ContentChildCount { get; set; }

    string BgPrefabName { get; set; }

    /// <summary>
    /// 滚动完毕事件.
    /// </summary>
    UnityEvent RollDoneEvent { get; }

    void ScrollPage();
}
