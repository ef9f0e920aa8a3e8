/*
 * Unity component that gathers a view's feature components (samplers, clippers, grids, desktop
 * clipper, scaler, orientation label, tracker, flashlight, screen captures and projections),
 * mostly assigned in the Inspector, with on/off flags beside several of them. When this component
 * is destroyed, it destroys eleven of the referenced components.
 */
using Valve.VR;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.View
{
    public class ViewInstance : MonoBehaviour
    {
        public bool _view_button_enabled;

        [Header("Basic Sampler")]
        public bool _basic_sampler_enabled;
        public Sampler.BasicSamplerInstance _basic_sampler_instance;

        [Header("Sampler")]
        public bool _sampler_enabled;
        public Sampler.SamplerInstance _sampler_instance;

        [Header("Grids")]
        public Grids.GridsInstance _grids_instance;

        [Header("Desktop Clipper")]
        public DesktopClipper.DesktopClipperInstance _desktop_clipper_instance;

        [Header("Scaler")]
        public Scaler.ScalerInstance _scaler_instance;

        [Header("Orientation Label")]
        public OrientationLabel.OrientationLabelInstance _orientation_label_instance;

        [Header("Tracker")]
        public Tracker.TrackerInstance _tracker_instance;

        [Header("Basic Clipper")]
        public bool _basic_clipper_enabled;
        public Clipper.BasicClipperInstance _basic_clipper_instance;

        [Header("Clipper")]
        public bool _clipper_enabled;
        public Clipper.ClipperInstance _clipper_instance;

        [Header("Flashlight")]
        public bool _flashlight_enabled;
        public Flashlight.FlashlightInstance _flashlight_instance;

        [Header("Screen Captures")]
        public ScreenCapture.ScreenCaptureInstance _screen_captures_instance;

        [Header("Projections")]
        public bool _projections_enabled;
        public Projections.ProjectionsInstance _projections_instance;

        /// <summary>
        /// Destroy on a Component removes just that component from its GameObject, leaving the
        /// GameObject and its other components in place.
        /// </summary>
        private void OnDestroy()
        {
            // Unity defers Destroy until after the current update loop, so the order of these
            // calls does not change which component goes first.
            Destroy(_basic_clipper_instance);
            Destroy(_clipper_instance);
            Destroy(_basic_sampler_instance);
            Destroy(_sampler_instance);
            Destroy(_grids_instance);
            Destroy(_desktop_clipper_instance);
            Destroy(_tracker_instance);
            Destroy(_flashlight_instance);
            Destroy(_projections_instance);
            Destroy(_scaler_instance);
            Destroy(_orientation_label_instance);
        }
    }
}
