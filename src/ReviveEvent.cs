/*
 * Two small event structs, each carrying one name field and a shared static string constant.
 */
using System;
using UnityEngine;

public struct ReviveEvent
{
    public String levelName;

    public static readonly String ReviveItem = "Revive_";
}
public struct BuyItemEvent
{
    public String packageName;

    public static readonly String BuyItem = "BuyPackage_";
}
