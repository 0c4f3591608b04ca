/*
 * Drives one bundle purchase popup as a data-binding source. Start looks up the bundle's package
 * item by category in BagManager, creates the exit and claim commands, runs the BundleStart hook
 * and registers the object under BindName. Pop, called by PopManager, either opens the message box
 * with the requested button states or, for an owned package, only runs the callbacks. Claiming
 * runs the package item's buy command; the server's buy reply then closes the popup, prunes owned
 * one-time packages from the shop list and shows rewards before the exit callback receives true.
 * Subclasses change BindName and the start, destroy and finish hooks.
 */
using UnityEngine;
using System;
using System.Text;
using Gravity.DravoRo;
using Gravity.DataBinding;

public class BaseBundleViewModel : BindableMonoBehaviour {

    /// <summary>
    /// Name passed to MessageBoxManager on open and close, so it must match the message box this
    /// popup drives.
    /// </summary>
    public string messageboxName;
    /// <summary>
    /// Key into BagManager.packageItemDic in Start and into PopManager's table; PopManager uses
    /// Dictionary.Add, which throws if two components on its object share a category.
    /// </summary>
    public PackageCategoryFlag packageCategory;
    /// <summary>
    /// When true, a successful purchase skips shop-list pruning and the reward screen, and the exit
    /// callback runs at once.
    /// </summary>
    public bool inGame;
    internal PopManager listener;

    /// <summary>
    /// Stays null if BagManager has no entry for the category at Start; the claim command and buy
    /// reply then return early.
    /// </summary>
    protected GamePackageItemModel packageItem;

    protected ClientService client;
    /// <summary>
    /// One-shot callbacks from SetCallback: each runs at most once and is then cleared. Exit
    /// receives true after a purchase, and false on close or when the package is already owned.
    /// </summary>
    protected Action enterCallback;
    protected Action<bool> exitCallback;

    int closeStateIndex;
    int buyStateIndex;
    int priceStateIndex;
    protected PopupBuyButtonText buyBtnStatetext;

    string buyBtnText;
    bool enableFinger;
    bool enableCheat;

    /// <summary>
    /// Source name for BindUtility; subclasses override it so each popup binds under its own name.
    /// </summary>
    protected virtual string BindName {
        get { return "BaseBundleViewModel"; }
    }

    public string BuyBtnText { 
        get { return buyBtnText; }
        set { SetProperty(ref buyBtnText, value, "BuyBtnText"); }
    }
    
    public bool EnableFinger {
        get { return enableFinger; }
        set { SetProperty(ref enableFinger, value, "EnableFinger"); }
    }

    // 礼包文本描述
    public string PriceDescription {
        get {
            // Formats the shop item's price into the PackagePriceDesc hint template.
            string priceDesc = GameDataSet.GetHintText("PackagePriceDesc");
            return string.Format(priceDesc, packageItem.NestedShopItemData.Price);
        }
    }

    // 礼包奖励列表
    public virtual ObservableList<RewardItemModel> RewardItemList {
        get { return packageItem.RewardList; }
    }
    
    public bool IsOwnPackage {
        // False while no package item was found; re-announced when the payment state's PackageFlag
        // changes.
        get { 
            if (packageItem == null) {
                return false;
            }
            return packageItem.IsOwnPackage; 
        }
    }
    
    public int CloseStateIndex {
        get { return closeStateIndex; }
        set { SetProperty(ref closeStateIndex, value, "CloseStateIndex"); }
    }
    
    public int BuyStateIndex {
        get { return buyStateIndex; }
        set { SetProperty(ref buyStateIndex, value, "BuyStateIndex"); }
    }
    
    public int PriceStateIndex {
        get { return priceStateIndex; }
        set { SetProperty(ref priceStateIndex, value, "PriceStateIndex"); }
    }
    
    public bool EnableCheat {
        get { return enableCheat; }
        set { SetProperty(ref enableCheat, value, "EnableCheat"); }
    }
    
    public ICommand ExitCommand { get; private set; }
    public ICommand ClaimCommand { get; private set; }
    
