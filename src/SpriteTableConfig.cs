/*
 * Asset that stores, for each folder path, a recursive flag and a list of sprite paths; it only
 * holds data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class SpriteTableConfig : ScriptableObject
{
    [Serializable]
    public class Item
    {
        public string folderPath;
        public bool recursive;
        public List<string> spritePathList = new List<string>();
    }

    public List<Item> itemList = new List<Item>();

}
