/*
 * One selectable filter row in the filter list: it keeps its feature type, shows the type's name
 * as the label and joins the given toggle group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class FiltersEntryInstance : MonoBehaviour
	{
		private Volume.FeatureType _filter_type;

		public Toggle _toggle;
		public Text _feature_label;

		public void SetFilter( Volume.FeatureType filter_type, ToggleGroup toggle_group, Transform parent )
		{
			_filter_type = filter_type;

			_feature_label.text = filter_type + "";
			_toggle.group = toggle_group;

			transform.SetParent( parent, false );
		}

		public Volume.FeatureType GetFilter()
		{
			return _filter_type;
		}
	}
}
