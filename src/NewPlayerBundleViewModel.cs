/*
 * Popup bound under NewPlayerBundleViewModel; its Pop formats Price instead of IntPrice.
 */
using UnityEngine;
using Gravity.DataBinding;

public class NewPlayerBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "NewPlayerBundleViewModel"; }
    }
}
