/*
 * Cycles an icon through the configured package items, showing each for its own duration and
 * skipping packages that BagManager reports as owned. Start copies the config into a working list,
 * prunes owned packages and starts the first item's timer. Update ticks the current item's timer.
 * When the timer runs out, Update prunes again and moves to the next index, wrapping to 0.
 * OpenCurrentPackage pops the item being shown through PopManager.
 */
using System.Collections.Generic;
using UnityEngine;
using Gravity.DravoRo;
using UnityEngine.UI;

public class AutoDisplayPackage : MonoBehaviour
{
    public Image iconImage;

    [Header("Items")]
    public ItemUnit[] packageItemConfig;

    ItemUnit currentItem;
    int currentItemIndex;

    private Timer timer;
    private List<ItemUnit> packageItemList;

    void Start()
    {        
        packageItemList = new List<ItemUnit>();
        packageItemList.AddRange(packageItemConfig);
        RemoveItemConfig();

        currentItemIndex = 0;
        // Nothing to show if every configured package is owned or the config is empty.
        if (packageItemList.Count < 1)
        {
            return;
        }
        currentItem = packageItemList[currentItemIndex];
        currentItem.InitItemUnity();
        iconImage.sprite = currentItem.itemSprite;

    }

    private void Update()
    {
        if(packageItemList.Count < 1)
        {
            return;
        }
        // When the current item's time runs out, owned packages are pruned again before the next
        // one is chosen.
        if(currentItem.IsDone)
        {
            RemoveItemConfig();
            StartNextItem();
        }
        currentItem.Update();
    }
    /// <summary>
    /// Moves to the following index, wrapping after the last, so with 3 items index 2 goes to 0.
    /// The second check catches a list that pruning has shrunk: with an empty list, index 0 becomes
    /// 1, which is out of range, so the index resets to 0 and currentItem is left unchanged.
    /// </summary>
    void StartNextItem()
    {
        //判断当前index处于列界多少
        if (currentItemIndex == packageItemList.Count-1)
        {
            currentItemIndex = 0;
        }
        else
        {
            currentItemIndex++;
        }
        if (currentItemIndex >= packageItemList.Count)
        {
            currentItemIndex = 0;
            return;
        }
        //启动下一个
        currentItem = packageItemList[currentItemIndex];
        currentItem.InitItemUnity();
        iconImage.sprite = currentItem.itemSprite;
    }

    /// <summary>
    /// 打开当前包裹
    /// </summary>
    public void OpenCurrentPackage()
    {
        // currentItem stays null when Start found nothing to show.
        if(currentItem == null)
        {
            return;
        }
        PopManager.Instance.PopItemWithNoramlState(currentItem.packageItem);
    }

    /// <summary>
    /// Removes from the working list each configured item whose package BagManager marks as owned;
    /// items missing from packageItemDic stay in the list. The loop walks the config array rather
    /// than the list, so removing from the list during the loop is allowed.
    /// </summary>
    void RemoveItemConfig()
    {

        foreach (var item in packageItemConfig)
        {//物品配置中获取不到则移除
            GamePackageItemModel itemModel = null;
            BagManager bManager = BagManager.Instance;
            if (bManager.packageItemDic.TryGetValue(item.packageItem, out itemModel) && itemModel.IsOwnPackage)
            {
                if (packageItemList.Contains(item))
                {
                    packageItemList.Remove(item);
                }
            }
        }

    }

    /// <summary>
    /// One display entry: which package it stands for, its icon and how many seconds it stays.
    /// InitItemUnity must run before IsDone or Update, since both use the timer it creates.
    /// </summary>
    [System.Serializable]
    public class ItemUnit
    {
        Timer timer;
        /// <summary>
        /// 包裹物品的名称
        /// </summary>
        public PackageCategoryFlag packageItem;

        public Sprite itemSprite;
        public float duration;

        public bool IsDone
        {
            get
            {
                return timer.IsEnd;
            }
        }

        public void Update()
        {
            timer.Update();
        }

        public void InitItemUnity()
        {
            timer = new Timer(duration, false);
        }
    }
}
