/*
 * Plays a time series: four buttons raise play, pause, previous and next, and the frame slider
 * raises the chosen frame as a uint. UpdateData stores the PlayerData, then moves the slider to
 * the current frame without raising an event. It leaves the slider unchanged when there are fewer
 * than two frames.
 */
using UnityEngine;
using UnityEngine.UI;

using Diva.Events;

namespace Diva.Interface
{
    /// <summary>
    /// Playback of a time series: play, pause, step buttons and a frame slider.
    /// </summary>
    public class PlayerPanelInstance : AnnotationPanel
    {
        public Button _play_button;
        public Button _pause_button;
        public Button _previous_button;
        public Button _next_button;
        public Slider _frame_slider;

        public event NoParametersEventHandler OnPlayerPlay;
        public event NoParametersEventHandler OnPlayerPause;
        public event NoParametersEventHandler OnPlayerPrevious;
        public event NoParametersEventHandler OnPlayerNext;
        public event UintEventHandler OnPlayerFrame;

        public override void Initialize()
        {
            _widget_type = WidgetType.Player;

            _play_button.onClick.AddListener(() => { OnPlayerPlay?.Invoke(); });
            _pause_button.onClick.AddListener(() => { OnPlayerPause?.Invoke(); });
            _previous_button.onClick.AddListener(() => { OnPlayerPrevious?.Invoke(); });
            _next_button.onClick.AddListener(() => { OnPlayerNext?.Invoke(); });
            // Truncating cast, so a slider value of 4.6 becomes frame 4.
            _frame_slider.onValueChanged.AddListener((float value) => { OnPlayerFrame?.Invoke((uint)value); });
        }

        /// <summary>
        /// A single frame has nothing to play.
        /// </summary>
        public override bool DataExists()
        {
            // A null object passes the cast, which is why null is checked here. An object of any
            // other type throws InvalidCastException.
            PlayerData player_data = (PlayerData)_annotation_data;
            return player_data != null && player_data._number_of_frames > 1;
        }

        public override void UpdateData(object data)
        {
            PlayerData player_data = (PlayerData)data;
            // The data is stored before the check because DataExists reads the stored field, not
            // the argument.
            _annotation_data = player_data;

            if (!DataExists())
            {
                return;
            }

            // The slider follows the frame without asking for it again.
            _frame_slider.maxValue = player_data._number_of_frames - 1;
            // With 10 frames the slider spans 0 to 9, so _current_frame is zero-based. The maximum
            // is set first so that the frame is not clamped to the old range.
            _frame_slider.SetValueWithoutNotify(player_data._current_frame);
        }
    }
}
