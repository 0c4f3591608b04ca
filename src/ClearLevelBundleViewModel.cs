/*
 * Popup bound under ClearLevelBundleViewModel; behaviour is inherited from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class ClearLevelBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "ClearLevelBundleViewModel"; }
    }
}
