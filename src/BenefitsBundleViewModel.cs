/*
 * Popup bound under BenefitsBundleViewModel; all behaviour comes from BaseBundleViewModel.
 */
using UnityEngine;
using Gravity.DataBinding;

public class BenefitsBundleViewModel : BaseBundleViewModel {

    protected override string BindName {
        get { return "BenefitsBundleViewModel"; }
    }
}
