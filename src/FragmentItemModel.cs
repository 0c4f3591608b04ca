/*
 * Presents one fragment item for binding by combining its static FragmentItemData with a live
 * FragmentItem message that carries the held count. The base model starts with an empty message.
 * SetFragmentItemMsg swaps in a real one and moves the change listener across, so count changes
 * are re-raised and reported to BagManager. EvolveFragmentItemModel adds a needed count and a
 * coloured have/need label. PetFoodItemModel adds a per-item selection counter with add and
 * decrease commands, guarded by an optional ISelectCondition, a lock and the held count.
 */
using System.Linq;
using System;
using Gravity.DataBinding;
using Gravity.DravoRo;

/// <summary>
/// 碎片view类
/// </summary>
public class FragmentItemModel : BindableObject, IBagItemCollect, IItem
{
        public const string IconFramebg = "icon_bg";

        /// <summary>
        /// 碎片物品数据
        /// </summary>
        protected FragmentItemData nestFragmentItemData;

        /// <summary>
        /// 碎片物品消息
        /// </summary>
        private FragmentItem nestFragmentMsg;
        private ICommand gotoCommand;
        private ICommand clickCommand;
        //点击图标的命令
        private ICommand clickIconCommand;
        //显示物品详情的命令
        private ICommand showRewardDetailCommand;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fragmentItemData">碎片物品数据</param>
        public FragmentItemModel(FragmentItemData fragmentItemData)
        {
            this.nestFragmentItemData = fragmentItemData;
            // An empty message gives Count and FragmentCount something to read before
            // SetFragmentItemMsg is called.
            this.nestFragmentMsg = new FragmentItem();
            // The detail command is created here and again in SetFragmentItemMsg, each time bound
            // to ClickIconAction.
            ShowRewardDetailCommand = new RelayCommand(ClickIconAction);
        }

        /// <summary>
        /// 本物体信息
        /// </summary>
        public FragmentItem NestFragmentMsg
        {
            get
            {
                return nestFragmentMsg;
            }
        }

        /// <summary>
        /// 显示图片的名字
        /// </summary>
        public string IconName
        {
            get
            {
                return this.nestFragmentItemData.IconName;
            }
        }

        /// <summary>
        /// 背景图的名字
        /// </summary>
        public string IconBgName
        {
            get
            {
                return this.nestFragmentItemData.IconBGName;
            }

        }

        /// <summary>
        /// 碎片数量
        /// </summary>
        public int FragmentCount
        {
            get
            {
                // FragmentCount and Count both read the same message count, and both names are
                // re-raised together whenever it changes.
                return this.nestFragmentMsg.Count; 
            }
        }

        public ItemType ItemType
        {
            get
            {
                return ItemType.Fragment;
            }
        }

        public string ItemID
        {
            get
            {
                return this.nestFragmentItemData.ItemID; 
            }
        }

        public string Name
        {
            get
            {
                return this.nestFragmentItemData.Name; 
            }
        }

        public string Desc
        {
            get
            {
                return this.nestFragmentItemData.Description; 
            }
        }

        public string BagDesc
        {
            get
            {
                return this.nestFragmentItemData.BagDesc; 
            }
        }

        public int Count
        {
            get
            {
                return this.nestFragmentMsg.Count;
            }
        }

        public bool IsUseGradeIcon
        {
            get 
            {
                return false;
            }
        }

        public string GradeImageName
        {
            get
            {
                return string.Empty;
            }
        }

        public string GradeIconName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 整个框的名字
        /// </summary>
        public string FrameBgName
        {
            get
            {
                // Pet fragments use the diban-3 frame; every other fragment type uses diban-2.
                if (this.nestFragmentItemData.Type == FragmentType.Pet) 
                {
                    return "diban-3";
                }
                return "diban-2"; 
            }
        }
        public int SellPrices
        {
            get
            {
                //获得出售价格
                return nestFragmentItemData.SellPrice;
            }
        }

        /// <summary>
        /// GotoCommand, ClickCommand and ClickIconCommand are stored without raising a change
        /// notice, unlike ShowRewardDetailCommand, so bindings see them only if they read after
        /// assignment.
        /// </summary>
        public ICommand GotoCommand
        {
            get
            {
                return this.gotoCommand;
            }
            set
            {
                this.gotoCommand = value;
            }
        }

        public ICommand ClickCommand
        {
            get
            {
                return this.clickCommand;
            }
            set
            {
                this.clickCommand = value;
            }
        }

        public ICommand ClickIconCommand
        {
            get
            {
                return this.clickIconCommand;
            }
            set
            {
                this.clickIconCommand = value; 
            }
        }

