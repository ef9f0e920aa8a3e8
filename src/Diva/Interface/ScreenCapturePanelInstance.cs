/*
 * Shows a grid of screen capture thumbnails from ScreenCaptureData. UpdateData adds a tile only
 * for file paths not already in _capture_hashset, then sizes the container for rows of four.
 * Deleting a tile destroys it, drops its path from the set, and raises OnScreenCaptureDelete with
 * that path.
 */
namespace Diva.Interface
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class ScreenCapturePanelInstance : AnnotationPanel
    {
        public GameObject _capture_entry_prefab;
        public Transform _capture_parent;

        /// <summary>
        /// Holds the file paths that currently have a tile, which keeps repeated UpdateData calls
        /// from duplicating tiles.
        /// </summary>
        private HashSet<string> _capture_hashset = new HashSet<string>();
        private int _captures_per_row = 4;

        public event StringEventHandler OnScreenCaptureDelete;

        public override void Initialize()
        {
            _widget_type = WidgetType.ScreenCapture;
        }

        public override bool DataExists()
        {
            ScreenCaptureData scd = (ScreenCaptureData)_annotation_data;
            // Both arrays must exist, and only the texture count is checked for emptiness. Paths
            // are read at the same indices as textures.
            if (scd == null || scd._capture_textures == null || scd._file_paths == null)
            {
                return false;
            }

            if (scd._capture_textures.Length == 0)
            {
                return false;
            }

            return true;
        }

        public override void UpdateData(object data)
        {
            ClearAnnotations(false);

            ScreenCaptureData scd = (ScreenCaptureData)data;
            _annotation_data = scd;

            if (!DataExists())
            {
                ClearAnnotations(true);
                Debug.Log("ScreenCapture data is null");
                return;
            }

            for (int i = 0; i < scd._capture_textures.Length; ++i)
            {
                // A path already present is skipped, including a path repeated within the same
                // data.
                if (!_capture_hashset.Contains(scd._file_paths[i]))
                {
                    ScreenCaptureEntryInstance sce = Instantiate(_capture_entry_prefab).GetComponent<ScreenCaptureEntryInstance>();
                    sce.SetEntry(scd._file_paths[i], scd._capture_textures[i], _capture_parent);
                    sce.OnScreenCaptureDelete += ScreenCaptureDelete;
                    _capture_hashset.Add(scd._file_paths[i]);
                }
            }

            float entry_height = _capture_entry_prefab.GetComponent<RectTransform>().rect.height;
            // Height is the number of rows times the entry height, with rows = ceil(tile count /
            // 4). Example: 9 tiles at height 100 give 3 * 100 = 300. The count comes from the set,
            // so it covers all live tiles, not only this batch.
            _capture_parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Ceil((float)_capture_hashset.Count / (float)_captures_per_row) * entry_height);
        }

        private void ScreenCaptureDelete(object screen_capture_object)
        {
            ScreenCaptureEntryInstance sce = (ScreenCaptureEntryInstance)screen_capture_object;
            Destroy(sce.gameObject);
            // The path is removed before listeners are told, so a later UpdateData with the same
            // path creates a fresh tile.
            _capture_hashset.Remove(sce._file_path);
            OnScreenCaptureDelete?.Invoke(sce._file_path);
        }
    }
}
