/*
 * Popup bound under BigDiamondBundleViewModel; behaviour is inherited from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class BigDiamondBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "BigDiamondBundleViewModel"; }
    }
}
