/*
 * One row in the ruler list. It shows its number, joins a shared toggle group, and spawns a point
 * entry under _points_parent for each point passed to SetPointEntry. Deleting asks for yes/no
 * confirmation, then raises OnRulerDelete with itself, so the owning panel can remove it.
 */
namespace Diva.Interface
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class RulerEntryInstance : MonoBehaviour
    {
        public int _ruler_number;
        public Text _ruler_number_text;
        public Image _background_image;
        public Button _delete_button;
        public Toggle _toggle;

        public Transform _points_parent;
        public GameObject _point_entry_prefab;
        public List<PointEntryInstance> _point_entries = new List<PointEntryInstance>();

        public event ObjectEventHandler OnRulerDelete;

        private void Awake()
        {
            // Only the yes callback deletes; the no callback is null, so declining does nothing.
            _delete_button.onClick.AddListener(() => { Globals.YesNoChoice("Delete ruler segment?", () => { RulerDelete(); }, null); });
        }

        public void SetRulerEntry(int ruler_number, ToggleGroup toggle_group, Transform parent_transform)
        {
            _ruler_number = ruler_number;
            // _ruler_number stays zero-based, while the label is one-based: index 0 shows "1".
            _ruler_number_text.text = (ruler_number + 1).ToString();
            _toggle.group = toggle_group;
            // Passing false keeps the row's local layout values instead of preserving its world
            // position.
            this.transform.SetParent(parent_transform, false);
        }

        public void SetPointEntry(int point_number, Vector3 volume_position, float distance)
        {
            PointEntryInstance pei = Instantiate(_point_entry_prefab).GetComponent<PointEntryInstance>();
            pei.SetEntry(point_number, volume_position, distance, _points_parent);
            // Entries are kept in insertion order, so index 0 is the ruler's first point, which
            // the panel reads on deletion.
            _point_entries.Add(pei);
        }

        private void RulerDelete()
        {
            OnRulerDelete?.Invoke(this);
        }
    }
}
