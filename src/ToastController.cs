/*
 * Shows short text toasts from a pool of ToastItem objects created under content in Awake. Show
 * takes a pooled item, moves it to the shown list and places it last among its siblings so it
 * draws on top. Each item hands itself back through ReleaseToastItem when its fade ends. A static
 * Instance is set in Awake, cleared in OnDisable and otherwise looked up in the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;

public class ToastController : MonoBehaviour
{
    public Transform content;

    public GameObject itemPrefab;

    public int preloadNumber;

    private List<ToastItem> itemPool;

    private List<ToastItem> popItemList;

    private static ToastController instance;

    public static ToastController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ToastController)) as ToastController;
                if (!instance)
                {
                    Debug.Log("Can not find ToastController instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        ToastItem item = null;
        popItemList = new List<ToastItem>();
        itemPool = new List<ToastItem>();
        for (int i = 0; i < preloadNumber; i++)
        {
            item = GameObject.Instantiate(itemPrefab).GetComponent<ToastItem>();
            item.rectTransformItem.SetParent(content);
            item.rectTransformItem.localScale = Vector3.one;
            item.rectTransformItem.anchoredPosition3D = Vector3.zero;
            item.SetUp(this);
            item.gameObject.SetActive(false);
            itemPool.Add(item);
        }
    }

    void OnDisable()
    {
        instance = null;
    }

    public void Show(string text)
    {
        ToastItem item = null;
        // When the pool is empty, the oldest shown toast is recycled. For example, with
        // preloadNumber 3 and three toasts visible, a fourth Show hides the first toast and reuses
        // it. preloadNumber must be at least 1, or item is null here.
        if (itemPool.Count < 1)
        {
            item = popItemList.FirstOrDefault();
            ReleaseToastItem(item);
        }
        item = itemPool.FirstOrDefault();
        itemPool.Remove(item);
        popItemList.Add(item);
        item.textContent.text = text;
        item.rectTransformItem.SetAsLastSibling();
        item.gameObject.SetActive(true);
    }

    public void ReleaseToastItem(ToastItem item)
    {
        item.gameObject.SetActive(false);
        popItemList.Remove(item);
        itemPool.Add(item);
    }

    public void TestShowText()
    {
        Show("SHow Test");
    }
}
