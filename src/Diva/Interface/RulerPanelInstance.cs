/*
 * Lists ruler segments from RulerData. UpdateData clears the old rows, stores the data, and hides
 * the panel when no ruler has a point. Otherwise it builds one RulerEntryInstance per ruler, with
 * a point entry for each point. Per-point heights are summed to size each row and the scrolling
 * container. When a row's delete is confirmed, the row is destroyed and OnRulerDelete reports the
 * position of that ruler's first point.
 */
namespace Diva.Interface
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class RulerPanelInstance : AnnotationPanel
    {
        public ToggleGroup _toggle_group;
        public GameObject _ruler_entry_prefab;
        public Transform _entries;

        public event Vector3EventHandler OnRulerDelete;

        public override void Initialize()
        {
            _widget_type = WidgetType.Ruler;
        }

        public override bool DataExists()
        {
            // The cast expects _annotation_data to hold RulerData or null.
            RulerData rd = (RulerData)_annotation_data;
            if (rd == null || rd._rulers == null)
            {
                return false;
            }

            // The data counts as present once any ruler has a point; two empty rulers give false.
            for (int i = 0; i < rd._rulers.Length; ++i)
            {
                if (rd._rulers[i].Length != 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override void UpdateData(object data)
        {
            // Clears the previous rows while keeping the panel active. This also nulls
            // _annotation_data, which is reassigned next.
            ClearAnnotations(false);

            RulerData rd = (RulerData)data;
            _annotation_data = rd;

            if (!DataExists())
            {
                // No usable rulers: the panel is emptied and hidden.
                ClearAnnotations(true);
                Debug.Log("Ruler data is null");
                return;
            }

            List<RulerEntryInstance> ruler_entries = new List<RulerEntryInstance>();
            float parent_height = 0f;

            // Every ruler gets a row, even one with no points, which then gets height 0.
            for (int i = 0; i < rd._rulers.Length; ++i)
            {
                GameObject go = Instantiate(_ruler_entry_prefab);
                RulerEntryInstance rei = go.GetComponent<RulerEntryInstance>();
                rei.SetRulerEntry(i, _toggle_group, _entries);
                rei.OnRulerDelete += RulerDelete;

                float parent_point_height = 0f;

                for (int j = 0; j < rd._rulers[i].Length; ++j)
                {
                    Vector3 point = rd._rulers[i][j];
                    // The distance column measures from the previous point of the same ruler, and
                    // the first point shows 0. Example: points (0,0,0) then (3,4,0) give 0 and 5.
                    rei.SetPointEntry(j, point, j > 0 ? Vector3.Distance(point, rd._rulers[i][j - 1]) : 0f);
                    // The height added per point is read from the ruler row itself, before the
                    // resize below.
                    parent_point_height += go.GetComponent<RectTransform>().rect.height;
                }

                // The row, its points container and its background are all set to the same summed
                // height.
                go.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parent_point_height);
                rei._points_parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parent_point_height);
                rei._background_image.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parent_point_height);

                ruler_entries.Add(rei);
                parent_height += parent_point_height;
            }

            // The container height is the total over all rows, so the scroll area fits every
            // ruler.
            _entries.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parent_height);
        }

        public override void ClearAnnotations(bool deactivate)
        {
            // Runs from the last child down, destroying every existing row object.
            for (int i = _entries.childCount - 1; i >= 0; --i)
            {
                Destroy(_entries.GetChild(i).gameObject);
            }
            _annotation_data = null;
            // deactivate true hides the panel; false leaves it shown.
            gameObject.SetActive(!deactivate);
        }

        private void RulerDelete(object ruler_entry_object)
        {
            RulerEntryInstance rei = (RulerEntryInstance)ruler_entry_object;
            Destroy(rei.gameObject);
            // Listeners identify the deleted ruler by its first point's position, not by its
            // index.
            OnRulerDelete?.Invoke(rei._point_entries[0]._point_position);
        }
    }
}
