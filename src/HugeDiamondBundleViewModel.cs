/*
 * Popup bound under HugeDiamondBundleViewModel; behaviour is inherited from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class HugeDiamondBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "HugeDiamondBundleViewModel"; }
    }
}
