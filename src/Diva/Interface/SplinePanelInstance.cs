/*
 * Controls spline camera playback: play and pause buttons, loop and camera-link toggles, and speed
 * and duration sliders. Every control change raises a matching panel event carrying the control's
 * current value. UpdateData only stores the data and hides the panel when there is none; no
 * controls are filled from the data. Changing the camera-link toggle also shows or hides the
 * playback buttons, the sliders and the loop toggle.
 */
namespace Diva.Interface
{
    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class SplinePanelInstance : AnnotationPanel 
    {
        public Button _play_button;
        public Button _pause_button;
        public Toggle _loop_toggle;
        public Toggle _link_camera_toggle;
        public Slider _speed_slider;
        public Slider _duration_slider;

        public GameObject _sliders_group;
        public GameObject _buttons_group;
        public GameObject _toggles_group;

        public event BoolEventHandler OnSplineCameraLink;
        public event BoolEventHandler OnSplineLoopToggle;
        public event NoParametersEventHandler OnSplinePlay;
        public event NoParametersEventHandler OnSplineStop;
        public event FloatEventHandler OnSplineSpeedChange;
        public event FloatEventHandler OnSplineDurationChange;

        public override void Initialize()
        {
            _widget_type = WidgetType.Spline;

            _play_button.onClick.AddListener(() => { Play(); });
            _pause_button.onClick.AddListener(() => { Pause(); });
            // Each listener ignores the passed value; its handler reads the control directly,
            // which holds the same value at that moment.
            _loop_toggle.onValueChanged.AddListener( (bool onValue) => { LoopToggle(); } );
            _link_camera_toggle.onValueChanged.AddListener((bool onValue) => {LinkCameraToggle();});
            _speed_slider.onValueChanged.AddListener((float onValue) => { SpeedChange(); });
            _duration_slider.onValueChanged.AddListener((float onValue) => { DurationChange(); });
        }

        public override bool DataExists()
        {
            SplineData sd = (SplineData)_annotation_data;
            // Rotations and positions must both exist, but only positions are checked for
            // emptiness.
            if (sd == null ||
                sd._local_rotations == null ||
                sd._volume_positions == null)
            {
                return false;
            }

            if (sd._volume_positions.Length == 0)
            {
                return false;
            }

            return true;
        }

        public override void UpdateData(object data)
        {
            ClearAnnotations(false);

            SplineData sd = (SplineData)data;
            _annotation_data = sd;

            if (!DataExists())
            {
                ClearAnnotations(true);
                Debug.Log("Spline data is null");
                return;
            }
        }

        private void Play()
        {
            OnSplinePlay?.Invoke();
        }

        private void Pause()
        {
            // Pausing raises OnSplineStop; the panel has no separate pause event.
            OnSplineStop?.Invoke();
        }

        private void LoopToggle()
        {
            OnSplineLoopToggle?.Invoke(_loop_toggle.isOn);
        }

        private void LinkCameraToggle()
        {
            // The playback controls are shown only while the camera is linked, and their
            // visibility changes before listeners hear of the change.
            _buttons_group.SetActive(_link_camera_toggle.isOn);
            _sliders_group.SetActive(_link_camera_toggle.isOn);
            _loop_toggle.gameObject.SetActive(_link_camera_toggle.isOn);
            OnSplineCameraLink?.Invoke(_link_camera_toggle.isOn);
        }

        private void SpeedChange()
        {
            OnSplineSpeedChange?.Invoke(_speed_slider.value);
        }

        private void DurationChange()
        {
            OnSplineDurationChange?.Invoke(_duration_slider.value);
        }
    }
}
