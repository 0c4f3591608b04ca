/*
 * Popup bound under HJBundleViewModel; all behaviour comes from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class HJBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "HJBundleViewModel"; }
    }
}
