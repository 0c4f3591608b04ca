/*
 * Popup bound under SXBBundleViewModel; all behaviour comes from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class SXBBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "SXBBundleViewModel"; }
    }
}
