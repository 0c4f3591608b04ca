/*
 * Spawns clickable buttons either at random points inside a grid of cells laid over randomRange's
 * world rectangle, or on random slots taken from positionList. Each cell or slot is used at most
 * once per call. Clicking removes and destroys a button, and removing the last one raises
 * OnButtonClickDone. Start builds the grid, so CreateRandomButton depends on Start having run
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomButtonController : MonoBehaviour 
{
    [Serializable]
    public class RandomRangeItem
    {
        public Vector2 leftBottomCorner;
        public Vector2 rightTopCorner;
    }

    public RectTransform randomRange;
    public GameObject buttonPrefab;
    public int widthCount;
    public int heightCount;
    public float space;
    public List<RandomRangeItem> rangeList;
    public List<Transform> positionList;
    internal Action OnButtonClickDone;
    private Vector2 leftBottomCorner;
    private Vector2 rightTopCorner;
    private List<Button> buttonList;

    void Start()
    {
        GetLeftTopRightBottomCorner();
        InitRangeList(out rangeList);
    }

    /// <summary>
    /// Splits the rectangle into widthCount by heightCount cells, column by column. For example, a
    /// width from 0 to 400 with widthCount 4 gives cells 0-100, 100-200, 200-300 and 300-400.
    /// </summary>
    void InitRangeList(out List<RandomRangeItem> rangeItemList)
    {
        rangeItemList = new List<RandomRangeItem>();
        float x = (rightTopCorner.x - leftBottomCorner.x) / widthCount;

        float y = (rightTopCorner.y - leftBottomCorner.y) / heightCount;

        for (int i = 0; i < widthCount; i++)
        {
            for (int j = 0; j < heightCount; j++)
            {
                var xleft = leftBottomCorner.x + x * i;
                var ybottom = leftBottomCorner.y + y * j;

                var bl = new Vector2(xleft, ybottom);
                var tr = new Vector2(xleft + x, ybottom + y);
                var item = new RandomRangeItem()
                {
                    leftBottomCorner = bl,
                    rightTopCorner = tr
                };
                rangeItemList.Add(item);
            }
        }
    }



    void GetLeftTopRightBottomCorner()
    {
        if (randomRange == null)
        {
            return;
        }

        var corners = new Vector3[4];

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 0 and 2
        // are the diagonal corners. When randomRange is null the earlier corners are kept.
        randomRange.GetWorldCorners(corners);

        leftBottomCorner = corners[0];
        rightTopCorner = corners[2];
    }

    void InitButtonPosition(Transform instance, RandomRangeItem item)
    {
        instance.transform.parent = this.transform;
        // Coordinates are truncated to ints and the integer Random.Range excludes its maximum. For
        // example, a cell from 100.7 to 200.3 yields x from 100 to 199.
        var x = UnityEngine.Random.Range((int)item.leftBottomCorner.x, (int)item.rightTopCorner.x);
        var y = UnityEngine.Random.Range((int)item.leftBottomCorner.y, (int)item.rightTopCorner.y);

        // World z is set to 0 regardless of the parent's depth.
        var pos = new Vector3(x, y, 0);
        instance.transform.position = pos;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;
    }

    void OnButtonClick(Button button)
    { 
        // Ignores buttons no longer in the list, such as buttons forgotten when a create call
        // cleared it.
        if(buttonList.Contains(button))
        {          
            buttonList.Remove(button);
            if (buttonList.Count <= 0 && OnButtonClickDone != null)
            {
                // The completion callback runs before the last button is destroyed.
                OnButtonClickDone();
            };
            Destroy(button.gameObject);
        }
    }

    [ContextMenu("Test")]
    void Test()
    {
        GetLeftTopRightBottomCorner();
        InitRangeList(out rangeList);
    }

    [ContextMenu("CreateButton")]
    void Test2()
    {
        CreateRandomButton(4);
    }

    public void DestroyAllButton()
    {
        // Destroy is deferred to the end of the frame, so the buttons still exist while the list
        // is cleared.
        foreach (var button in buttonList)
        {
            if (button)
            {
                Destroy(button.gameObject);
            }
        }
        buttonList.Clear();
    }

    public void CreateRandomButtonInPositionList(int number)
    {
        // Picks are removed from a copy, so positionList itself stays intact; number must not
        // exceed positionList.Count.
        var tempPositionList = new List<Transform>(positionList);
        if (buttonList != null)
        {
            // Clearing only forgets earlier buttons without destroying them; call DestroyAllButton
            // first to remove them from the scene.
            buttonList.Clear();
        }
        else
        {
            buttonList = new List<Button>();
        }


        while (number > 0)
        {

            var gameobj = Instantiate(buttonPrefab);
            var index = UnityEngine.Random.Range(0, tempPositionList.Count);
            var item = tempPositionList[index];
            tempPositionList.RemoveAt(index);
			// Parenting with worldPositionStays false, then zeroing the local transform, places
			// the button exactly on the slot.
			gameobj.transform.SetParent(item, false);
			gameobj.transform.localPosition = Vector3.zero;
            gameobj.transform.localRotation = Quaternion.identity;
            gameobj.transform.localScale = Vector3.one;
            var button = gameobj.GetComponent<Button>();
            buttonList.Add(button);
            // The lambda captures this iteration's button, so each listener removes its own
            // button.
            button.onClick.AddListener(() =>
            {
                OnButtonClick(button);
            });
            number--;
        }
    }

    public void CreateRandomButton(int number)
    {
        // Cells are removed from a copy, so rangeList keeps the full grid for later calls; number
        // must not exceed the cell count.
        var tempRange = new List<RandomRangeItem>(rangeList);
        if (buttonList != null)
        {
            buttonList.Clear();
        }
        else
        {
            buttonList = new List<Button>();
        }


        while (number > 0)
        {
            
            var gameobj = Instantiate(buttonPrefab);
            var index = UnityEngine.Random.Range(0, tempRange.Count);
            var item = tempRange[index];
            tempRange.RemoveAt(index);
            InitButtonPosition(gameobj.transform, item);
            var button = gameobj.GetComponent<Button>();
            buttonList.Add(button);
            button.onClick.AddListener(() => 
            {
                OnButtonClick(button);
            });
            number--;
        }


    }

}
