/*
 * Popup bound under YQHBundleViewModel; all behaviour comes from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class YQHBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "YQHBundleViewModel"; }
    }
}
