/*
 * Toggles four volume overlays: the box, the grids, the spheres scaler and the orientation label.
 * Each button flips its indicator image and then raises that overlay's event with the image's new
 * state. The indicator's active flag is the only record of whether an overlay is on.
 */
using Diva.Events;
using Diva.Utilities;
using Diva.Volume;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
    public class VolumePanelInstance : AnnotationPanel
	{
        public Button _box_button;
        public Button _grids_button;
        public Button _spheres_button;
        public Button _orientation_button;

        public GameObject _box_image;
        public GameObject _grids_image;
        public GameObject _spheres_image;
        public GameObject _orientation_image;

        public event BoolEventHandler OnVolumeToggleBox;
        public event BoolEventHandler OnVolumeToggleGrids;
        public event BoolEventHandler OnVolumeToggleScaler;
        public event BoolEventHandler OnVolumeToggleOrientationLabel;

        /// <summary>
        /// Only grids and spheres are forced off here. The box and orientation indicators keep
        /// whatever state the prefab gives them.
        /// </summary>
        public override void Initialize()
        {
            _widget_type = WidgetType.Annotations;

            _box_button.onClick.AddListener(() => ToggleBox());
            _grids_button.onClick.AddListener(() => ToggleGrids());
            _spheres_button.onClick.AddListener(() => ToggleScaler());
            _orientation_button.onClick.AddListener(() => ToggleOrientationLabel());

            _grids_image.SetActive(false);
            _spheres_image.SetActive(false);
        }

        /// <summary>
        /// Always true; the panel does not depend on data.
        /// </summary>
        public override bool DataExists()
        {
            return true;
        }

        /// <summary>
        /// Intentionally empty; incoming data does not change the toggles.
        /// </summary>
        public override void UpdateData(System.Object data)
        {
        }

        #region TOGGLES
        /// <summary>
        /// The flip happens first, so the event carries the new state. Each toggle method below
        /// follows this order.
        /// </summary>
        private void ToggleBox()
        {
            _box_image.SetActive(!_box_image.activeSelf);
            OnVolumeToggleBox?.Invoke(_box_image.activeSelf);
        }

        private void ToggleGrids()
        {
            _grids_image.SetActive(!_grids_image.activeSelf);
            OnVolumeToggleGrids?.Invoke(_grids_image.activeSelf);
        }

        /// <summary>
        /// The spheres button drives the scaler event.
        /// </summary>
        private void ToggleScaler()
        {
            _spheres_image.SetActive(!_spheres_image.activeSelf);
            OnVolumeToggleScaler?.Invoke(_spheres_image.activeSelf);
        }

        private void ToggleOrientationLabel()
        {
            _orientation_image.SetActive(!_orientation_image.activeSelf);
            OnVolumeToggleOrientationLabel?.Invoke(_orientation_image.activeSelf);
        }
        #endregion
    }
}
