/*
 * Shop entry for a currency pack, adding the pack's CurrencyItemData to the shared shop data in
 * GameShopItemModel. The shown amount is the pack amount plus an optional extra looked up by ID.
 * For non-diamond packs, the discount flag, discount value and price text come from
 * PaymentState.CoinSaleDiscount, which the model watches. Diamond packs use the base class
 * versions of these three properties.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using UnityEngine;

/// <summary>
/// 购买物品的数据结构
/// </summary>
public class GameShopCurrencyItemModel : GameShopItemModel
{
    private CurrencyItemData nestedCurrencyItemData;

    public GameShopCurrencyItemModel(int shopItemID, ShopItemData shopItemData, CurrencyItemData currencyItemData)
        : base(shopItemID, shopItemData)
    {
        nestedCurrencyItemData = currencyItemData;
        PlayerCharacter.Instance.PlayerMsg.PaymentState.PropertyChanged += PlayerMsg_PropertyChanged;
    }

    /// <summary>
    /// 数据
    /// </summary>
    public CurrencyItemData NestedCurrencyItemData
    {
        get
        {
            return nestedCurrencyItemData;
        }
    }

    /// <summary>
    /// 货币数量
    /// </summary>
    public int SellAmount
    {
        get
        {
            return nestedCurrencyItemData.Amount;
        }
    }

    /// <summary>
    /// 附加物数量
    /// </summary>
    public int ExtraAmount
    {
        get
        {
            // Extra holds the ID of another CurrencyItemData. An empty ID or an ID with no data
            // gives 0, so AllAmount is just SellAmount; an Amount of 100 with extra data of 20
            // gives an AllAmount of 120.
            if (String.IsNullOrEmpty(nestedCurrencyItemData.Extra))
            {
                return 0;
            }
            //通过附加物ID获取数量，这里还是简单粗暴点，如果附加物ID不存在或者数据错误(必须配表)直接返回0
            var extraData = GameDataSet.Instance.GetCurrencyItemData(nestedCurrencyItemData.Extra);
            if (extraData == null)
            {
                return 0;
            }
            return extraData.Amount;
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
    /// 物品图标所在名称
    /// </summary>
    public string IconName
    {
        get
        {

            return nestedCurrencyItemData.IconName;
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
            return nestedCurrencyItemData.Name;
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
            return nestedCurrencyItemData.Description;
        }
    }

    /// <summary>
    /// 是否有附加物
    /// </summary>
    public bool IsExtra
    {
        get
        {
            return !String.IsNullOrEmpty(nestedCurrencyItemData.Extra);
        }
    }

    /// <summary>
    /// 是否为vip物品
    /// </summary>
    public bool IsVip
    {
        get
        {
            // Any rate below 1 counts; unlike IsDiscount, this does not check the currency type.
            var discountRate = PlayerCharacter.Instance.PlayerMsg.PaymentState.CoinSaleDiscount;
            
            return discountRate < 1.0f;
        }
    }


    /// <summary>
    /// 价格货币图标所在名
    /// </summary>
    public string SellIconName
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(nestedCurrencyItemData.CurrencyType);
        }
    }

    /// <summary>
    /// 出售数量的文本描述
    /// </summary>
    public string SellAmountDesc
    {
        // The format comes from the hint text keyed Payment_Format_NoText, loaded in the base
        // constructor, with the icon name as argument 0 and the amount as argument 1.
        get
        {
            //Payment_Format_NoText
            return string.Format(emojiFormatNoText, SellIconName, SellAmount);
        }
    }

    public override bool IsDiscount
    {
        get
        {
            //金币的话，显示是否打折并显示不同描述
            if (nestedCurrencyItemData.CurrencyType == CurrencyType.Diamond)
            {
                return base.IsDiscount;
            }
            var discountRate = PlayerCharacter.Instance.PlayerMsg.PaymentState.CoinSaleDiscount;
            // Approximately absorbs float error, so a rate stored as 0.99999 still counts as
            // undiscounted.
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
            if (nestedCurrencyItemData.CurrencyType == CurrencyType.Diamond)
            {
                return base.Discount;
            }
            // A rate of 0.8 becomes 8.
            return PlayerCharacter.Instance.PlayerMsg.PaymentState.CoinSaleDiscount * 10.0f;
        }
    }

    public override string PaymentFormat
    {
        get
        {
            if (nestedCurrencyItemData.CurrencyType == CurrencyType.Diamond)
            {
                return base.PaymentFormat;
            }
            var discountRate = PlayerCharacter.Instance.PlayerMsg.PaymentState.CoinSaleDiscount;
            // Rounded up: a rate of 0.8 and an IntPrice of 99 give 79.2, shown as 80.
            var price = Mathf.CeilToInt(discountRate * NestedShopItemData.IntPrice);
            return string.Format(paymentFormatText, CostCurrencyName, price);
        }
    }

    private void PlayerMsg_PropertyChanged(object sender, string propertyName)
    {
        // A coin rate change re-announces only these two properties.
        if (propertyName == "CoinSaleDiscount")
        {
            this.NotifyPropertyChanged("PaymentFormat");
            this.NotifyPropertyChanged("IsVip");
        }
    }

}
