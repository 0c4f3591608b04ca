/*
 * Container that holds loaded items and weapons as lists, arrays and keyed dictionaries.
 */
using System.Collections.Generic;
using Gravity.ExcelSerializer;

public class DataSet
{
    public List<Item> items;
    public List<Weapon> weapons;
    public Item[] itemArrays;
    public Weapon[] weaponArrays;

    public Dictionary<string, Item> itemDictionary;
    public Dictionary<int, Weapon> weaponDictionary;
}
