/*
 * Popup bound under PetBundleViewModel; all behaviour comes from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class PetBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "PetBundleViewModel"; }
    }
}
