/*
 * Binds one toggle entry to a feature type: it stores the type, shows its name and checkmark
 * color, joins the given toggle group and attaches the entry under a parent without keeping world
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Diva.Volume;

namespace Diva.Interface
{
    public class TransferFunction2FEntryInstance : MonoBehaviour
    {
        private FeatureType _filter_type;

        public Toggle _toggle;
        public Text _feature_label;
        public Image _checkmark_image;


        // Set filter
        public void SetFilter(FeatureType filter_type, ToggleGroup toggle_group, Transform parent, Color color)
        {
            _filter_type = filter_type;
            _checkmark_image.color = color;
            _feature_label.text = filter_type.ToString();
            _toggle.group = toggle_group;
            transform.SetParent(parent, false);
        }
    }
}
