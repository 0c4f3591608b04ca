/*
 * Scrolls a horizontal ScrollRect until the selected item among this object's children comes into
 * view. Each child's selection is read from the bool property named by propertyName on its
 * DataContext source. Nothing scrolls until a left or right direction button clears isArrived.
 * LateUpdate then nudges the scroll position one fixed step per frame until an edge of the
 * selected item lies within excursionValue of the matching edge of the ScrollRect's rect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Gravity.DataBinding;

public class ScrollFollowSelectHelper : MonoBehaviour
{
    public float autoScrollDistance = 0.01f;
    public float excursionValue = 0.2f;
    public ScrollRect scrollRect;
    public Button leftDirectionBtn;
    public Button rightDirectionBtn;

    [SourcePath]
    public string propertyName;

    private Vector3[] targetCorner;
    private bool isInit;
    private bool isArrived;
    private RectTransform content;
    private List<ItemConfig> itemConfigs;
    private List<DataContext> dataContexts;

    /// <summary>
    /// Waits one frame before setting up, and isInit keeps LateUpdate inert until then. isArrived
    /// starts true, so nothing scrolls before a button click.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        targetCorner = new Vector3[4];
        content = scrollRect.GetComponent<RectTransform>();
        dataContexts = new List<DataContext>();
        itemConfigs = new List<ItemConfig>();
        if (leftDirectionBtn != null)
        {
            leftDirectionBtn.onClick.AddListener(ResetArrivedFlag);
        }
        if (rightDirectionBtn != null)
        {
            rightDirectionBtn.onClick.AddListener(ResetArrivedFlag);
        }
        isInit = true;
        isArrived = true;
    }

    private void LateUpdate()
    {
        if (!isInit)
        {
            return;
        }
        if (isArrived)
        {
            return;
        }
        int childCount = 0;
        itemConfigs.Clear();
        dataContexts.Clear();
        // Rebuilt every frame while scrolling. The i-th DataContext found is paired with the i-th
        // direct child, so the two must line up: one DataContext per child, in child order. The
        // property must hold a bool, or the cast throws.
        DataContext[] arrays = gameObject.GetComponentsInChildren<DataContext>();
        if (arrays.Length > 0)
        {
            dataContexts.AddRange(arrays);
        }
        foreach (var item in dataContexts)
        {
            object propertyValue = BindingUtility.GetPropertyValue(item.Source, propertyName);
            ItemConfig config = new ItemConfig()
            {
                source = item.Source,
                isSelect = (bool)propertyValue,
                transform = gameObject.transform.GetChild(childCount).GetComponent<RectTransform>(),
                currentCorner = new Vector3[4],
            };
            itemConfigs.Add(config);
            childCount++;
        }
        foreach (var item in itemConfigs)
        {
            if (!item.isSelect)
            {
                continue;
            }

            // World corners run bottom-left, top-left, top-right, bottom-right, so index 3
            // compares right edges and index 1 compares left edges. Each step moves the normalized
            // position by autoScrollDistance; at 0.01 a full sweep from 0 to 1 takes 100 frames.
            content.GetWorldCorners(targetCorner);
            item.transform.GetWorldCorners(item.currentCorner);
            if (item.currentCorner[3].x >= targetCorner[3].x)
            {
                scrollRect.horizontalNormalizedPosition += autoScrollDistance;
                float distance = Mathf.Abs(item.currentCorner[3].x - targetCorner[3].x);
                if (distance <= excursionValue)
                {
                    isArrived = true;
                }
            }

            if (item.currentCorner[1].x <= targetCorner[1].x)
            {
                scrollRect.horizontalNormalizedPosition -= autoScrollDistance;
                float distance = Mathf.Abs(item.currentCorner[1].x - targetCorner[1].x);
                if (distance <= excursionValue)
                {
                    isArrived = true;
                }
            }
        }
    }

    private void ResetArrivedFlag()
    {
        isArrived = false;
    }

    public class ItemConfig
    {
        public object source;
        public bool isSelect;
        public RectTransform transform;
        public Vector3[] currentCorner;
    }
}