    void Start() {
        BagManager manager = BagManager.Instance;
        if (manager.packageItemDic.ContainsKey(packageCategory)) {
            packageItem = manager.packageItemDic[packageCategory];
        }

        // Commands are created and BundleStart runs before AddSource, so bound properties are set
        // when bindings first read them.
        ExitCommand = new RelayCommand(ExitGiftMessagebox);
        ClaimCommand = new RelayCommand(ClaimGiftItem);
        
        client = ClientService.Instance;
        
        BundleStart();

        BindUtility.AddSource(this, BindName);

        client.ReplyBuyShopItemEvent += OnReplyBuyShopItemEvent;
        PlayerCharacter.Instance.PlayerMsg.PaymentState.PropertyChanged += OnPaymentStatePropertyChanged;
    }

    void OnDestroy() {
        PlayerCharacter.Instance.PlayerMsg.PaymentState.PropertyChanged -= OnPaymentStatePropertyChanged;

        // client is only assigned in Start, so it is null if Start never ran.
        if (client != null) {
            client.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
        }

        BundleDestroy();
        BindUtility.RemoveSource(this);
    }

    private void OnPaymentStatePropertyChanged(object obj, string propertyName) {
        // Only PackageFlag affects IsOwnPackage, so other payment-state changes are ignored.
        if (propertyName == "PackageFlag") {
            NotifyPropertyChanged("IsOwnPackage");
        }
    }

    /// <summary>
    /// Receives every buy reply from the client, not only this popup's. It continues only on
    /// success, with a package item, and when the shop ID is this package's own or the bought
    /// package is a coin bundle A to F.
    /// </summary>
    private void OnReplyBuyShopItemEvent(InventoryResult result, int shopID, string error) {
        if (result != InventoryResult.Success) {
            return;
        }

        if (packageItem == null) {
            return;
        }

        GameDataSet manager = GameDataSet.Instance;

        ShopItemData shopItemData = manager.GetShopItemData(shopID);

        bool isCoinBundle = false;
        PackageItemData packageData = null;
        // Coin bundles are recognised through the package data of a Package-category shop item;
        // any other shop category leaves isCoinBundle false.
        if (shopItemData.Category == ShopCategory.Package) {
            packageData = manager.GetPackageItemData(shopItemData.ItemRef.ItemID);
            switch (packageData.ItemCategory) {
                case PackageCategoryFlag.CoinABundle:
                case PackageCategoryFlag.CoinBBundle:
                case PackageCategoryFlag.CoinCBundle:
                case PackageCategoryFlag.CoinDBundle:
                case PackageCategoryFlag.CoinEBundle:
                case PackageCategoryFlag.CoinFBundle:
                    isCoinBundle = true;
                    break;
                default:
                    isCoinBundle = false;
                    break;
            }
        }
        else {
            packageData = null;
            isCoinBundle = false;
        }

        // Example: with packageItem.ShopItemID 10, a reply for shop ID 12 that is a CoinBBundle
        // passes, while shop ID 12 for a non-coin package returns here.
        if (shopID != packageItem.ShopItemID && !isCoinBundle) {
            return;
        }

        var shopViewModel = InstanceManager.Instance.shopViewModel;
        // Outside the game, removes from the shop's package list each package that is owned and
        // not repeat-buyable.
        foreach (var model in BagManager.Instance.PackageItemList) {
            if (!model.NestPackageItemData.IsRepeatBuy && !inGame
                && shopViewModel.ShopPackageItemList.Contains(model) && model.IsOwnPackage) {
                shopViewModel.ShopPackageItemList.Remove(model);
            }
        }
        // Refreshes every binding, then closes the message box through the FinishPayBundle hook.
        // result is already Success here, so the hook receives true.
        NotifyAllPropertiesChanged();
        FinishPayBundle(result == InventoryResult.Success);

        // Outside the game, the exit callback waits for the reward screen to finish. A coin bundle
        // shows the bought package's rewards; any other bundle shows this package's rewards.
        if (!inGame) {
            CollectRewardViewModel collectViewModel = InstanceManager.Instance.collectReward;
            if (isCoinBundle) {
                collectViewModel.CollectRewardItems(packageData.Data, () => {
                    if (exitCallback != null) {
                        exitCallback(true);
                    }

                    exitCallback = null;
                });
            }
            else {
                collectViewModel.CollectRewardItems(packageItem.NestPackageItemData.Data, () => {
                    if (exitCallback != null) {
                        exitCallback(true);
                    }

                    exitCallback = null;
                });
            }
            
        }
        else {
            // In game, the exit callback runs at once with true.
            if (exitCallback != null) {
                exitCallback(true);
            }

            exitCallback = null;
        }
    }