        public ICommand ShowRewardDetailCommand
        {
            get
            {
                return this.showRewardDetailCommand;
            }
            set
            {
                this.SetProperty(ref this.showRewardDetailCommand, value, "ShowRewardDetailCommand"); 
            }
        }

        /// <summary>
        /// 设置碎片物品的信息
        /// </summary>
        /// <param name="msg">碎片消息</param>
        public void SetFragmentItemMsg(FragmentItem msg)
        {
            // A null message is ignored, and the current one stays attached.
            if (msg == null)
            {
                return;
            }
            // The listener must come off the old message before the swap; otherwise the old
            // message's changes would keep raising this model's notices.
            nestFragmentMsg.PropertyChanged -= nestFragmentMsg_PropertyChanged;
            nestFragmentMsg = null;
            nestFragmentMsg = msg;
            nestFragmentMsg.PropertyChanged += nestFragmentMsg_PropertyChanged;
            // The counts are re-raised because the new message may hold a different count.
            NotifyPropertyChanged("FragmentCount");
            NotifyPropertyChanged("Count");
            ShowRewardDetailCommand = new RelayCommand(ClickIconAction);
        }

        public void ResetFragmentItemMsg()
        {
            // Detaches from the current message and replaces it with an empty one without raising
            // FragmentCount or Count, so bindings keep the old count until something else
            // refreshes them.
            if (nestFragmentMsg != null)
            {
                nestFragmentMsg.PropertyChanged -= nestFragmentMsg_PropertyChanged;
                nestFragmentMsg = null;
                nestFragmentMsg = new FragmentItem();
            }
        }

        /// <summary>
        /// 碎片的消息改变时候
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        private void nestFragmentMsg_PropertyChanged(object obj, string propertyName)
        {
            // A change to either InstanceID or Count re-raises both count properties. It also
            // reports the item ID to BagManager through FragmentEventInvoke when a bag manager
            // exists.
            if (propertyName == "InstanceID" ||
                propertyName == "Count")
            {
                NotifyPropertyChanged("FragmentCount");
                NotifyPropertyChanged("Count");
                if (BagManager.Instance != null)
                {
                    BagManager.Instance.FragmentEventInvoke(this.nestFragmentItemData.ItemID);   
                }
            }
        }

        /// <summary>
        /// 显示物品详情
        /// </summary>
        private void ClickIconAction()
        { 
            // The pet flag passed to the pop-up comes from the fragment type, using the same test
            // as FrameBgName.
            bool isPet = false;
            if (this.nestFragmentItemData.Type == FragmentType.Pet)
            { 
                isPet = true;
            }
            //点击图标显示物品详情
            InstanceManager.Instance.itemInfoViewModel.PopItemInfoMessageBox(this.IconName, this.IconBgName, this.Name, this.Desc, isPet);
        }
}

/// <summary>
/// 进化碎片item
/// </summary>
public class EvolveFragmentItemModel : FragmentItemModel
{
    private int needCount;
    /// <summary>
    /// Stores how many fragments are needed; it is set at construction and can change later through
    /// NeedCount.
    /// </summary>
    public EvolveFragmentItemModel(FragmentItemData itemData, int p_needCount) : base(itemData)
    {
        this.needCount = p_needCount;
    }

    public int NeedCount
    { 
        get
        {
            return this.needCount;
        }
        set
        {
            this.SetProperty(ref this.needCount, value, "NeedCount");
        }
    }

    public string PriceDescription
    { 
        get
        {
            // Red when fewer fragments are held than needed, otherwise green. Holding 2 of 5 gives
            // "<color=red>2</color>/5", and holding 5 of 5 gives the green form.
            if (this.NeedCount > this.Count)
	        {
                return string.Format("<color=red>{0}</color>/{1}", this.FragmentCount, this.NeedCount);
	        }
            return string.Format("<color=green>{0}</color>/{1}", this.FragmentCount, this.NeedCount); 
        }
     }
}

/// <summary>
/// 宠物食物item
/// </summary>
public class PetFoodItemModel : FragmentItemModel
{
    private int currentSelectCount;
    private bool isLock;
	private bool itemIsMaxLevel;
	private bool isPetMaxLevel;
    /// <summary>
    /// The trigger objects are created up front, so SelectedSuccessEvent can be fired without a
    /// null check.
    /// </summary>
    private AnimatorTrigger fxEvent = new AnimatorTrigger();
    private AnimatorTrigger selectedSuccessEvent = new AnimatorTrigger();
    /// <summary>
    /// Optional; when it is null, AddCount skips the CheckIsOwn and CheckCanSelect tests.
    /// </summary>
    private ISelectCondition selectCondition;

