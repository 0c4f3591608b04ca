/*
 * Offers a quick top-up when the player lacks gold or diamonds. LoadData, run from Start, collects
 * the Currency-category shop items and sets the diamond threshold. Payment-error notifications
 * pause in-level play if needed and pop a bundle. OpenQuickPayment picks a target shop item, plus
 * an intermediate diamond item when gold can't be afforded in diamonds. ConfirmBuyItem buys the
 * intermediate item first, and OnReplyBuyShopItemEvent chains the target purchase, then closes and
 * fires buyCurrencySuccess. The bound properties read these selections, and Reset clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using Gravity.DataBinding;
using Gravity.DravoRo;
using System.Collections.Generic;
using System;

/// <summary>
/// 快捷支付数据绑定类
/// </summary>
public class QuickPaymentViewModel : BindableMonoBehaviour
{
    /// <summary>
    /// 绑定名称
    /// </summary>
    const string BindName = "QuickPaymentViewModel";

    /// <summary>
    /// 组成1钻石数量
    /// </summary>
    int standardDiamondAmount;
    /// <summary>
    /// 是否在局内支付
    /// </summary>
    public bool inGamePay = false;
    /// <summary>
    /// 是否进入快捷支付就已经处于暂停状态
    /// </summary>
    bool enterWithPauseState;
    /// <summary>
    /// Set when this component paused the level, so later errors skip re-reading IsPaused and don't
    /// mistake this component's own pause for the player's.
    /// </summary>
    bool paused;
    //key是购买ShopItem的ID
    Dictionary<int, ShopItemData> shopCurrencyItemDic;
    /// <summary>
    /// 购买的ShopItem 用于购买物品
    /// </summary>
    int targetShopID;
    ShopItemData targetShopData;
    /// <summary>
    /// 购买的ShopItem 用于兑换money
    /// </summary>
    int intermediateShopID;
    ShopItemData intermediateShopData;
    /// <summary>
    /// 购买的物品
    /// </summary>
    CurrencyItemData currencyItemData;
    /// <summary>
    /// 需要还款总数
    /// </summary>
    int needAmount;
    /// <summary>
    /// 需要还款货币类型
    /// </summary>
    CurrencyType needCurrency;
    /// <summary>
    /// ExitDialog runs on every close; buyCurrencySuccess runs once after the target purchase is
    /// answered and is then cleared.
    /// </summary>
    internal Action ExitDialog;
    internal Action buyCurrencySuccess;

    #region view bind property
    public string IconName
    {
        get 
        {
            if (currencyItemData != null)
            {
                return currencyItemData.IconName;
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Only gold and diamond items have titles; any other currency type yields an empty string.
    /// </summary>
    public string TitleName
    {
        get 
        {
            if (currencyItemData.CurrencyType == CurrencyType.Gold)
            {
                return GameDataSet.GetHintText("QuickPayment_CoinTitle");
            }
            else if (currencyItemData.CurrencyType == CurrencyType.Diamond)
            {
                return GameDataSet.GetHintText("QuickPayment_DiamondTitle");
            }
            return string.Empty;
        }
    }
    public string ItemName
    {
        get 
        {
            if (currencyItemData != null)
            {
                return currencyItemData.Name;
            }
            return string.Empty;
        }
    }
    public string ItemDesc
    {
        get 
        {
            if (currencyItemData != null)
            {
                return currencyItemData.Description;
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Prices the purchase that ConfirmBuyItem makes first: the intermediate diamond item if one is
    /// chosen, otherwise the target. The hint text receives the currency icon name and then the
    /// price.
    /// </summary>
    public string CostDesc
    {
        get 
        {
            string s = GameDataSet.GetHintText("QuickPayment_CostDesc");
            if (intermediateShopData != null)
            {
                string iconName = PlayerCharacter.ConvertMoneyTypeToIconName(intermediateShopData.Currency);
                return string.Format(s, iconName, intermediateShopData.Price);
            }
            else if (targetShopData != null)
            {
                string iconName = PlayerCharacter.ConvertMoneyTypeToIconName(targetShopData.Currency);
                return string.Format(s, iconName, targetShopData.Price);
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// The exchange message applies while an intermediate diamond purchase is pending, because
    /// OpenQuickPayment then points currencyItemData at the diamond item. It receives the needed
    /// currency's icon, the shortfall, the diamond icon and the diamond item's total including any
    /// extra.
    /// </summary>
    public string BuyItemDesc
    {
        get 
        {
            string s = string.Empty;
            //获取金币或者钻石描述
            string currencyIconName = PlayerCharacter.ConvertMoneyTypeToIconName(needCurrency);
            if (intermediateShopID > 0 && currencyItemData.CurrencyType == CurrencyType.Diamond)
            {
                s = GameDataSet.GetHintText("QuickPayment_DiamondCoinNotEnough");
                string s1 = PlayerCharacter.ConvertMoneyTypeToIconName(CurrencyType.Diamond);
                return string.Format(s, currencyIconName , needAmount, s1, GetCurrencyItemAmount(currencyItemData));
            }
            else if (currencyItemData.CurrencyType == CurrencyType.Gold)
            {
                s = GameDataSet.GetHintText("QuickPayment_CoinNotEnough");
                return string.Format(s, currencyIconName, needAmount);
            }
            else if (currencyItemData.CurrencyType == CurrencyType.Diamond)
            {
                s = GameDataSet.GetHintText("QuickPayment_DiamondNotEnough");
                return string.Format(s, currencyIconName, needAmount);
            }
            return string.Empty;
        }
    }
    public ICommand BuyCommand { get; private set; }
    public ICommand CloseCommand { get; private set; }
    #endregion

    #region bind function
    /// <summary>
    /// LoadData runs before the error subscription, so standardDiamondAmount is already set when
    /// the first notification arrives.
    /// </summary>
    void Start()
    {
        LoadData();
        BuyCommand = new RelayCommand(ConfirmBuyItem, null);
        CloseCommand = new RelayCommand(CloseBuyItem, null);
        BindUtility.AddSource(this, BindName);
        //订阅通知
        ClientService ob = ClientService.Instance;
        ob.NotifyPaymentErrorEvent += OnNotifyPaymentErrorEvent;
    }
    void OnDestroy()
    {
        // Covers the case where OpenQuickPayment subscribed but the target reply never came;
        // removing a handler that is not attached has no effect.
        ClientService.Instance.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
        ClientService.Instance.NotifyPaymentErrorEvent -= OnNotifyPaymentErrorEvent;
        BindUtility.RemoveSource(this);
    }
    /// <summary>
    /// 购买结果回应
    /// </summary>
    /// <param name="result"></param>
    void OnReplyBuyShopItemEvent(InventoryResult result, int shopItemID, string error)
    {
        // Replies are matched by shopItemID alone. The intermediate reply starts the target
        // purchase and sets intermediateShopID to -1, so the target's reply is handled by the
        // branch below.
        if (intermediateShopID > 0 && shopItemID == intermediateShopID )
        {
            ClientService.Instance.ServerService.BuyShopItem(targetShopID);
            intermediateShopID = -1;
        }
        else if (targetShopID > 0 && shopItemID == targetShopID)
        {
            // CloseBuyItem resets the shop IDs, so a repeated target reply no longer matches.
            CloseBuyItem();
            //取消购买道具成功回调绑定
            ClientService.Instance.ReplyBuyShopItemEvent -= OnReplyBuyShopItemEvent;
            if (buyCurrencySuccess != null)
            {
                buyCurrencySuccess();
            }
            buyCurrencySuccess = null;
        }
    }

    void MessageBoxResult(MessageBoxResult result)
    {

    }
    /// <summary>
    /// During in-level payment, IsPaused is sampled only while paused is false, and the level is
    /// paused only if the player had not already paused it.
    /// </summary>
    void OnNotifyPaymentErrorEvent(CurrencyType type, int delta)
    {
        if (inGamePay)
        {
            if (!paused)
            {
                enterWithPauseState = LevelStateMachine.GetInstance().IsPaused;
            }
            if (!enterWithPauseState)
            {
                LevelStateMachine.GetInstance().ChangeState("PauseState");
                paused = true;
            }
        }
    
        switch (type)
        {
            case CurrencyType.Gold:
                PopManager.Instance.PopItemWithNoramlState(PackageCategoryFlag.CoinLuckyBundle,null,null);
                break;
            case CurrencyType.Diamond:
                // Diamond shortfalls below the threshold pop the big bundle, others the huge one.
                // With a threshold of 600, a delta of 500 gives big and a delta of 600 gives huge.
                if (delta <standardDiamondAmount){
                    PopManager.Instance.PopItemWithNoramlState(PackageCategoryFlag.BigDiamondBundle, null, null);
                }
                else{
                    PopManager.Instance.PopItemWithNoramlState(PackageCategoryFlag.HugeDiamondBundle, null, null);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 拒绝购买
    /// </summary>
    void CloseBuyItem()
    {
        PlayExitAudio();
        MessageBoxManager.Instance.Close("CurrencyMessageBox", true);
        Reset();
        // Resumes in-level play unless the level was already paused when the first payment error
        // came in.
        if (!enterWithPauseState && inGamePay)
        {
            LevelStateMachine.GetInstance().ChangeState("NormalState");
            enterWithPauseState = false;
            paused = false;
        }
        if (ExitDialog != null)
        {
            ExitDialog();
        }

    }
    /// <summary>
    /// 确认购买
    /// </summary>
    void ConfirmBuyItem()
    {
        PlayConfirmAudio();
        // The intermediate purchase takes priority; the target purchase then follows from
        // OnReplyBuyShopItemEvent.
        if (intermediateShopID > 0)
        {
            // 兑换钻石
            ClientService.Instance.ServerService.BuyShopItem(intermediateShopID);
        }
        else if (targetShopID > 0)
        {
            // 购买金币
            ClientService.Instance.ServerService.BuyShopItem(targetShopID);
        }
    }
    #endregion

    /// <summary>
    /// -1 marks "no item" for both shop IDs, and every ID check in this class tests &gt; 0, so a
    /// cleared state disables buying and the reply chain.
    /// </summary>
    void Reset()
    {
        needAmount = 0;
        needCurrency = CurrencyType.Gold;
        targetShopID = -1;
        targetShopData = null;
        intermediateShopData = null;
        intermediateShopID = -1;
        currencyItemData = null;
    }

    /// <summary>
    /// 寻找货币道具在商店的ID
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="amount"></param>
    /// <returns></returns>
    int FindCurrencyShopItem(CurrencyType currency,long amount)
    {
        // Returns the first item of the currency, in dictionary order, whose total reaches amount.
        // Failing that it returns the last matching item, or -1 if there is none. Diamond items of
        // 100, 500 and 1000 give the 500 item for 300 and the 1000 item for 2000.
        int convertDelta = 0;
        int currencyShopID = -1;
        CurrencyItemData tempCurrencyData = null;
        foreach (var item in shopCurrencyItemDic)
        {
            tempCurrencyData = GameDataSet.Instance.GetCurrencyItemData(item.Value.ItemRef.ItemID);
            if (tempCurrencyData.CurrencyType != currency)
            {
                continue;
            }
            convertDelta = GetCurrencyItemAmount(tempCurrencyData);
            if (convertDelta >= amount)
            {
                currencyShopID = item.Key;
                break;
            }
            else
            {
                currencyShopID = item.Key;
            }
        }
        return currencyShopID;
    }

    /// <summary>
    /// 获取道具数量
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    int GetCurrencyItemAmount(CurrencyItemData data)
    {
        // The item's Amount plus that of the item named by Extra, if any; 100 with an extra of 20
        // gives 120, and null data gives 0.
        int amount = 0;
        if (data != null)
        {
            amount = data.Amount;
        }
        if (data != null && !string.IsNullOrEmpty(data.Extra))
        {
            CurrencyItemData extraData = GameDataSet.Instance.GetCurrencyItemData(data.Extra);
            if (extraData != null)
            {
                amount += extraData.Amount;
            }
        }
        return amount;
    }
    /// <summary>
    /// Only Currency-type rewards of BigDiamondBundle count toward the threshold. Without that
    /// package it stays 0 on a fresh component, so every non-negative diamond shortfall pops the
    /// huge bundle.
    /// </summary>
    void LoadData()
    {
        // 加载商店货币数据
        Dictionary<int, ShopItemData> shopItemDic = GameDataSet.Instance.shopItemDataDictionary;
        shopCurrencyItemDic = new Dictionary<int, ShopItemData>();
        foreach (var item in shopItemDic)
        {
            if (item.Value.Category == ShopCategory.Currency)
            {
                shopCurrencyItemDic.Add(item.Key, item.Value);
            }
        }

        //加载钻石开启界面时候初始化数据
        if (!BagManager.Instance.packageItemDic.ContainsKey(PackageCategoryFlag.BigDiamondBundle))
        {
            return;
        }
        GamePackageItemModel bigDiamondModel = BagManager.Instance.packageItemDic[PackageCategoryFlag.BigDiamondBundle];
        standardDiamondAmount = 0;
        var arrReward = bigDiamondModel.NestPackageItemData.Data;
        foreach (Reward item in arrReward)
        {
            if (item.ItemType != ItemType.Currency)
            {
                continue;
            }
            standardDiamondAmount += item.Amount;
        }
    }
    /// <summary>
    /// Each call adds the reply handler; it is removed when the target reply arrives and in
    /// OnDestroy.
    /// </summary>
    void OpenQuickPayment(CurrencyType currency, int amount)
    {
        ClientService clientService = ClientService.Instance;
        clientService.ReplyBuyShopItemEvent += OnReplyBuyShopItemEvent;

        Reset();
        needCurrency = currency;
        needAmount = amount;

        GameDataSet gameDataSet = GameDataSet.Instance;
        targetShopID = FindCurrencyShopItem(currency, amount);
        targetShopData = gameDataSet.GetShopItemData(targetShopID);
        currencyItemData = gameDataSet.GetCurrencyItemData(targetShopData.ItemRef.ItemID);

        // Diamonds are bought directly, so no intermediate item is chosen.
        if (currency == CurrencyType.Diamond)
        {
            return;
        }
        long ownDiamond = PlayerCharacter.Instance.PlayerMsg.Diamond;
        currencyItemData = gameDataSet.GetCurrencyItemData(targetShopData.ItemRef.ItemID);
        // The gold item's price is compared with owned diamonds. When they fall short, the
        // difference picks a diamond item: a price of 50 with 30 owned gives a delta of 20 and the
        // first diamond item worth at least 20. currencyItemData then switches to that item for
        // BuyItemDesc.
        if ((decimal)ownDiamond >= targetShopData.Price)
        {
            //不需要兑换金币
            return;
        }

        //需要兑换金币

        //钻石差值
        long delta = targetShopData.IntPrice - ownDiamond;
        intermediateShopID = FindCurrencyShopItem(CurrencyType.Diamond, delta);
        intermediateShopData = gameDataSet.GetShopItemData(intermediateShopID);


        currencyItemData = gameDataSet.GetCurrencyItemData(intermediateShopData.ItemRef.ItemID);
    }



    private void PlayExitAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Exit_Click);
        }
    }

    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
}
