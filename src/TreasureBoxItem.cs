/*
 * A bindable view model for one treasure box. Its name, icon, opened flag and click command are
 * properties whose setters go through SetProperty so bound views can react to changes, and the box
 * holds no logic of its own.
 */
using UnityEngine;
using Gravity.DataBinding;
using System.Timers;

/// <summary>
/// 宝箱物品
/// </summary>
public class TreasureBoxItem:BindableObject
{
    #region private params
    //宝箱的名字,播放时需要
    private string name;
    //宝箱的图片
    private string icon;
    //宝箱是否被打开
    private bool isOpened;
    //点击物品事件
    private ICommand clickBoxItem;
    #endregion

    #region 界面绑定数据
    /// <summary>
    /// 宝箱名字
    /// </summary>
    [Bindable]
    public string Name
    {
        get { return name; }
        set { SetProperty(ref name, value); }
    }

    /// <summary>
    /// 宝箱图片
    /// </summary>
    [Bindable]
    public string Icon
    {
        get { return icon; }
        set { SetProperty(ref icon, value); }
    }

    /// <summary>
    /// 点击物品事件
    /// </summary>
    [Bindable]
    public ICommand ClickBoxItem
    {
        get { return clickBoxItem; }
        set { SetProperty(ref clickBoxItem, value); }
    }

    /// <summary>
    /// 宝箱是否已经打开
    /// </summary>
    [Bindable]
    public bool IsOpened
    {
        get { return isOpened; }
        // Nothing in this class sets the flag itself; the opened state comes only from whoever
        // holds the box.
        set { SetProperty(ref isOpened, value); }
    }
    #endregion
}
