/*
 * Shows one row of the volumetry list. It stores a sphere's number, centre and colour slot, and
 * displays its coordinates and volume. When the user confirms in a yes/no dialog, it raises
 * OnVolumetryDelete with itself as the sender. SetEntry fills the row and parents it, and
 * VolumetryPanelInstance subscribes to the delete event.
 */
using Diva.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
    public class VolumetryEntryInstance : MonoBehaviour
    {
        public int _number;
        public Vector3 _position;
        public int _color_index;

        public Text _number_text;
        public Text _x;
        public Text _y;
        public Text _z;
        public Text _volume;

        public Image _background_image;
        public Button _delete_button;

        public Toggle _toggle;

        public event ObjectEventHandler OnVolumetryDelete;

        private void Awake()
        {
            _delete_button.onClick.AddListener(() =>
            {
                Globals.YesNoChoice("Delete volumetry?", () => { VolumetryDelete(); }, null);
            });
        }

        public void SetEntry(int number, int color_index, Vector3 vector, float radius, ToggleGroup toggle_group, Transform parent)
        {
            _position = vector;

            _number = number;
            _color_index = color_index;

            _number_text.text = number.ToString();
            _x.text = vector.x.ToString("0.0");
            _y.text = vector.y.ToString("0.0");
            _z.text = vector.z.ToString("0.0");
            // 4.1887903 is 4π/3, so this is the sphere volume in cubic radius units scaled by
            // 0.001. For example, radius 10 gives 4188.79 × 0.001, shown as "4.2 cm³ (ø 20.0 mm)".
            _volume.text = (4.1887903f * radius * radius * radius * 0.001f).ToString("0.0") + " cm³ (ø " + (radius * 2f).ToString("0.0") + " mm)";

            Color color = Constants.LABEL_COLORS[color_index];
            // color_index must be a valid index into LABEL_COLORS. The background keeps only a
            // faint tint of the label colour.
            color.a = 0.125f;
            _background_image.color = color;

            _toggle.group = toggle_group;

            transform.SetParent(parent, false);
        }

        void VolumetryDelete()
        {
            // Invoke event
            OnVolumetryDelete?.Invoke(this);
        }
    }
}
