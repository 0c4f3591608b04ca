/// <summary>
/// 商品类型.
/// </summary>
public enum ProductType
{
    /// <summary>
    /// Consumable is 0, the value of an unset product type.
    /// </summary>
    Consumable,

    NonConsumable,

    Subscription
}