    public PetFoodItemModel(FragmentItemData data, ISelectCondition conditionOwner)
        : base(data)
    {
        this.nestFragmentItemData = data;
        // Both commands are created once per model, and their actions read the live Count and
        // selection when they run.
        this.AddCountCommand = new RelayCommand(this.AddCount);
        this.DecreaseCountCommand = new RelayCommand(this.DecreaseCount);
        this.selectCondition = conditionOwner;
    }

    public AnimatorTrigger FxEvent
    { 
        get
        {
            return this.fxEvent;
        }
        set
        {
            this.SetProperty(ref this.fxEvent, value, "FxEvent");
        }
    }

    public bool IsLock
    { 
        get
        {
            return this.isLock;
        }
        set
        {
            this.SetProperty(ref this.isLock, value, "IsLock");
        }
    }

	public bool ItemIsMaxLevel
	{ 
		get
		{
			return currentSelectCount > 0;
		}
	}

	public bool IsAddState
	{ 
		get
		{
			// True once the selection has reached the held count, for example Count 2 with 2
			// selected, after which AddCount can no longer raise the selection.
			return this.CurrentSelectCount >= this.Count;
		}
	}

    public int CurrentSelectCount
    { 
        get
        {
            return this.currentSelectCount;
        }
        set
        {
            // The dependent notices and the success trigger fire only when SetProperty reports a
            // change.
            if (this.SetProperty(ref this.currentSelectCount, value, "CurrentSelectCount"))
	        {
                NotifyPropertyChanged("DisableMask");
				NotifyPropertyChanged("ItemIsMaxLevel");
                // The success trigger fires on every reported change that leaves the selection
                // above zero, including a decrease from 3 to 2, but not a drop to 0.
                if (this.DisableMask)
                {
                    this.selectedSuccessEvent.SetTrigger();
                }
	        }  
        }
    }

    public bool DisableMask
    {
        get
        {
            return this.CurrentSelectCount > 0;
        }
    }

    public ExpProvideData ExpData
    { 
        get
        {
            return this.nestFragmentItemData.ExpProvideData;
        }
    }

    public AnimatorTrigger SelectedSuccessEvent
    {
        get
        {
            return this.selectedSuccessEvent;
        }
        set
        {
            this.SetProperty(ref this.selectedSuccessEvent, value, "SelectedSuccessEvent");
        }
    }

    public ICommand AddCountCommand
    { 
        get;
        private set;
    }

    public ICommand DecreaseCountCommand
    { 
        get;
        private set;
    }

    private void AddCount()
    {
        // The checks run in a fixed order: CheckIsOwn, CheckCanSelect, the itemIsMaxLevel flag,
        // the lock, then stock. The first failure shows its own hint and stops.
        if ((this.selectCondition != null) && (!this.selectCondition.CheckIsOwn()))
        { 
			string lockHint = GameDataSet.GetHintText("PetIsLockForAddFragment");
            InstanceManager.Instance.toast.ShowGeneralText(lockHint);
            return;
        }
        if ((this.selectCondition != null) && (!this.selectCondition.CheckCanSelect()))
        {
			InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("PetMaxLevel"));
            return;
        }

        if (this.itemIsMaxLevel)
        {
			InstanceManager.Instance.toast.ShowGeneralText(GameDataSet.GetHintText("PetIsMaxLevelForAddFragment"));
            return;
        }
        if (this.IsLock)
        {
			string lockHint = GameDataSet.GetHintText("PetIsLockForAddFragment");
            InstanceManager.Instance.toast.ShowGeneralText(lockHint);
            return;
        }

        // When nothing is held, the add button opens the collect-fragment box for this item
        // instead of selecting.
        if (this.Count <= 0)
        {
            InstanceManager.Instance.collectFragment.OpenCollectFragmentMessageBox(this.nestFragmentItemData.ItemID);
            return;
        }
        PlayConfirmAudio();

        // Capped at the held count. With Count 3 and 3 already selected, Min(3, 4) keeps the
        // selection at 3, although the confirm sound has already played.
        this.CurrentSelectCount = Math.Min(this.Count, this.CurrentSelectCount + 1);
    }

    private void DecreaseCount()
    {
        // A locked item cannot be decreased either, and this check comes before the exit sound, so
        // nothing plays.
        if (this.IsLock)
        {
            return;
        }
        PlayExitAudio();
        // Floors at zero: decreasing from 0 computes Max(0, -1) and stays at 0, though the exit
        // sound still plays.
        this.CurrentSelectCount = Math.Max(0, this.CurrentSelectCount - 1);
    }

    private void PlayConfirmAudio()
    {
        // The audio manager may be absent, in which case the click is silent.
        if (GameAudioManager.GetInstance() != null)
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance() != null)
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
}
