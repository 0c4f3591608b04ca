/*
 * VIP popup bound under its own name. Its Pop is empty, so it never opens, never sets button state
 * and never runs callbacks.
 */
using UnityEngine;
using Gravity.DravoRo;
using Gravity.DataBinding;

public class VIPBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "VIPBundleViewModel"; }
    }

    public override void Pop(Gravity.DravoRo.PopupBuyButtonType buyBtn, PopupBuyButtonText buyBtnText, Gravity.DravoRo.PopupCloseButtonType closeBtn, bool enableFinger) {

        // 月卡状态不显示
    }
}
