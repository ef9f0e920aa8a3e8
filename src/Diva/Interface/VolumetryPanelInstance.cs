/*
 * Lists volumetry annotations grouped by label colour. UpdateData removes the old rows. For each
 * colour slot j it then creates one VolumetryEntryInstance per distinct centre under
 * _color_gameobjects[j], sizes that group to its rows, and sizes the parent to the sum of all
 * groups. Deleting a row destroys it and re-raises the deletion as (colour index, centre), leaving
 * _annotation_data unchanged.
 */
using Diva.Events;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
    public class VolumetryPanelInstance : AnnotationPanel
    {
        public ToggleGroup _toggle_group;
        public GameObject _volumetry_entry_prefab;
        public GameObject _colors_parent;
        public GameObject[] _color_gameobjects;

        public event IntVector3EventHandler OnVolumetryDelete;

        public override void Initialize()
        {
            _widget_type = WidgetType.Volumetry;
        }

        public override bool DataExists()
        {
            VolumetryData volumetry_data = (VolumetryData)_annotation_data;
            // Data counts as present only if at least one colour slot holds an entry, so an array
            // of empty slots reads as no data.
            if (volumetry_data == null || volumetry_data._volumetries == null) { return false; }
            for (int i = 0; i < volumetry_data._volumetries.Length; i++)
            {
                if (volumetry_data._volumetries[i].Length > 0) { return true; }
            }
            return false;
        }

        public override void UpdateData(object data)
        {
            ClearAnnotations(false);
            VolumetryData volumetry_data = (VolumetryData)data;

            // This is assigned after the clear because ClearAnnotations nulls _annotation_data,
            // and DataExists reads that field.
            _annotation_data = volumetry_data;
            if (DataExists() == false)
            {
                ClearAnnotations(true);
                Debug.Log("Volumetry annotation data is null");
                return;
            }

            // _volumetries must have no more slots than LABEL_COLORS and _color_gameobjects, or
            // the indexing below throws.
            HashSet<Vector3>[] existents = new HashSet<Vector3>[Constants.LABEL_COLORS.Length];
            for (int i = 0; i < Constants.LABEL_COLORS.Length; i++) { existents[i] = new HashSet<Vector3>(); }
            for (int j = 0; j < volumetry_data._volumetries.Length; j++)
            {
                float height = 0f;
                for (int k = 0; k < volumetry_data._volumetries[j].Length; k++)
                {
                    Vector3 vector = new Vector3(volumetry_data._volumetries[j][k].x, volumetry_data._volumetries[j][k].y, volumetry_data._volumetries[j][k].z);
                    float radius = volumetry_data._volumetries[j][k].w;
                    // A repeated centre within one colour is skipped, so only its first radius is
                    // shown. The same centre in two colours gives two rows.
                    if (existents[j].Contains(vector) == false)
                    {
                        existents[j].Add(vector);
                        GameObject instance = Instantiate(_volumetry_entry_prefab);
                        VolumetryEntryInstance volumetry_entry_instance = instance.GetComponent<VolumetryEntryInstance>();
                        // The number shown is k + 1, the 1-based index in the source array, so
                        // skipped duplicates leave gaps. For example, entries 0, 1 (a duplicate)
                        // and 2 show as 1 and 3.
                        volumetry_entry_instance.SetEntry(k + 1, j, vector, radius, _toggle_group, _color_gameobjects[j].transform);
                        volumetry_entry_instance.OnVolumetryDelete += VolumetryDelete;
                        height += instance.GetComponent<RectTransform>().rect.height;
                    }
                }
                // Resize color gameobject
                _color_gameobjects[j].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }

            // Resize colors parent gameobject
            float _height = 0;
            // The sum covers every colour group, including any beyond _volumetries.Length, which
            // keep their previous height.
            for (int i = 0; i < _color_gameobjects.Length; i++)
            {
                _height += _color_gameobjects[i].GetComponent<RectTransform>().rect.height;
            }
            _colors_parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height);
        }

        public override void ClearAnnotations(bool deactivate)
        {
            // Delete children
            for (int i = 0; i < _color_gameobjects.Length; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount does not shrink
                // during this loop. Group heights are not reset here.
                for (int j = _color_gameobjects[i].transform.childCount - 1; j >= 0; j--)
                {
                    Destroy(_color_gameobjects[i].transform.GetChild(j).gameObject);
                }
            }
            _annotation_data = null;
            // Deactivate panel - if set
            gameObject.SetActive(!deactivate);
        }

        void VolumetryDelete(object volumetry_entry_object)
        {
            VolumetryEntryInstance volumetry_entry_instance = (VolumetryEntryInstance)volumetry_entry_object;

            // Delete visual representation in volumetry panel
            Destroy(volumetry_entry_instance.gameObject);

            // Invoke event
            OnVolumetryDelete?.Invoke(volumetry_entry_instance._color_index, volumetry_entry_instance._position);
        }
    }
}
