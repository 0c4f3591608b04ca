/*
 * Popup bound under CoinBundleViewModel; all behaviour comes from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class CoinBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "CoinBundleViewModel"; }
    }
}
