/*
 * Holds two ShopItem lists, A and B, as public fields.
 */
using System.Collections.Generic;

public class ShopData
{
    public List<ShopItem> shopItemListA;
    public List<ShopItem> shopItemListB;
}
