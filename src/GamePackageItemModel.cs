/*
 * Builds a shop view model for a gift package on top of GameShopItemModel, turning the package's
 * Reward entries into RewardItemModel lists for display. The constructor fills two lists from the
 * same Data: RewardList from DataStartIndex onward with extra-give flags, and TotalRewardList from
 * every entry. Ownership is a bit test against PaymentState.PackageFlag, which the model watches
 * to refresh IsOwnPackage. OpenCommand plays a click sound, buys coin bundles directly and then
 * opens the package popup.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using UnityEngine;
using Gravity;

/// <summary>
/// 礼包模型
/// </summary>
public class GamePackageItemModel : GameShopItemModel
{
    /// <summary>
    /// 强依赖
    /// </summary>
    private PackageItemData nestPackageItemData;
    /// <summary>
    /// 支付状态信息
    /// </summary>
    private PaymentStateMessage paymentMsg;

    public GamePackageItemModel(int shopItemID, ShopItemData shopItemData, PackageItemData packageItemData)
        : base(shopItemID, shopItemData)
    {
        nestPackageItemData = packageItemData;
        rewardList = new ObservableList<RewardItemModel>();
        totalRewardList = new ObservableList<RewardItemModel>();

        //礼包的奖励是个列表
        //有开始下标和赠送下标

        int startIndex = nestPackageItemData.DataStartIndex;
        var extraGiveList = nestPackageItemData.GiveFlagIndexs;
        // A start index outside 0 to Count-1 leaves RewardList empty while TotalRewardList is
        // still filled. With five entries and DataStartIndex 2, RewardList holds the entries at
        // indices 2, 3 and 4.
        if (startIndex >= 0 && startIndex < nestPackageItemData.Data.Count)
        {
            for (; startIndex < nestPackageItemData.Data.Count; startIndex++)
            {
                Reward reward = nestPackageItemData.Data[startIndex];

                RewardItemModel itemModel = new RewardItemModel();
                itemModel.SetRewardItemInfo(reward.ItemType, reward.ItemID, reward.Amount, false);
                rewardList.Add(itemModel);

                // GiveFlagIndexs holds indices into Data, not into RewardList, so the check uses
                // startIndex. If it contains 3 in the example above, the second item in RewardList
                // is marked as an extra gift.
                if (extraGiveList != null && extraGiveList.Contains(startIndex))
                {
                    itemModel.IsExtraGive = true;
                }
            }
        }

        // Every Data entry gets a new RewardItemModel here, separate from those in RewardList, so
        // the extra-give flags set above do not appear in this list.
        foreach (var reward in nestPackageItemData.Data)
        {
            RewardItemModel itemModel = new RewardItemModel();
            itemModel.SetRewardItemInfo(reward.ItemType, reward.ItemID, reward.Amount, false);
            totalRewardList.Add(itemModel);
        }
        


        // The PaymentState object is kept so the handler stays attached to the same instance that
        // IsOwnPackage reads.
        paymentMsg = PlayerCharacter.Instance.PlayerMsg.PaymentState;

        paymentMsg.PropertyChanged += OnPaymentMsgPropertyChanged;
        OpenCommand = new RelayCommand(OpenMessagebox);
    }


    /// <summary>
    /// 对应json数据
    /// </summary>
    public PackageItemData NestPackageItemData
    {
        get
        {
            return nestPackageItemData;
        }
    }



    /// <summary>
    /// 物品种类标识如CoinBBundle
    /// </summary>
    public PackageCategoryFlag ItemCategory
    {
        get
        {
            return nestPackageItemData.ItemCategory;
        }
    }

    /// <summary>
    /// 礼包ID
    /// </summary>
    public string PackageID
    {
        get
        {
            return nestPackageItemData.ItemID;
        }
    }

    /// <summary>
    /// 礼包名
    /// </summary>
    public string Name
    {
        get
        {
            return nestPackageItemData.Name;
        }
    }

    /// <summary>
    /// 图标名
    /// </summary>
    public string IconName
    {
        get
        {
            return nestPackageItemData.IconName;
        }
    }

    public float Addtion
    {
        get
        {
            return nestPackageItemData.Addtion;
        }
    }
    /// <summary>
    /// 描述
    /// </summary>
    public string Description
    {
        get
        {
            return nestPackageItemData.Description;
        }
    }


    /// <summary>
    /// 礼包是否已经购买了
    /// </summary>
    public bool IsOwnPackage
    {
        get
        {
            // PackageFlag is treated as a set of PackageCategoryFlag bits; any bit shared with
            // this package's category means the package counts as bought.
            return (paymentMsg.PackageFlag & nestPackageItemData.ItemCategory) != 0;
        }
    }

    private ObservableList<RewardItemModel> rewardList;

    /// <summary>
    /// 礼包的奖励物品
    /// </summary>
    public ObservableList<RewardItemModel> RewardList
    {
        get
        {
            return rewardList;
        }
        set
        {
            this.SetProperty(ref rewardList, value, "RewardList");
        }
    }

    /// <summary>
    /// 为非重点显示服务的一堆奖励
    /// </summary>
    private ObservableList<RewardItemModel> totalRewardList;

    public ObservableList<RewardItemModel> TotalRewardList
    {
        get
        {
            return totalRewardList;
        }
        set
        {
            this.SetProperty(ref totalRewardList, value, "TotalRewardList");
        }
    }

    /// <summary>
    /// 打开
    /// </summary>
    public ICommand OpenCommand { get; private set; }

    void OnPaymentMsgPropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "PackageFlag")
        {
            this.NotifyPropertyChanged("IsOwnPackage");
        }
    }

    void OpenMessagebox()
    {
        PlayConfirmAudio();
        // The six coin bundle categories run BuyCommand first. Every category, these included,
        // then goes on to the popup call below.
        switch (ItemCategory)
        {
            case PackageCategoryFlag.CoinABundle:
            case PackageCategoryFlag.CoinBBundle:
            case PackageCategoryFlag.CoinCBundle:
            case PackageCategoryFlag.CoinDBundle:
            case PackageCategoryFlag.CoinEBundle:
            case PackageCategoryFlag.CoinFBundle:
                BuyCommand.Execute();
                break;
            default:
                break;
        }
        PopManager.Instance.PopItemWithNoramlState(ItemCategory);
    }

    private void PlayConfirmAudio()
    {
        // The sound is skipped when no audio manager instance is returned.
        if (GameAudioManager.GetInstance())
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }
}
