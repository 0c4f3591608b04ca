/*
 * Owns the bundle popups on one game object. Awake gathers every BaseBundleViewModel component on
 * popItemObject into a table keyed by package category, and subscribes to the server's popup
 * reply. A popup is shown either directly through PopItemWithNoramlState with normal button
 * states, or when a successful reply names a category, with the reply's button states. In both
 * paths, callbacks are handed to the chosen view model before Pop runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Gravity.DravoRo;

public partial class PopManager : MonoBehaviour
{
    public GameObject popItemObject;

    Dictionary<PackageCategoryFlag, BaseBundleViewModel> giftPopDictionary;

    string pendingMessageboxName;
    Action pendingEnter;
    Action<bool> pendingExit;

    private static PopManager instance = null;
    /// <summary>
    /// Falls back to a scene search when Awake has not set the instance yet.
    /// </summary>
    public static PopManager Instance {
        get { 
            if (instance == null) {
                instance = FindObjectOfType<PopManager>();
            }
            return instance;
        }
    }

    void Awake() {
        instance = this;

        giftPopDictionary = new Dictionary<PackageCategoryFlag, BaseBundleViewModel>();

        BaseBundleViewModel[] baseBundles = popItemObject.GetComponents<BaseBundleViewModel>();
        foreach (var giftItem in baseBundles) {
            // Gives each popup a link back to this manager before it is indexed.
            giftItem.listener = this;
            giftPopDictionary.Add(giftItem.packageCategory, giftItem);
        }
        
        ClientService client = ClientService.Instance;
        client.ReplyPopupEvent += OnReplyPopupEvent;
    }

    void OnDestroy() {
        ClientService client = ClientService.Instance;
        client.ReplyPopupEvent -= OnReplyPopupEvent;

        instance = null;
    }
    
    /// <summary>
    /// Returns null for a category with no popup.
    /// </summary>
    public BaseBundleViewModel GetBaseBundleViewModel(PackageCategoryFlag flag) {
        BaseBundleViewModel viewModel = null;

        if (!giftPopDictionary.TryGetValue(flag, out viewModel)) {
            // 数据错误, 容错处理
        }

        return viewModel;
    }

    public void PopItemWithNoramlState(PackageCategoryFlag category, Action enter, Action<bool> exit) {
        // 检查packageType是否有效
        BaseBundleViewModel giftItemViewModel;
        if (!giftPopDictionary.TryGetValue(category, out giftItemViewModel)) {
            return;
        }

        // Callbacks are passed only if at least one is set; when both are null, the view model
        // keeps its earlier ones.
        if (enter != null || exit != null) {
            giftItemViewModel.SetCallback(enter, exit);
        }

        giftItemViewModel.Pop(PopupBuyButtonType.Normal, PopupBuyButtonText.Normal, PopupCloseButtonType.Normal, false);
    }

    private void OnReplyPopupEvent(ReplyPopupResult result, PopupReplyMessage replyMsg) {
        // On a failed reply, the pending enter callback runs and the pending exit callback
        // receives false, without any popup.
        if (result != ReplyPopupResult.Success) {
            if (pendingEnter != null) {
                pendingEnter();
            }
            if (pendingExit != null) {
                pendingExit(false);
            }
            return;
        }

        BaseBundleViewModel giftItemViewModel = null;

        // 检查packageType是否有效
        if (!giftPopDictionary.TryGetValue(replyMsg.PackageType, out giftItemViewModel)) {
            return;
        }

        // 检查当前是否有待弹出的礼包

        if (pendingEnter != null || pendingExit != null) {
            giftItemViewModel.SetCallback(pendingEnter, pendingExit);
        }

        giftItemViewModel.Pop(replyMsg.BuyBtnState, replyMsg.BuyBtnText, 
            replyMsg.CloseBtnState, replyMsg.EnableFinger);

        // Pending state is cleared only after a successful pop.
        pendingMessageboxName = string.Empty;
        pendingEnter = null;
        pendingExit = null;
    }
}
