/*
 * Keeps three toggles (spline, Gaussian mixture, asymmetric Gaussian mixture) showing exactly one
 * selected absorption curve type. SetAbsorptionCurveType turns on the toggle matching the given
 * type, turns the other two off, and registers the chosen toggle with the shared toggle group.
 * With adjust_toggles true, the changes go through isOn, so each toggle's onValueChanged listeners
 * fire. With it false, SetIsOnWithoutNotify changes only the shown state and no listener is told.
 */
namespace Diva.Interface
{
    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Utilities;
    
    public class AbsorptionCurveTypeInstance : MonoBehaviour
    {
        public Toggle _spline_curve;
        public Toggle _gmm_curve;
        public Toggle _asym_gmm_curve;
        public ToggleGroup _toggle_group;

        /// <summary>
        /// A curve_type outside the three cases matches no branch and leaves every toggle as it
        /// was.
        /// </summary>
        public void SetAbsorptionCurveType(AbsorptionCurveType curve_type, bool adjust_toggles = true)
        {
            if (adjust_toggles)
            {
                switch (curve_type)
                {
                    case AbsorptionCurveType.Spline:
                        // Listeners fire in the order these lines run: for Spline, the two other
                        // toggles report off before spline reports on. The other two cases
                        // interleave the off and on calls differently.
                        _gmm_curve.isOn = false;
                        _asym_gmm_curve.isOn = false;
                        _spline_curve.isOn = true;
                        // Only the toggle being turned on is registered with the group in each
                        // case.
                        _toggle_group.RegisterToggle(_spline_curve);
                        break;
                    case AbsorptionCurveType.GaussianMixtureModel:
                        _spline_curve.isOn = false;
                        _gmm_curve.isOn = true;
                        _asym_gmm_curve.isOn = false;
                        _toggle_group.RegisterToggle(_gmm_curve);
                        break;
                    case AbsorptionCurveType.AsymmetricGaussianMixtureModel:
                        _spline_curve.isOn = false;
                        _gmm_curve.isOn = false;
                        _asym_gmm_curve.isOn = true;
                        _toggle_group.RegisterToggle(_asym_gmm_curve);
                        break;
                }
            }
            else
            {
                switch (curve_type)
                {
                    case AbsorptionCurveType.Spline:
                        // Same selection as above but silent, so code that reacts to toggle
                        // changes is not re-triggered when the UI is brought in line with a value
                        // set elsewhere.
                        _gmm_curve.SetIsOnWithoutNotify(false);
                        _asym_gmm_curve.SetIsOnWithoutNotify(false);
                        _spline_curve.SetIsOnWithoutNotify(true);
                        _toggle_group.RegisterToggle(_spline_curve);
                        break;
                    case AbsorptionCurveType.GaussianMixtureModel:
                        _spline_curve.SetIsOnWithoutNotify(false);
                        _gmm_curve.SetIsOnWithoutNotify(true);
                        _asym_gmm_curve.SetIsOnWithoutNotify(false);
                        _toggle_group.RegisterToggle(_gmm_curve);
                        break;
                    case AbsorptionCurveType.AsymmetricGaussianMixtureModel:
                        _spline_curve.SetIsOnWithoutNotify(false);
                        _gmm_curve.SetIsOnWithoutNotify(false);
                        _asym_gmm_curve.SetIsOnWithoutNotify(true);
                        _toggle_group.RegisterToggle(_asym_gmm_curve);
                        break;
                }
            }
        }
    }
}
