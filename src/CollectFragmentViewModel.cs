/*
 * Serves the popup that shows where a fragment item can be obtained, filling its bound icon, name
 * and list of collection ways from game data. Two paths lead to the same result: the client's
 * use-fragment error event and the public OpenCollectFragmentMessageBox call. Each looks up the
 * fragment by ID, rebuilds and sorts the way list, then opens the message box. The exit command
 * plays a click sound and closes the box.
 */
using UnityEngine;
using Gravity.DataBinding;

using Gravity.DravoRo;


/// <summary>
/// 获取碎片消息弹窗
/// </summary>
public class CollectFragmentViewModel : BindableMonoBehaviour
{
    private string BindName = "CollectFragmentViewModel";
    /// <summary>
    /// 客户端
    /// </summary>
    private Gravity.DravoRo.ClientService client;

    #region 绑定属性
    /// <summary>
    /// 获取碎片项列表
    /// </summary>
    private ObservableList<CollectWayItemModel> itemCollectList;
    /// <summary>
    /// 碎片图标名称
    /// </summary>
    private string iconName;
    /// <summary>
    /// 碎片名称
    /// </summary>
    private string fragmentName;
    /// <summary>
    /// 获取碎片项列表
    /// </summary>
    public ObservableList<CollectWayItemModel> ItemCollectList
    {
        get { return itemCollectList; }
        set { SetProperty(ref itemCollectList, value); }
    }
    /// <summary>
    /// 碎片图标名称
    /// </summary>
    public string IconName
    {
        get { return iconName; }
        set { SetProperty(ref iconName, value); }
    }
    /// <summary>
    /// 碎片名称
    /// </summary>
    public string FragmentName
    {
        get { return fragmentName; }
        set { SetProperty(ref fragmentName, value); }
    }
    #endregion

    #region 绑定命令
    /// <summary>
    /// 退出命令
    /// </summary>
    public ICommand ExitCommand { get; private set; }
    #endregion

    /// <summary>
    /// The list must exist before the binding source is registered and before the event can fire,
    /// because SetDataWithFragmentItemID clears and fills it.
    /// </summary>
    void Start()
    {
        itemCollectList = new ObservableList<CollectWayItemModel>();
        client = ClientService.Instance;

        ExitCommand = new RelayCommand(ExitCollectFragment);

        BindUtility.AddSource(this, BindName);

        client.NotifyUseFragmentErrorEvent += OnNotifyUseFragmentErrorEvent;
    }

    void OnDestroy()
    {
        // Client is only assigned in Start, so this check covers an object destroyed before Start
        // ran.
        if (client != null)
        {
            client.NotifyUseFragmentErrorEvent -= OnNotifyUseFragmentErrorEvent;
        }

        BindUtility.RemoveSource(this);
    }

    /// <summary>
    /// 退出获取碎片消息窗口
    /// </summary>
    private void ExitCollectFragment()
    {
        PlayExitAudio();
        MessageBoxManager.Instance.Close("CollectFragmentMessageBox", true);
    }

    /// <summary>
    /// 监听使用碎片时碎片不足通知事件
    /// </summary>
    /// <param name="fragmentID">碎片ID</param>
    /// <param name="amount">数量</param>
    private void OnNotifyUseFragmentErrorEvent(string fragmentID,int amount)
    {
        if (string.IsNullOrEmpty(fragmentID)) { return; }

        // The box is opened even when no fragment data is found, in which case it shows whatever
        // the previous load left in the bound fields.
        SetDataWithFragmentItemID(fragmentID);

        var eventArgs = new MessageBoxManager.MessageBoxArgs();
        MessageBoxManager.Instance.Open("CollectFragmentMessageBox", eventArgs);
    }

    /// <summary>
    /// 设置碎片数据
    /// </summary>
    /// <param name="itemID">碎片ID</param>
    private void SetDataWithFragmentItemID(string itemID)
    {
        FragmentItemData fragmentData = GameDataSet.Instance.GetFragmentItemData(itemID);
        if (fragmentData == null) { return; }

        // ItemCollectList and itemCollectList refer to the same list, so clearing through the
        // property and adding through the field act on one collection.
        ItemCollectList.Clear();
        IconName = fragmentData.IconName;
        FragmentName = fragmentData.Name;
        CollectWayItemModel item = null;
        foreach (var way in fragmentData.Ways)
        {
            item = new CollectWayItemModel(way);
            itemCollectList.Add(item);
        }

        // Ordering comes from CollectWayItemModel's own comparison, so the displayed order does
        // not depend on the order of fragmentData.Ways.
        itemCollectList.Sort();
    }

    /// <summary>
    /// 外部打开弹窗接口
    /// </summary>
    /// <param name="fragmentID">碎片ID</param>
    public void OpenCollectFragmentMessageBox(string fragmentID)
    {
        if (string.IsNullOrEmpty(fragmentID)) { return; }

        SetDataWithFragmentItemID(fragmentID);

        var eventArgs = new MessageBoxManager.MessageBoxArgs();
        MessageBoxManager.Instance.Open("CollectFragmentMessageBox", eventArgs);
    }

    /// <summary>
    /// 播放退出音效
    /// </summary>
    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
}
