/*
 * Shows per-colour point counts from SelectorData in a fixed set of entries and forwards their
 * button presses. Initialize subscribes private relays to each entry's five handlers, and each
 * relay re-raises the matching panel event with the colour index. UpdateData totals the points
 * over all colours. For each entry it then writes the count and the rounded percentage and scales
 * a circle by that colour's share, coloured from Constants.LABEL_COLORS by index.
 */
namespace Diva.Interface
{
    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;
    using Diva.Utilities;

    public class SelectorPanelInstance : AnnotationPanel
    {
        public SelectorEntryInstance[] _selector_entries;

        public event UintEventHandler OnSelectorSaveMask;
        public event UintEventHandler OnSelectorSaveCrop;
        public event UintEventHandler OnSelectorSaveErase;
        public event UintEventHandler OnSelectorCrop;
        public event UintEventHandler OnSelectorErase;

        public override void Initialize()
        {
            _widget_type = WidgetType.Selector;

            // Each entry's five handlers are wired to the relays below, so outside code subscribes
            // once to the panel instead of to every entry.
            for (int i = 0; i < _selector_entries.Length; ++i)
            {
                _selector_entries[i].OnSelectorSaveMask += SelectorSaveMask;
                _selector_entries[i].OnSelectorSaveCrop += SelectorSaveCrop;
                _selector_entries[i].OnSelectorSaveErase += SelectorSaveErase;
                _selector_entries[i].OnSelectorCrop += SelectorCrop;
                _selector_entries[i].OnSelectorErase += SelectorErase;
            }
        }

        public override bool DataExists()
        {
            SelectorData sd = (SelectorData)_annotation_data;
            // Empty position arrays still count as data here, so the panel stays visible with 0%
            // everywhere.
            if (sd == null || sd._volume_positions == null)
            {
                return false;
            }

            return true;
        }

        public override void UpdateData(object data)
        {
            ClearAnnotations(false);

            SelectorData sd = (SelectorData)data;
            _annotation_data = sd;

            if (!DataExists())
            {
                ClearAnnotations(true);
                Debug.Log("Selector data is null");
                return;
            }

            // The sum is a long so large per-colour counts can be added without int overflow.
            long total_points = 0;
            for (int i = 0; i < sd._volume_positions.Length; ++i)
            {
                total_points += sd._volume_positions[i].Length;
            }

            // Entries index _volume_positions and LABEL_COLORS by their own index, so both need at
            // least as many items as there are entries.
            for (int i = 0; i < _selector_entries.Length; ++i)
            {
                // Example: counts 30, 10 and 0 give a total of 40, shares 0.75, 0.25 and 0, and
                // labels "75%", "25%" and "0%". A total of zero gives 0 for every entry instead of
                // dividing by zero.
                float normalized_points = total_points == 0L ? 0f : sd._volume_positions[i].Length / (float)total_points;
                _selector_entries[i].SetColorIndex((uint)i);
                _selector_entries[i]._number.text = sd._volume_positions[i].Length.ToString();
                _selector_entries[i]._number.color = Constants.LABEL_COLORS[i];
                // Rounding means the labels need not sum to 100; three equal counts show 33% each.
                _selector_entries[i]._percentage.text = Mathf.RoundToInt(normalized_points * 100f).ToString() + "%";
                _selector_entries[i]._percentage.color = Constants.LABEL_COLORS[i];
                // A colour holding every point has scale 1, and a colour with none shrinks to
                // nothing.
                _selector_entries[i]._circle_image.transform.localScale = new Vector3(normalized_points, normalized_points, 1f);
                _selector_entries[i]._circle_image.color = Constants.LABEL_COLORS[i];
            }
        }

        private void SelectorSaveMask(uint color_index)
        {
            OnSelectorSaveMask?.Invoke(color_index);
        }

        private void SelectorSaveCrop(uint color_index)
        {
            OnSelectorSaveCrop?.Invoke(color_index);
        }

        private void SelectorSaveErase(uint color_index)
        {
            OnSelectorSaveErase?.Invoke(color_index);
        }

        private void SelectorCrop(uint color_index)
        {
            OnSelectorCrop?.Invoke(color_index);
        }

        private void SelectorErase(uint color_index)
        {
            OnSelectorErase?.Invoke(color_index);
        }
    }
}
