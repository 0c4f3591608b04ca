/*
 * Popup bound under ZWJBundleViewModel; all behaviour comes from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class ZWJBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "ZWJBundleViewModel"; }
    }
}
