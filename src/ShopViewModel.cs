/*
 * Drives the shop screen through data binding. On Start it creates empty observable lists and page
 * commands. It then fills the coin, diamond and heart lists from the shop table, sorts the bag's
 * packages into bundle lists, and only after that registers itself as the "ShopViewModel" binding
 * source. Entering the "ShopPanel" state reopens the last page and subscribes to purchase replies,
 * and leaving that state unsubscribes again. Buy commands pass the chosen item to BagManager, and
 * a successful reply is turned into reward entries for the collect-reward display.
 */
using Gravity;
using Gravity.DravoRo;
using Gravity.DataBinding;
using System.Collections.Generic;
using UnityEngine;

public class ShopViewModel : BindableMonoBehaviour
{
    private const string bindName = "ShopViewModel";
    /// <summary>
    /// The last page shown. It starts as None, which EnterPanel treats as the gold page.
    /// </summary>
    private ShopPageType pageType;
    private ObservableList<GameShopCurrencyItemModel> shopCoinItemList;
    private ObservableList<GameShopCurrencyItemModel> shopDiamondsItemList;
    private ObservableList<GamePackageItemModel> diamondPackageItemList;
    private ObservableList<HeartShopItemModel> shopHeartItemList;
    private ObservableList<GamePackageItemModel> shopPackageItemList;
    private ObservableList<GamePackageItemModel> goldPackageItemList;
    /// <summary>
    /// Set to true in EnterPanel and back to false in ExitPanel.
    /// </summary>
    private bool canPlayTabAudio = false;
    
    private bool enableGold = false;
    private bool enableDiamond = false;
    private bool enableHeart = false;
    private bool enablePackage = false;

    public bool EnableGold
    {
        get { return enableGold; }
        set { SetProperty(ref enableGold, value, "EnableGold"); }
    }

    public bool EnableDiamond
    {
        get { return enableDiamond; }
        set { SetProperty(ref enableDiamond, value, "EnableDiamond"); }
    }

    public bool EnableHeart
    {
        get { return enableHeart; }
        set { SetProperty(ref enableHeart, value, "EnableHeart"); }
    }
    public bool EnablePackage
    {
        get { return enablePackage; }
        set { SetProperty(ref enablePackage, value, "EnablePackage"); }
    }

    public enum ShopPageType
    {
        None,
        ShopGold,
        ShopDiamond,
        ShopHeart,
        ShopPackage,
    }

    public ShopPageType PageType
    {
        get
        {
            return pageType;
        }
        // The setter stores the page without raising a change notification. Each Open*Page method
        // therefore calls NotifyAllPropertiesChanged right after setting it, so the bound view
        // refreshes.
        set
        {
            if (pageType == value)
            {
                return;
            }
            pageType = value;
        }
    }
    public ObservableList<GameShopCurrencyItemModel> ShopCoinItemList
    {
        get { return shopCoinItemList; }
        set { SetProperty(ref shopCoinItemList, value, "ShopCoinItemList"); }
    }
    public ObservableList<GameShopCurrencyItemModel> ShopDiamondsItemList
    {
        get { return shopDiamondsItemList; }
        set { SetProperty(ref shopDiamondsItemList, value, "ShopDiamondsItemList"); }
    }

    public ObservableList<GamePackageItemModel> DiamondPackageItemList
    {
        get { return diamondPackageItemList; }
        set { SetProperty(ref diamondPackageItemList, value, "DiamondPackageItemList"); }
    }
    public ObservableList<HeartShopItemModel> ShopHeartItemList
    {
        get { return shopHeartItemList; }
        set { SetProperty(ref shopHeartItemList, value, "ShopHeartItemList"); }
    }
    public ObservableList<GamePackageItemModel> ShopPackageItemList
    {
        get { return shopPackageItemList; }
        set { SetProperty(ref shopPackageItemList, value, "ShopPackageItemList"); }
    }

    public ObservableList<GamePackageItemModel> GoldPackageItemList
    {
        get { return goldPackageItemList; }
        set { SetProperty(ref goldPackageItemList, value, "GoldPackageItemList"); }
    }

