/*
 * Abstract base for shop entries. It holds the ShopItemData and ID each subclass wraps, plus two
 * format strings loaded once from hint text at construction. The virtual IsDiscount, Discount and
 * PaymentFormat give undiscounted defaults, which subclasses override with rate-based versions.
 * BuyCommand is a bindable slot assigned from outside.
 */
using System;
using Gravity.DataBinding;
using Gravity.DravoRo;
using UnityEngine;

public abstract class GameShopItemModel : BindableObject
{
    /// <summary>
    /// Both stay null until the constructor loads them from hint text by key.
    /// </summary>
    protected string paymentFormatText = null;//Payment_Format
    protected string emojiFormatNoText = null; //Payment_Format_NoText

    /// <summary>
    /// 强依赖
    /// </summary>
    ShopItemData nestedShopItemData;

    /// <summary>
    /// 构造时是否一定有对应的
    /// </summary>
    /// <param name="shopItemData"></param>
    public GameShopItemModel(int shopItemID, ShopItemData shopItemData)
    {
        this.shopItemID = shopItemID;
        nestedShopItemData = shopItemData;
        paymentFormatText = GameDataSet.GetHintText("Payment_Format");
        emojiFormatNoText = GameDataSet.GetHintText("Payment_Format_NoText");
    }

    /// <summary>
    /// 强依赖的商店数据
    /// </summary>
    /// <returns></returns>
    public ShopItemData NestedShopItemData
    {
        get
        {
            return nestedShopItemData;
        }
    }

    public ShopType ItemShopType
    {
        get
        {
            return nestedShopItemData.Type;
        } 
    }

    private int shopItemID;
    /// <summary>
    /// 存储标识
    /// </summary>
    public int ShopItemID
    {
        get
        {
            return shopItemID;
        }
    }

    /// <summary>
    /// 货币种类
    /// </summary>
    public string CostCurrencyName
    {
        get
        {
            return PlayerCharacter.ConvertMoneyTypeToIconName(nestedShopItemData.Currency);
        }
    }

    /// <summary>
    /// 货币数量
    /// </summary>
    public virtual string CostCurrencyCount
    {
        get
        {
            return nestedShopItemData.IntPrice.ToString();
        }
    }

    /// <summary>
    /// 是否打折
    /// </summary>
    public virtual bool IsDiscount
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 打折量
    /// </summary>
    public virtual float Discount
    {
        get
        {
            return 1f;
        }
    }

    /// <summary>
    /// 支付内容
    /// </summary>
    public virtual string PaymentFormat
    {
        get
        {
            // CNY prices show the ￥ sign with the raw Price, so a Price of 6 gives ￥6. Other
            // currencies use the loaded format with the currency icon name and Price, while
            // subclasses format IntPrice instead.
            if (nestedShopItemData.Currency == CurrencyType.CNY)
            {
                return string.Format("{0}{1}", "￥", nestedShopItemData.Price);
            }
            return string.Format(paymentFormatText, CostCurrencyName, nestedShopItemData.Price);
        }
    }


    private ICommand buyCommand;
    /// <summary>
    /// 购买
    /// </summary>
    public ICommand BuyCommand
    {
        get
        {
            return buyCommand;
        }
        set
        {
            this.SetProperty(ref buyCommand, value, "BuyCommand");
            
        }
    }

    /// <summary>
    /// Re-announces the two price properties so bindings read them again.
    /// </summary>
    private void OnStoreInitCompleted()
    {
        this.NotifyPropertyChanged("CostCurrencyCount");
        this.NotifyPropertyChanged("PaymentFormat");
    }
}
