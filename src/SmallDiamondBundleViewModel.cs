/*
 * Popup bound under SmallDiamondBundleViewModel; behaviour is inherited from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class SmallDiamondBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "SmallDiamondBundleViewModel"; }
    }
}
