/*
 * Keeps a level-map scroll view, and a marker that follows the player's head, in step with the
 * player's current level. On Start it reads the cached level ID and picks one of three scroll
 * views and canvas layouts by chapter. It records that level's node position and hooks enable,
 * scroll and button events. Enabling a scroll view either snaps it straight to the node or sets a
 * target that Update eases toward over `duration` seconds. Scroll changes move the head marker
 * with the content and show a top or bottom button when the head is culled off-screen. The enable
 * flags, `currentLevelNode` and the viewport sizes are shared state that InitData must fill before
 * any of this runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Gravity.DravoRo;

public class UILevelScrollAssist : MonoBehaviour
{
    /// <summary>
    /// Added to the head marker's anchored position in both InitFollowHead and UpdatePlayerScroll.
    /// </summary>
    [SerializeField] public Vector2 offset;
    [SerializeField] public Button topButton;
    [SerializeField] public Button bottomButton;
    [SerializeField] public UIScrollRect swordLegendScroll;
    [SerializeField] public UIScrollRect barracksScroll;
    [SerializeField] public UIScrollRect dragonValleyScroll;

    private CanvasData curCanvasData;
    private Vector3 currentLevelNode;
    private Vector3 initPlayerPosition;
    /// <summary>
    /// `maxHeight` is the scrollable range (canvas height minus viewport height) that turns a pixel
    /// offset into a normalized scroll value; `scrollGap` holds the content's last read vertical
    /// offset.
    /// </summary>
    private float targetNormalizedPosition, halfViewPortHeight, halfViewPortWidth, scrollGap, maxHeight;
    /// <summary>
    /// At most one of these becomes true, chosen by chapter in InitData; every chapter-specific
    /// branch below tests them in this order.
    /// </summary>
    private bool enableBeast = false, enablePool = false, enableValley = false;
    /// <summary>
    /// Set by InitScroll; Update animates only after it is true.
    /// </summary>
    private bool enableInited = false;

    #region init
    private void Start()
    {
        useAnimator = true;
        // InitData must run first so the enable flags, node position and viewport sizes exist
        // before any listener or coroutine reads them.
        InitData();
        if (swordLegendScroll != null)
        {
            swordLegendScroll.OnEnableEvent.AddListener(OnEnableInitScroll);
            swordLegendScroll.onValueChanged.AddListener(UpdatePlayerScroll);
        }
        if (barracksScroll != null)
        {
            barracksScroll.OnEnableEvent.AddListener(OnEnableInitScroll);
            barracksScroll.onValueChanged.AddListener(UpdatePlayerScroll);
        }
        if (dragonValleyScroll != null)
        {
            dragonValleyScroll.OnEnableEvent.AddListener(OnEnableInitScroll);
            dragonValleyScroll.onValueChanged.AddListener(UpdatePlayerScroll);
        }
        if (topButton != null)
        {
            topButton.onClick.AddListener(ButtonSetPosition);
        }
        if (bottomButton != null)
        {
            bottomButton.onClick.AddListener(ButtonSetPosition);
        }
        // Places the head marker only if no InitScroll pass has completed yet.
        if (!enableInited) StartCoroutine(InitFollowHead());
    }

    private void OnDestroy()
    {
        if (swordLegendScroll != null)
        {
            swordLegendScroll.OnEnableEvent.RemoveListener(OnEnableInitScroll);
            swordLegendScroll.onValueChanged.RemoveListener(UpdatePlayerScroll);
        }
        if (barracksScroll != null)
        {
            barracksScroll.OnEnableEvent.RemoveListener(OnEnableInitScroll);
            barracksScroll.onValueChanged.RemoveListener(UpdatePlayerScroll);
        }
        if (dragonValleyScroll != null)
        {
            dragonValleyScroll.OnEnableEvent.RemoveListener(OnEnableInitScroll);
            dragonValleyScroll.onValueChanged.RemoveListener(UpdatePlayerScroll);
        }
        if (topButton != null)
        {
            topButton.onClick.RemoveListener(ButtonSetPosition);
        }
        if (bottomButton != null)
        {
            bottomButton.onClick.RemoveListener(ButtonSetPosition);
        }
    }

    /// <summary>
    /// Exits early when no canvas data is assigned, leaving every enable flag false.
    /// </summary>
    private void InitData()
    {
        if (canvasDataList == null)
            return;

        var gameStateManager = GameStateManager.Instance;
        int cacheId = PlayerCharacter.Instance.PlayerMsg.CacheLevelID;
        // Clamps the cached level into 1..LevelNodeList.Count so a zero or out-of-range cache
        // still resolves to a level.
        int cacheLevelID = Mathf.Clamp(cacheId, 1, gameStateManager.LevelNodeList.Count);
        Gravity.DravoRo.LevelData levelData = Gravity.DravoRo.GameDataSet.Instance.GetLevelData(cacheLevelID);

        int chapterID = levelData.ChapterID;
        int index = 0;
        // Each chapter's levels map to node indices inside that chapter's canvas. Chapter 2
        // subtracts 13, so level 14 becomes node index 1. Any other chapter sets no flag and
        // leaves `curCanvasData` null.
        switch (chapterID)
        {
            case 1:
                curCanvasData = canvasDataList[0];
                // Example: canvas height 3000 and viewport height 800 give maxHeight 2200 and
                // halfViewPortHeight 400.
                maxHeight = curCanvasData.height - swordLegendScroll.viewport.rect.height;
                halfViewPortHeight = swordLegendScroll.viewport.rect.height / 2;
                halfViewPortWidth = swordLegendScroll.viewport.rect.width / 2;
                index = cacheLevelID - 1;
                enableBeast = true;
                break;
            case 2:
                curCanvasData = canvasDataList[1];
                maxHeight = curCanvasData.height - barracksScroll.viewport.rect.height;
                halfViewPortHeight = barracksScroll.viewport.rect.height / 2;
                halfViewPortWidth = barracksScroll.viewport.rect.width / 2;
                index = cacheLevelID - 13;
                enablePool = true;
                break;
            case 3:
                curCanvasData = canvasDataList[2];
                maxHeight = curCanvasData.height - dragonValleyScroll.viewport.rect.height;
                halfViewPortHeight = dragonValleyScroll.viewport.rect.height / 2;
                halfViewPortWidth = dragonValleyScroll.viewport.rect.width / 2;
                index = cacheLevelID - 25;
                enableValley = true;
                break;
            default:
                break;
        }

        if (curCanvasData == null)
            return;

        // Takes the first node whose index matches; if none matches, `currentLevelNode` keeps its
        // zero default.
        foreach (var node in curCanvasData.nodeList)
        {
            if (node.index == index)
            {
                currentLevelNode = node.anchoredPosition;
                break;
            }
        }
    }
    #endregion

    #region script relative
    //for follow player head
    [SerializeField] public RectTransform followHead;
    //for player head renderer
    [SerializeField] public CanvasRenderer playerHeadRenderer;
    //for anim result scroll
    [SerializeField] public CanvasData[] canvasDataList;
    [SerializeField] public float duration = 2f;
    [SerializeField] public bool useAnimator = true;
    private float timer = 0f;
    /// <summary>
    /// Runs when a registered scroll view is enabled. It starts both the scroll-to-node pass and
    /// the head visibility check, each of which waits one frame.
    /// </summary>
    private void OnEnableInitScroll(int index)
    {
        JudgeUseAnimator();
        StartCoroutine(InitScroll());
        StartCoroutine(ShowPlayer());
    }

    /// <summary>
    /// Shifts the head marker by the content's vertical offset so it stays over the same level node
    /// while the list scrolls.
    /// </summary>
    private void UpdatePlayerScroll(Vector2 delta)
    {
        if (enableBeast)
        {
            scrollGap = swordLegendScroll.content.anchoredPosition.y;
        }
        else if (enablePool)
        {
            scrollGap = barracksScroll.content.anchoredPosition.y;
        }
        else if (enableValley)
        {
            scrollGap = dragonValleyScroll.content.anchoredPosition.y;
        }
        followHead.anchoredPosition = new Vector2(offset.x + initPlayerPosition.x, scrollGap + offset.y + initPlayerPosition.y);

        float value2 = Mathf.Abs(scrollGap);
        // While the head renderer is culled (off-screen), the button that points toward the node
        // is shown. The node is above the view when its y exceeds the absolute scroll offset;
        // otherwise the bottom button is shown.
        if (playerHeadRenderer.cull)
        {
            if (currentLevelNode.y > value2)
            {
                topButton.gameObject.SetActive(true);
                bottomButton.gameObject.SetActive(false);
            }
            else
            {
                topButton.gameObject.SetActive(false);
                bottomButton.gameObject.SetActive(true);
            }
        }
        else
        {
            ResetButton();
        }
    }

    private void ResetButton()
    {
        if (topButton.gameObject.activeSelf)
        {
            topButton.gameObject.SetActive(false);
        }
        if (bottomButton.gameObject.activeSelf)
        {
            bottomButton.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Scrolls back to the current level when either the top or bottom button is clicked, then
    /// hides both buttons on the next frame.
    /// </summary>
    private void ButtonSetPosition()
    {

        JudgeUseAnimator();
        if (useAnimator)
        {
            StartCoroutine(InitScroll());
        }

        else
        {
            // Moves the node to the vertical middle of the viewport and clamps to 0 for nodes near
            // the start. With node y 1500, half height 400 and maxHeight 2200, this gives 1100 /
            // 2200 = 0.5.
            float currentCenter = currentLevelNode.y - halfViewPortHeight;
            currentCenter = currentCenter < 0 ? 0 : currentCenter;

            if (enableBeast)
            {
                swordLegendScroll.verticalNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
            else if (enablePool)
            {
                barracksScroll.verticalNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
            else if (enableValley)
            {
                dragonValleyScroll.verticalNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
        }


        StartCoroutine(DelayResetButton());
    }

    /// <summary>
    /// Refreshes `scrollGap` from the active scroll view as an absolute value, then sets
    /// `useAnimator` to true before returning.
    /// </summary>
    private void JudgeUseAnimator()
    {
        float value2 = Mathf.Abs(currentLevelNode.y);
        if (enableBeast)
        {
            scrollGap = Mathf.Abs(swordLegendScroll.content.anchoredPosition.y);
        }
        else if (enablePool)
        {
            scrollGap = Mathf.Abs(barracksScroll.content.anchoredPosition.y);
        }
        else if (enableValley)
        {
            scrollGap = Mathf.Abs(dragonValleyScroll.content.anchoredPosition.y);
        }

        useAnimator = true;
    }

    /// <summary>
    /// Waits a frame so the scroll views' active states have settled. It hides the head and both
    /// buttons if the active chapter's scroll view is inactive; otherwise it shows the head.
    /// </summary>
    private IEnumerator ShowPlayer()
    {
        yield return null;
        if (enableBeast && !swordLegendScroll.gameObject.activeSelf)
        {
            followHead.gameObject.SetActive(false);
            ResetButton();
        }
        else if (enablePool && !barracksScroll.gameObject.activeSelf)
        {
            followHead.gameObject.SetActive(false);
            ResetButton();
        }
        else if (enableValley && !dragonValleyScroll.gameObject.activeSelf)
        {
            followHead.gameObject.SetActive(false);
            ResetButton();
        }
        else
        {
            followHead.gameObject.SetActive(true);
        }
    }
    private IEnumerator DelayResetButton()
    {
        yield return null;
        ResetButton();
    }

    /// <summary>
    /// Waits a frame, then puts the head at the node plus `offset`. It stores the node as
    /// `initPlayerPosition`, the base that UpdatePlayerScroll adds scroll offsets to.
    /// </summary>
    private IEnumerator InitFollowHead()
    {
        yield return null;
        float currentCenterX = currentLevelNode.x - halfViewPortWidth;
        float currentCenterY = currentLevelNode.y - halfViewPortHeight;
        followHead.anchoredPosition = new Vector2(currentLevelNode.x + offset.x, currentLevelNode.y + offset.y);
        initPlayerPosition = new Vector2(currentLevelNode.x, currentLevelNode.y);
    }

    /// <summary>
    /// Computes the same centered, clamped normalized position as ButtonSetPosition. With animation
    /// on and a new target, it only stores the target for Update to ease toward; otherwise it snaps
    /// the scroll view there directly.
    /// </summary>
    private IEnumerator InitScroll()
    {
        yield return null;
        float currentCenter = currentLevelNode.y - halfViewPortHeight;
        currentCenter = currentCenter < 0 ? 0 : currentCenter;

        if (enableBeast)
        {
            // The Equals check means a repeat request for an unchanged target skips the animation
            // and snaps instead.
            if (useAnimator && !targetNormalizedPosition.Equals(Mathf.Clamp01(currentCenter / maxHeight)))
            {
                targetNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
            else
            {
                swordLegendScroll.verticalNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
        }
        else if (enablePool)
        {
            if (useAnimator && !targetNormalizedPosition.Equals(Mathf.Clamp01(currentCenter / maxHeight)))
            {
                targetNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
            else
            {
                barracksScroll.verticalNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
        }
        else if (enableValley)
        {
            if (useAnimator && !targetNormalizedPosition.Equals(Mathf.Clamp01(currentCenter / maxHeight)))
            {
                targetNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
            else
            {
                dragonValleyScroll.verticalNormalizedPosition = Mathf.Clamp01(currentCenter / maxHeight);
            }
        }
        enableInited = true;
        StartCoroutine(DelayResetButton());
    }


    /// <summary>
    /// Eases the active scroll view toward `targetNormalizedPosition` each frame, using a lerp
    /// factor of timer/duration that grows from 0 to 1.
    /// </summary>
    private void Update()
    {
        if (useAnimator && enableInited)
        {
            timer += Time.deltaTime;
            // Stops the animation once `duration` elapses, even if the target has not been
            // reached.
            if (timer >= duration)
            {
                useAnimator = false;
                timer = 0;
            }

            if (enableBeast)
            {
                swordLegendScroll.verticalNormalizedPosition = Mathf.Lerp(swordLegendScroll.verticalNormalizedPosition,
                                                                    targetNormalizedPosition, timer / duration);

                // Also stops at either end of the range (0 or 1), since the scroll view cannot
                // move past them toward a target lying beyond.
                if (Mathf.Approximately(swordLegendScroll.verticalNormalizedPosition, targetNormalizedPosition)
                    || Mathf.Approximately(swordLegendScroll.verticalNormalizedPosition, 0)
                    || Mathf.Approximately(swordLegendScroll.verticalNormalizedPosition, 1))
                {
                    useAnimator = false;
                    timer = 0;
                }

            }
            else if (enablePool)
            {
                barracksScroll.verticalNormalizedPosition = Mathf.Lerp(barracksScroll.verticalNormalizedPosition,
                                                                targetNormalizedPosition, timer / duration);

                if (Mathf.Approximately(barracksScroll.verticalNormalizedPosition, targetNormalizedPosition)
                    || Mathf.Approximately(barracksScroll.verticalNormalizedPosition, 0)
                    || Mathf.Approximately(barracksScroll.verticalNormalizedPosition, 1))
                {
                    useAnimator = false;
                    timer = 0;
                }
            }
            else if (enableValley)
            {
                dragonValleyScroll.verticalNormalizedPosition = Mathf.Lerp(dragonValleyScroll.verticalNormalizedPosition,
                                                                    targetNormalizedPosition, timer / duration);

                if (Mathf.Approximately(dragonValleyScroll.verticalNormalizedPosition, targetNormalizedPosition)
                    || Mathf.Approximately(dragonValleyScroll.verticalNormalizedPosition, 0)
                    || Mathf.Approximately(dragonValleyScroll.verticalNormalizedPosition, 1))
                {
                    useAnimator = false;
                    timer = 0;
                }
            }
        }
    }
    #endregion
}
