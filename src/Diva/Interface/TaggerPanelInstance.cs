/*
 * Shows per-colour tag counts from TaggerData in a fixed set of entries, and relays each entry's
 * save-mask press as OnTaggerSaveMask with the colour index. DataExists needs at least one colour
 * with a point; otherwise UpdateData hides the panel. UpdateData copies the counts into an array
 * sized by LABEL_COLORS and totals them. It then writes each entry's count, rounded percentage,
 * circle scale and colour.
 */
namespace Diva.Interface
{
    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class TaggerPanelInstance : AnnotationPanel
    {
        public TagEntryInstance[] _tagger_entries;

        public event UintEventHandler OnTaggerSaveMask;

        public override void Initialize()
        {
            _widget_type = WidgetType.Tagger;

            for (int i = 0; i < _tagger_entries.Length; ++i)
            {
                // Subscribing here means outside code needs only the panel's event, not one per
                // entry.
                _tagger_entries[i].OnTaggerSaveMask += TaggerSaveMask;
            }
        }

        public override bool DataExists()
        {
            TaggerData td = (TaggerData)_annotation_data;
            if (td == null || td._volume_positions == null)
            {
                return false;
            }

            // If every colour is empty, the data counts as absent and the panel is hidden.
            for (int i = 0; i < td._volume_positions.Length; ++i)
            {
                if (td._volume_positions[i].Length != 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override void UpdateData(object data)
        {
            ClearAnnotations(false);

            TaggerData td = (TaggerData)data;
            _annotation_data = td;

            if (!DataExists())
            {
                ClearAnnotations(true);
                Debug.Log("Tagger data is null");
                return;
            }

            // The array is sized by LABEL_COLORS, so colours with no position array keep a count
            // of 0, and entries read that 0.
            long[] volume_position_numbers = new long[Constants.LABEL_COLORS.Length];
            long total_points = 0;
            for (int i = 0; i < td._volume_positions.Length; ++i)
            {
                volume_position_numbers[i] = td._volume_positions[i].Length;
                total_points += volume_position_numbers[i];
            }

            for (int i = 0; i < _tagger_entries.Length; ++i)
            {
                // Example: counts 1 and 2 give a total of 3, shares 0.333 and 0.667, and labels
                // "33%" and "67%". A zero total gives 0 for every entry.
                float normalized_points = total_points == 0L ? 0f : volume_position_numbers[i] / (float)total_points;
                // The index is assigned directly and is read by the entry's button at click time.
                _tagger_entries[i]._color_index = (uint)i;
                _tagger_entries[i]._number.text = volume_position_numbers[i].ToString();
                _tagger_entries[i]._number.color = Constants.LABEL_COLORS[i];
                _tagger_entries[i]._percentage.text = Mathf.RoundToInt(normalized_points * 100f).ToString() + "%";
                _tagger_entries[i]._percentage.color = Constants.LABEL_COLORS[i];
                _tagger_entries[i]._circle_image.transform.localScale = new Vector3(normalized_points, normalized_points, 1f);
                _tagger_entries[i]._circle_image.color = Constants.LABEL_COLORS[i];
            }
        }

        /// <summary>
        /// Save mask button
        /// </summary>
        /// <param name="color_index"></param>
        private void TaggerSaveMask(uint color_index)
        {
            // Re-raises an entry's press to the panel's subscribers with that entry's colour
            // index.
            OnTaggerSaveMask?.Invoke(color_index);
        }
    }
}
