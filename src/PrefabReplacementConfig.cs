/*
 * An asset listing pairs of GameObjects, each source paired with a target object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabReplacementConfig : ScriptableObject
{
	[Serializable]
	public class Item
	{
		public GameObject source;

		public GameObject target;
	}
    public List<Item> itemList;
}
