/*
 * Holds the content of the "ItemInfoMessageBox" popup as bindable properties and opens the popup
 * through MessageBoxManager. Start builds ExitCommand and registers this object under
 * "ItemInfoViewModel". Each PopItemInfoMessageBox overload sets a different part of that state.
 * The reward-item and RectTransform overloads move itemTransform to the caller's position, the
 * offset overload sets the offsets, and the string overload fills the text and icons without
 * opening the box. Fields a call does not touch keep their earlier values.
 */
using UnityEngine;
using Gravity;
using Gravity.DataBinding;
using Gravity.DravoRo;
using Gravity.Diagnostics;

public class ItemInfoViewModel : BindableMonoBehaviour
{
    private const string bindName = "ItemInfoViewModel";

    /// <summary>
    /// 物品信息的RectTransform
    /// </summary>
    public RectTransform itemTransform;

    #region 绑定字段
    private string iconName;

    private string iconBGName;

    private string itemName;

    private string itemDesc;

    private bool isShowBG;

    private Vector2 itemOffsetMin;

    private Vector2 itemOffsetMax;
    #endregion

    #region 绑定属性
    public string IconName
    {
        set
        {
            this.SetProperty(ref this.iconName, value, "IconName");
        }
        get
        {
            return this.iconName;
        }
    }

    public string IconBGName
    {
        set
        {
            this.SetProperty(ref this.iconBGName, value, "IconBGName");
        }
        get
        {
            return this.iconBGName;
        }
    }

    public string ItemName
    {
        set
        {
            this.SetProperty(ref this.itemName, value, "ItemName");
        }
        get
        {
            return this.itemName;
        }
    }

    public string ItemDesc
    {
        set
        {
            this.SetProperty(ref this.itemDesc, value, "ItemDesc");
        }
        get
        {
            return this.itemDesc;
        }
    }

    public bool IsShowBG
    {
        set
        {
            this.SetProperty(ref this.isShowBG, value, "IsShowBG");
        }
        get
        {
            return this.isShowBG;
        }
    }

    public Vector2 ItemOffsetMin
    {
        set
        {
            this.SetProperty(ref this.itemOffsetMin, value, "ItemOffsetMin");
        }
        get
        {
            return this.itemOffsetMin;
        }
    }

    public Vector2 ItemOffsetMax
    {
        set
        {
            this.SetProperty(ref this.itemOffsetMax, value, "ItemOffsetMax");
        }
        get
        {
            return this.itemOffsetMax;
        }
    }
    #endregion

    #region 绑定命令
    public ICommand ExitCommand { get; private set; }

    #endregion

    #region Unity周期
    void Start()
    {
        // The command is assigned before the source is registered, so it is already set once
        // bindings can see this object.
        this.ExitCommand = new RelayCommand(this.ExitCurrentPanel);
        BindUtility.AddSource(this, ItemInfoViewModel.bindName);
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }
    #endregion

    private void ExitCurrentPanel()
    {
        MessageBoxManager.Instance.Close("ItemInfoMessageBox", true);
    }

    /// <summary>
    /// 外部函数，替换物品信息资讯框的内容
    /// </summary>
    /// <param name="item"></param>
    /// <param name="transform"></param>
    public void PopItemInfoMessageBox(RewardItemModel item, RectTransform transform)
    {
        // A null item returns before any property changes or the box opens.
        if (item == null) return;
        this.IconName = item.IconName;
        this.IsShowBG = item.CanUseGlowBg;
        this.IconBGName = item.IconBGName;
        this.ItemName = item.Name;
        this.ItemDesc = item.Desc;
        if (this.itemTransform != null)
        {
            // The parameter named transform hides the component's own transform, so this is the
            // caller's position. Only x and y are copied, and the Vector2 widens with z set to 0:
            // a caller at (120, 340, 5) puts itemTransform at (120, 340, 0).
            this.itemTransform.position = new Vector2(transform.position.x, transform.position.y);
        }

        MessageBoxManager.Instance.Open("ItemInfoMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    /// <summary>
    /// 外部函数，替换物品信息资讯框的内容
    /// </summary>
    public void PopItemInfoMessageBox(string iconName, string iconBGName, string name, string desc, bool isShowBG)
    {
        // Only updates the content; showing it takes one of the overloads that call Open.
        this.IconName = iconName;
        this.IconBGName = iconBGName;
        this.ItemName = name;
        this.ItemDesc = desc;
        this.IsShowBG = isShowBG;
    }

    public void PopItemInfoMessageBox(Vector2 offsetMin, Vector2 offsetMax)
    {
        // Offsets are set before Open, so the box appears with them.
        this.ItemOffsetMin = offsetMin;
        this.ItemOffsetMax = offsetMax;
        MessageBoxManager.Instance.Open("ItemInfoMessageBox", new MessageBoxManager.MessageBoxArgs());
    }

    public void PopItemInfoMessageBox(RectTransform transform)
    {
        // Moves the box without changing its content, which stays as the last call set it.
        if (this.itemTransform != null)
        {
            this.itemTransform.position = new Vector2(transform.position.x, transform.position.y);
        }
        MessageBoxManager.Instance.Open("ItemInfoMessageBox", new MessageBoxManager.MessageBoxArgs());
    }
}