    /// <summary>
    /// Replaces both callbacks, including with null.
    /// </summary>
    public void SetCallback(Action enter, Action<bool> exit) {
        enterCallback = enter;
        exitCallback = exit;
    }

    // 弹出礼包按钮
    protected virtual void ClaimGiftItem() {
        // The click sound plays even without a package item; the purchase outcome arrives later
        // through OnReplyBuyShopItemEvent.
        PlayPayAudio();
        if (packageItem == null) {
            return;
        }
        packageItem.BuyCommand.Execute();
    }
    
    // 退出礼包按钮
    protected virtual void ExitGiftMessagebox() {
        // Closes the box and reports false, then clears the callback so a later buy reply cannot
        // call it again.
        PlayExitAudio();
        MessageBoxManager.Instance.Close(messageboxName, true);
        if (exitCallback != null) {
            exitCallback(false);
        }
        exitCallback = null;
    }

    /// <summary>
    /// An owned package never opens: enter runs, then exit(false), and both are cleared. Otherwise
    /// enter runs and is cleared before the box opens, while exit is kept for the close or buy
    /// outcome.
    /// </summary>
    public virtual void Pop(PopupBuyButtonType buyBtn, PopupBuyButtonText buyBtnText, PopupCloseButtonType closeBtn, bool enableFinger) {
        // Reset before the owned check so an owned package leaves cheat off.
        EnableCheat = false;
        if (packageItem.IsOwnPackage) {
            if (enterCallback != null) {
                enterCallback();
            }

            enterCallback = null;

            if (exitCallback != null) {
                exitCallback(false);
            }

            exitCallback = null;
            return;
        }

        if (enterCallback != null) {
            enterCallback();
        }

        enterCallback = null;

        // 设置礼包状态
        CloseStateIndex = (int)closeBtn;
        BuyStateIndex = (int)buyBtn;
        EnableFinger = enableFinger;
        buyBtnStatetext = buyBtnText;
        EnableCheat = buyBtn == PopupBuyButtonType.Cheat;
        
        // Normal shows the formatted price with PriceStateIndex 0, and Claim shows the claim text
        // with 1. Any other mode keeps the previous BuyBtnText.
        switch (buyBtnText) {
            case PopupBuyButtonText.Normal:
                StringBuilder sb = new StringBuilder();
                // The new player bundle formats Price; every other bundle formats IntPrice.
                if (packageCategory == PackageCategoryFlag.NewPlayerBundle) {
                    sb.AppendFormat(GameDataSet.GetHintText("NormalBuyButton_Text"), packageItem.NestedShopItemData.Price);
                }
                else {
                    sb.AppendFormat(GameDataSet.GetHintText("NormalBuyButton_Text"), packageItem.NestedShopItemData.IntPrice);
                }
                BuyBtnText = sb.ToString();
                PriceStateIndex = 0;
                break;
            case PopupBuyButtonText.Claim:
                BuyBtnText = GameDataSet.GetHintText("ClaimBuyButton_Text");
                PriceStateIndex = 1;
                break;
            default:
                PriceStateIndex = 0;
                break;
        }
        
        MessageBoxManager.Instance.Open(messageboxName, new MessageBoxManager.MessageBoxArgs());
    }

    /// <summary>
    /// Hook run after a successful purchase; the base version closes the message box.
    /// </summary>
    protected virtual void FinishPayBundle(bool isSuccess) {
        MessageBoxManager.Instance.Close(messageboxName, true);
    }

    /// <summary>
    /// BundleStart runs in Start before binding; BundleDestroy runs in OnDestroy before unbinding.
    /// </summary>
    protected virtual void BundleStart() {
    }
    
    protected virtual void BundleDestroy() {
    }

#region
    private void PlayPayAudio() {
        // The audio manager may be absent, and the Unity object check then skips the sound.
        if (GameAudioManager.GetInstance()) {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }

    private void PlayExitAudio() {
        if (GameAudioManager.GetInstance()) {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }
#endregion
}
