/*
 * Shop entry that sells hearts, resolving its HeartItemData by ID in the constructor. Amounts and
 * extra gifts work like the currency pack, while the discount flag, discount value and price text
 * all follow PaymentState.HeartSaleDiscount. The model listens to PaymentState and re-announces
 * its price text when either the coin or the heart rate changes.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using UnityEngine;

/// <summary>
/// 可以给体力的ViewModel
/// </summary>
public class HeartShopItemModel : GameShopItemModel
{
    /// <summary>
    /// 强依赖
    /// </summary>
    HeartItemData nestedHeartItemData;
    public HeartShopItemModel(int shopItemID, ShopItemData shopItemData, string heartItemID)
        : base(shopItemID, shopItemData)
    {
        // The ID is resolved once here, and the result is kept for the life of the model.
        nestedHeartItemData = GameDataSet.Instance.GetHeartItemData(heartItemID);
        PlayerCharacter.Instance.PlayerMsg.PaymentState.PropertyChanged += PlayerMsg_PropertyChanged;
    }

    public HeartItemData NestedHeartItemData
    {
        get
        {
            return nestedHeartItemData;
        }
    }

    /// <summary>
    /// 体力数量
    /// </summary>
    public int SellAmount
    {
        get
        {
            return nestedHeartItemData.Amount;
        }
    }

    /// <summary>
    /// 物品图标所在名称
    /// </summary>
    public string IconName
    {
        get
        {

            return nestedHeartItemData.IconName;
        }
    }

    /// <summary>
    /// 物品名
    /// 暂未使用
    /// </summary>
    public string Name
    {
        get
        {
            return nestedHeartItemData.Name;
        }
    }

    /// <summary>
    /// 备注
    /// 暂未使用
    /// </summary>
    public string Description
    {
        get
        {
            return nestedHeartItemData.Description;
        }
    }

    /// <summary>
    /// 是否为vip物品
    /// </summary>
    public bool IsVip
    {
        get
        {
            var discountRate = PlayerCharacter.Instance.PlayerMsg.PaymentState.HeartSaleDiscount;

            return discountRate < 1.0f;
        }
    }

    /// <summary>
    /// 物品是否有额外赠送
    /// </summary>
    public bool IsExtra
    {
        get
        {
            return !string.IsNullOrEmpty(nestedHeartItemData.Extra);
        }
    }

    /// <summary>
    /// 额外赠送的数量
    /// </summary>
    public int ExtraAmount
    {
        get
        {
            // The extra ID is looked up only when it is non-empty, and its Amount is added to
            // SellAmount in AllAmount.
            if (IsExtra)
            {
                HeartItemData extraHeartItemData = GameDataSet.Instance.GetHeartItemData(nestedHeartItemData.Extra);
                return extraHeartItemData.Amount;
            }
            return 0;
        }
    }

    /// <summary>
    /// 包含额外赠送的总数量
    /// </summary>
    public int AllAmount
    {
        get
        {
            return this.SellAmount + this.ExtraAmount;
        }
    }

    /// <summary>
    /// 出售数量的文本描述
    /// </summary>
    public string SellAmountDesc
    {
        get
        {
            // The heart icon name is fixed here rather than taken from the item data.
            return string.Format(emojiFormatNoText, "Icon_shangcheng_tili_1", SellAmount);
        }
    }

    public override bool IsDiscount
    {
        get
        {
            var discountRate = PlayerCharacter.Instance.PlayerMsg.PaymentState.HeartSaleDiscount;
            // Same rule as the currency pack: a rate approximately equal to 1 means no discount.
            if (Mathf.Approximately(discountRate, 1.0f))
            {
                return false;
            }
            return true;
        }
    }

    public override float Discount
    {
        get
        {
            return PlayerCharacter.Instance.PlayerMsg.PaymentState.HeartSaleDiscount * 10.0f;
        }
    }

    public override string PaymentFormat
    {
        get
        {
            var discountRate = PlayerCharacter.Instance.PlayerMsg.PaymentState.HeartSaleDiscount;
            // A rate of 0.5 and an IntPrice of 30 give 15; fractions round up, so 0.5 and 31 give
            // 16.
            var price = Mathf.CeilToInt(discountRate * NestedShopItemData.IntPrice);
            return string.Format(paymentFormatText, CostCurrencyName, price);
        }
    }

    private void PlayerMsg_PropertyChanged(object sender, string propertyName)
    {
        // A coin rate change re-announces PaymentFormat, although this class's price uses only the
        // heart rate; IsVip is re-announced only for the heart rate.
        if (propertyName == "CoinSaleDiscount")
        {
            this.NotifyPropertyChanged("PaymentFormat");
        }
        else if (propertyName == "HeartSaleDiscount")
        {
            this.NotifyPropertyChanged("PaymentFormat");
            this.NotifyPropertyChanged("IsVip");
        }
    }
}
