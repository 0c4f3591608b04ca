/*
 * Popup bound under FragmentBundleViewModel; behaviour is inherited from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class FragmentBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "FragmentBundleViewModel"; }
    }
}