    public ICommand GoldPageCommand { get; private set; }
    public ICommand DiamondPageCommand { get; private set; }
    public ICommand HeartPageCommand { get; private set; }
    public ICommand PackageCommand { get; private set; }
    public ICommand BackCommand { get; private set; }

    private void Start() 
    {
        GameDataManager dataManager = GameDataManager.GetInstance();
        // InitBindingSetting must run first because LoadData adds to the lists it creates.
        // AddSource comes after loading, so views bind to filled lists and commands that are
        // already set.
        InitBindingSetting();
        LoadData();
        BindUtility.AddSource(this, bindName);
        // EnterPanel and ExitPanel are tied to the "ShopPanel" state here, and OnDestroy
        // unregisters the same pair.
        ScreenStates.RegisterStateEvent("ShopPanel", EnterPanel, ExitPanel);
    }

    private void OnDestroy()
    {
        BindUtility.RemoveSource(this);
        ScreenStates.UnregisterStateEvent("ShopPanel", EnterPanel, ExitPanel);
    }

    /// <summary>
    /// Fills the currency and heart lists first, then routes each package held by BagManager to a
    /// bundle list according to its ItemCategory.
    /// </summary>
    void LoadData()
    {
        BagManager bagManager = BagManager.Instance;

        SetShopCurrencyItemListData();

        foreach (GamePackageItemModel package in bagManager.PackageItemList)
        {
            switch (package.ItemCategory)
            {
                // All three diamond bundle categories go to the same diamond package list.
                case PackageCategoryFlag.BigDiamondBundle:
                    diamondPackageItemList.Add(package);
                    break;
                case PackageCategoryFlag.HugeDiamondBundle:
                    diamondPackageItemList.Add(package);
                    break;
                case PackageCategoryFlag.LitteDiamondBundle:
                    diamondPackageItemList.Add(package);
                    break;

                // Only CoinLuckyBundle packages go to the gold package list.
                case PackageCategoryFlag.CoinLuckyBundle:
                    goldPackageItemList.Add(package);
                    break;
                default:

                    // Owned special-offer bundles are left out, so a bought offer is not listed again.
                    if (package.NestedShopItemData.Category == ShopCategory.SpecialItem && package.IsOwnPackage == false)
                    {
                        shopPackageItemList.Add(package);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Turns a successful purchase reply into reward entries. A non-success result, or an id with
    /// no shop item data, returns without showing anything.
    /// </summary>
    private void OnReplyBuyShopItemEvent(InventoryResult result, int id, string error)
    {
        if (result != InventoryResult.Success)
        {
            return;
        }

        GameDataSet dataSet = GameDataSet.Instance;
        ShopItemData shopItemData = dataSet.GetShopItemData(id);
        if (shopItemData == null)
        {
            return;
        }

        // A heart purchase gives one heart of the bought item. When the heart data's Extra
        // resolves to heart data, a second one-heart entry is added, built with an additional true
        // argument.
        if (shopItemData.ItemRef.ItemType == ItemType.Heart)
        {
            List<RewardItemModel> collection = new List<RewardItemModel>();

            // 心
            RewardItemModel model = new RewardItemModel();
            model.SetRewardItemInfo(ItemType.Heart, shopItemData.ItemRef.ItemID, 1);
            model.RewardItemIdentify();
            collection.Add(model);

            // 心
            HeartItemData originPriceItemData = dataSet.GetHeartItemData(shopItemData.ItemRef.ItemID);
            HeartItemData extraItemData = dataSet.GetHeartItemData(originPriceItemData.Extra);
            if(extraItemData != null)
            {
                RewardItemModel extraModel = new RewardItemModel();
                extraModel.SetRewardItemInfo(ItemType.Heart, extraItemData.ItemID, 1, true);
                extraModel.RewardItemIdentify();
                collection.Add(extraModel);
            }
            InstanceManager.Instance.collectReward.CollectRewardItems(collection);
        }
        else if (shopItemData.ItemRef.ItemType == ItemType.Currency)
        {
            // A currency purchase rewards the Amount stored in the currency data. If no currency
            // data is found, the handler ends without a reward.
            CurrencyItemData originPriceItemData = dataSet.GetCurrencyItemData(shopItemData.ItemRef.ItemID);
            if (originPriceItemData == null)
            {
                return;
            }

            List<RewardItemModel> rewards = new List<RewardItemModel>();
            
			RewardItemModel targetModel = new RewardItemModel();
            int originPriceNum = originPriceItemData.Amount;
            targetModel.SetRewardItemInfo(ItemType.Currency, shopItemData.ItemRef.ItemID, originPriceNum);
            rewards.Add(targetModel);

            // When Extra is set, a second entry is added with the extra data's Amount, still under
            // the bought item's ItemID. For example, a base Amount of 100 with an extra Amount of
            // 20 gives two entries, 100 and 20, passed together to CollectRewardItems.
            if(originPriceItemData.Extra != null)
            {
                CurrencyItemData extraPriceItemData = GameDataSet.Instance.GetCurrencyItemData(originPriceItemData.Extra);
                // 捆绑货币
                RewardItemModel extraModelItem = new RewardItemModel();
                int extraCurrencyNum = extraPriceItemData.Amount;
                extraModelItem.SetRewardItemInfo(ItemType.Currency, shopItemData.ItemRef.ItemID, extraCurrencyNum, true);
                rewards.Add(extraModelItem);
            }

            InstanceManager.Instance.collectReward.CollectRewardItems(rewards);
        }
    }
    
    /// <summary>
    /// Only NormalShop entries are used. Heart entries go to the heart list, and Currency entries
    /// go to the coin or diamond list by the CurrencyType of their item. Any other category or
    /// currency type is skipped.
    /// </summary>
    private void SetShopCurrencyItemListData()
    {
        Dictionary<int , ShopItemData> shopDataSet = GameDataSet.Instance.shopItemDataDictionary;
        GameShopCurrencyItemModel model = null;
        CurrencyItemData currentCurrencyItem = null;

        foreach (KeyValuePair<int, ShopItemData> pair in shopDataSet)
        {
            if (pair.Value.Type != ShopType.NormalShop)
            {
                continue;
            }

            if (pair.Value.Category == ShopCategory.Heart)
            {
                HeartShopItemModel heartModel = new HeartShopItemModel(pair.Key, pair.Value, pair.Value.ItemRef.ItemID);
                shopHeartItemList.Add(heartModel);
            }
            else if (pair.Value.Category == ShopCategory.Currency)
            {
                // Every currency shop entry is expected to have currency data, because the result
                // is read at once.
                currentCurrencyItem = GameDataSet.Instance.GetCurrencyItemData(pair.Value.ItemRef.ItemID);
                if (currentCurrencyItem.CurrencyType == CurrencyType.Gold)
                {
                    model = new GameShopCurrencyItemModel(pair.Key, pair.Value, currentCurrencyItem);
                    shopCoinItemList.Add(model);
                }
                else if (currentCurrencyItem.CurrencyType == CurrencyType.Diamond)
                {
                    model = new GameShopCurrencyItemModel(pair.Key, pair.Value, currentCurrencyItem);
                    shopDiamondsItemList.Add(model);
                }
            }
        }

        // Buy commands are attached only after all three lists are filled.
        InitItemBuyCommand();
    }

    /// <summary>
    /// Only coin, diamond and heart items get a buy command here. Package items get none.
    /// </summary>
    private void InitItemBuyCommand()
    {
        foreach(GameShopCurrencyItemModel item in shopCoinItemList)
        {
            // Copying the loop variable gives each lambda its own item, so every command buys the
            // item it was attached to, whatever capture rules the compiler applies to foreach
            // variables.
            GameShopCurrencyItemModel currentItem = item;
            item.BuyCommand = new RelayCommand(() =>
            { BuyShopItem(currentItem); } );
        }

        foreach(GameShopCurrencyItemModel item in shopDiamondsItemList)
        {
            GameShopCurrencyItemModel currentItem = item;
            item.BuyCommand = new RelayCommand(() =>
            { BuyShopItem(currentItem); });
        }

        foreach (HeartShopItemModel item in shopHeartItemList)
        {
            HeartShopItemModel currentItem = item;
            item.BuyCommand = new RelayCommand(() =>
            { BuyShopItem(currentItem); });
        }
    }

    // 开始
    private void InitBindingSetting()
    {
        // The lists are created empty here so LoadData can add to them and bound views never read
        // null.
        shopDiamondsItemList = new ObservableList<GameShopCurrencyItemModel>();
        diamondPackageItemList = new ObservableList<GamePackageItemModel>();
        shopCoinItemList = new ObservableList<GameShopCurrencyItemModel>();
        shopHeartItemList = new ObservableList<HeartShopItemModel>();
        shopPackageItemList = new ObservableList<GamePackageItemModel>();
        goldPackageItemList = new ObservableList<GamePackageItemModel>();

        // Each page command only sets PageType and refreshes all bindings. BackCommand also pops
        // the screen state.
        GoldPageCommand = new RelayCommand(OpenGoldPage);
        DiamondPageCommand = new RelayCommand(OpenDiamondPage);
        HeartPageCommand = new RelayCommand(OpenHeartPage);
        PackageCommand = new RelayCommand(OpenPackage);
        BackCommand = new RelayCommand(OnBack);
    }

    private void OpenGoldPage()
    {
        PageType = ShopPageType.ShopGold;
        NotifyAllPropertiesChanged();
    }


    private void OpenDiamondPage()
    {
        PageType = ShopPageType.ShopDiamond;
        NotifyAllPropertiesChanged();
    }

    // 打开充满心的界面
    private void OpenHeartPage()
    {
        // Same pattern as the gold page: store the page, then notify every property.
        PageType = ShopPageType.ShopHeart;
        NotifyAllPropertiesChanged();
    }

    // 打开礼包限时特卖界面
    private void OpenPackage()
    {
        PageType = ShopPageType.ShopPackage;
        NotifyAllPropertiesChanged();
    }

    private void OnBack()
    {
        PlayExitAudio();
        // Plays the exit sound first, then pops the current screen state.
        ScreenManagerEx.Instance.PopState();
    }

    private void EnterPanel()
    {
        // Reopens the page shown last. None, the value before any page has been opened, falls back
        // to the gold page.
        switch (PageType)
        {
            case ShopPageType.ShopGold:
                OpenGoldPage(); 
                break;
            case ShopPageType.ShopDiamond:
                OpenDiamondPage();
                break;
            case ShopPageType.ShopHeart:
                OpenHeartPage();
                break;
            case ShopPageType.ShopPackage:
                OpenPackage();
                break;
            default:
                OpenGoldPage();
                break;
        }
        if (ClientService.Instance != null)
        {
            // Purchase replies are handled only while the panel is active. The subscription is
            // skipped when ClientService has no instance.
            ClientService.Instance.ReplyBuyShopItemEvent += OnReplyBuyShopItemEvent;
        }

        canPlayTabAudio = true;
        MainMenuCameraGroupManager cgManager = MainMenuCameraGroupManager.GetInstance();
        cgManager.ActiveSingleCamera(string.Empty);
    }

    // 退出面板
    private void ExitPanel()
    {
        if (ClientService.Instance != null)
        {
            // Removes the handler added in EnterPanel, so it does not stay attached after the
            // panel is left and is not added twice on the next entry.
            ClientService.Instance.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
        }

        canPlayTabAudio = false;
    }

    // 购物请求
    private void BuyShopItem(GameShopItemModel currentItem)
    {
        // The sound plays before the null check, so a click with no item still gives audio
        // feedback. Rewards are shown only when ReplyBuyShopItemEvent later reports success.
        PlayPayAudio();
        if (currentItem == null)
        {
            return;
        }
        // Without a BagManager instance the purchase request is dropped silently.
        if (BagManager.Instance != null)
        {
            BagManager.Instance.BuyShopItem(currentItem);
        }
    }

    private void PlayConfirmAudio()
    {
        // Playback is skipped when GetInstance yields no audio manager.
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

    private void PlayPayAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            // The pay sound reuses the Confirm_Click clip.
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
}
