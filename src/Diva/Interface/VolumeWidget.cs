/*
 * Builds and drives one volume entry in a list UI: it instantiates a prefab, shows a shortened
 * file name, and manages up to four channel buttons, annotation icons and a panel of tool
 * sub-panels for that volume. Initialize must run first. It stores the volume id, builds the UI
 * and hooks private forwarders to the sub-panel events. Each forwarder raises a public event with
 * the stored id placed before the panel's own arguments. Public setters and Edit methods push
 * values the other way, into those sub-panels. Click, color and panel-toggle methods index
 * channels from 0, while ActivateChannelIcon and DeactivateChannelIcon take a 1-based number.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Diva.Utilities;
using Diva.Scene;
using Diva.Events;

namespace Diva.Interface {
    /// <summary>
    /// T is only stored and handed back as the first argument of the raised events, so any type can
    /// serve as the volume id. The class has no base type, so it is a plain object created with
    /// new, and its lifetime is separate from the GameObject it builds.
    /// </summary>
    public class VolumeWidget<T> {
        /// <summary>
        /// Set by Initialize and placed first in every event the private forwarders raise; before
        /// Initialize it holds default(T).
        /// </summary>
        private T _volume_id;
        /// <summary>
        /// Component on the instantiated prefab that exposes its buttons, text and annotation
        /// panel. Most methods dereference it, so Initialize has to run before any of them.
        /// </summary>
        private VolumeWidgetInstance _volume_widget_instance;
        /// <summary>
        /// Root of the prefab copy made by Initialize. A second Initialize call assigns a new copy
        /// here and leaves the earlier one in the scene.
        /// </summary>
        public GameObject _widget;
        /// <summary>
        /// Longest name shown unchanged. Longer names are cut to _max_length - 3 = 57 characters
        /// plus "...", so the visible name stays at 60 characters after the leading space.
        /// </summary>
        private const int _max_length = 60;
        public event UintEventHandler<T> OnVolumeChannelSave;
        /// <summary>
        /// Raised on two paths: a left click on a channel button, invoked directly, and the
        /// transfer function panel's channel change, invoked with ?.Invoke. The channel is 0-based
        /// on both.
        /// </summary>
        public event UintEventHandler<T> OnVolumeChannelSelection;
        /// <summary>
        /// Raised only by a right click on a channel button, with a direct call, so it needs a
        /// subscriber once channels are clickable.
        /// </summary>
        public event UintEventHandler<T> OnVolumeChannelToggle;
        /// <summary>
        /// Raised by the main widget button with a direct call. A handler must be attached before
        /// the user can click.
        /// </summary>
        public event GenericEventHandler<T> OnVolumeSelection;
        /// <summary>
        /// Hover events, raised with ?.Invoke from the instance's pointer events, so leaving them
        /// unsubscribed does nothing.
        /// </summary>
        public event GenericEventHandler<T> OnVolumeMouseEnter;
        public event GenericEventHandler<T> OnVolumeMouseLeave;
        /// <summary>
        /// Raised after the save-metadata or delete-metadata event, never on its own.
        /// </summary>
        public event GenericEventHandler<T> OnVolumeDeletion;
        /// <summary>
        /// The two metadata events come from VolumeDeletionDialog's first two choices and are
        /// invoked directly, so both need subscribers.
        /// </summary>
        public event GenericEventHandler<T> OnDeleteVolumeMetadata;
        public event GenericEventHandler<T> OnSaveVolumeMetadata;
        /// <summary>
        /// The four JSON events are fed by every icon that AddWidgetIcon creates. They carry the
        /// Enum exactly as the icon supplied it.
        /// </summary>
        public event EnumEventHandler<T> OnVolumeJSONOpen;
        public event EnumEventHandler<T> OnVolumeJSONSave;
        public event EnumEventHandler<T> OnVolumeJSONExport;
        public event EnumEventHandler<T> OnVolumeJSONDelete;
        /// <summary>
        /// Mask, crop and erase events from the tagger and selector panels, each carrying the
        /// panel's color index.
        /// </summary>
        public event UintEventHandler<T> OnTaggerSaveMask;
        public event UintEventHandler<T> OnSelectorSaveMask;
        public event UintEventHandler<T> OnSelectorSaveErase;
        public event UintEventHandler<T> OnSelectorSaveCrop;
        public event UintEventHandler<T> OnSelectorCrop;
        public event UintEventHandler<T> OnSelectorErase;
        /// <summary>
        /// Volume display toggles, forwarding the bool state from the volume panel.
        /// </summary>
        public event BoolEventHandler<T> OnVolumeToggleBox;
        public event BoolEventHandler<T> OnVolumeToggleGrids;
        public event BoolEventHandler<T> OnVolumeToggleScaler;
        public event BoolEventHandler<T> OnVolumeToggleOrientationLabel;
        /// <summary>
        /// Player controls; only OnPlayerFrame carries a value, the frame number.
        /// </summary>
        public event GenericEventHandler<T> OnPlayerPlay;
        public event GenericEventHandler<T> OnPlayerPause;
        public event GenericEventHandler<T> OnPlayerPrevious;
        public event GenericEventHandler<T> OnPlayerNext;
        public event UintEventHandler<T> OnPlayerFrame;
        public event ObjectEventHandler<T> OnDeleteRuler;
        public event ObjectEventHandler<T> OnDeleteCounter;
        /// <summary>
        /// Spline controls. Speed and duration pass a float; camera link and loop pass a bool.
        /// </summary>
        public event GenericEventHandler<T> OnSplinePlay;
        public event GenericEventHandler<T> OnSplineStop;
        public event FloatEventHandler<T> OnSplineSpeedChange;
        public event FloatEventHandler<T> OnSplineDurationChange;
        public event BoolEventHandler<T> OnSplineCameraLink;
        public event BoolEventHandler<T> OnSplineLoopToggle;
        public event GenericEventHandler<T> OnFilmPrevious;
        public event GenericEventHandler<T> OnFilmPlay;
        public event GenericEventHandler<T> OnFilmPause;
        public event GenericEventHandler<T> OnFilmNext;
        public event UintEventHandler<T> OnFilmFrame;
        /// <summary>
        /// Filter events. Apply passes the chosen filter as an Enum; reset passes only the id.
        /// </summary>
        public event EnumEventHandler<T> OnFilterApply;
        public event GenericEventHandler<T> OnFilterReset;
        public event GenericEventHandler<T> OnOpenTrajectory;
        public event GenericEventHandler<T> OnExportTrajectory;
        /// <summary>
        /// Carries two floats, forwarded from the trajectory panel as a minimum and a maximum.
        /// </summary>
        public event FloatFloatEventHandler<T> OnTimeStepChange;
        public event FloatEventHandler<T> OnPointSizeChange;
        /// <summary>
        /// Voxel learning events pass their payload on as the same object reference, typed only as
        /// object.
        /// </summary>
        public event ObjectEventHandler<T> OnVoxelLearningTrain;
        public event ObjectEventHandler<T> OnVoxelLearningInfer;
        /// <summary>
        /// Scale, brightness and diffuse events carry a float; quality and bricks carry a uint.
        /// </summary>
        public event FloatEventHandler<T> OnXScaleChange;
        public event FloatEventHandler<T> OnYScaleChange;
        public event FloatEventHandler<T> OnZScaleChange;
        public event FloatEventHandler<T> OnGlobalScaleChange;
        public event FloatEventHandler<T> OnBrightnessChange;
        public event FloatEventHandler<T> OnDiffuseChange;
        public event UintEventHandler<T> OnQualityChange;
        public event UintEventHandler<T> OnBricksChange;
        /// <summary>
        /// Deletion events from the counter, ruler and volumetry panels. Counter and volumetry add
        /// a color index to the position; the ruler sends only a position.
        /// </summary>
        public event IntVector3EventHandler<T> OnCounterDelete;
        public event Vector3EventHandler<T> OnRulerDelete;
        public event IntVector3EventHandler<T> OnVolumetryDelete;
        public event StringEventHandler<T> OnScreenCaptureDelete;
        /// <summary>
        /// One-dimensional transfer function events. After the id, the first argument is always the
        /// 0-based channel.
        /// </summary>
        public event UintFloatEventHandler<T> OnTransferFunctionChannelAlphaChange;
        public event GenericEventHandler<T> OnTransferFunctionMouseLeave;
        public event UintColorIntEnumEventHandler<T> OnTransferFunctionEmissionPointAddition;
        public event UintUintIntEnumEventHandler<T> OnTransferFunctionEmissionPointChange;
        public event UintUintColorEnumEventHandler<T> OnTransferFunctionEmissionPointColorChange;
        public event UintUintFloatEnumEventHandler<T> OnTransferFunctionEmissionPointOpacityChange;
        public event UintColorsEnumEventHandler<T> OnTransferFunctionColormapChange;
        public event UintUintEventHandler<T> OnTransferFunctionEmissionPointDeletion;
        public event UintFloatIntEventHandler<T> OnTransferFunctionAbsorptionPointAddition;
        public event UintUintFloatIntEventHandler<T> OnTransferFunctionAbsorptionPointChange;
        public event UintUintEventHandler<T> OnTransferFunctionAbsorptionPointDeletion;
        public event UintUintFloatBoolEventHandler<T> OnTransferFunctionAbsorptionPointParameterChange;
        public event UintEnumEventHandler<T> OnTransferFunctionChangeAbsorptionCurve;
        public event UintBoolEventHandler<T> OnTransferFunctionLockInitialization;
        public event UintTexture2DFloatFloatEventHandler<T> OnTransferFunctionLockSamplingChange;
        public event UintEventHandler<T> OnTransferFunctionLockEmissionPointColorChange;
        /// <summary>
        /// Two-feature transfer function events. Where there is an index after the id, it is a blob
        /// index, not a channel.
        /// </summary>
        public event GenericEventHandler<T> OnTransferFunction2F;
        public event EnumEnumEventHandler<T> OnTransferFunction2FComputeHistogram;
        public event NoParametersEventHandler<T> OnTransferFunction2FMouseLeave;
        public event UintIntColorEventHandler<T> OnTransferFunction2FEmissionPointAddition;
        public event UintUintIntEventHandler<T> OnTransferFunction2FEmissionPointChange;
        public event UintUintColorEventHandler<T> OnTransferFunction2FEmissionPointColorChange;
        public event UintUintFloatEventHandler<T> OnTransferFunction2FEmissionPointOpacityChange;
        public event UintColorsEventHandler<T> OnTransferFunction2FColormapChange;
        public event UintUintEventHandler<T> OnTransferFunction2FEmissionPointDeletion;
        public event FloatEventHandler<T> OnTransferFunction2FAlphaChange;
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobAddition;
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobChange;
        public event UintEventHandler<T> OnTransferFunction2FBlobDeletion;
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobRadiusChange;
        public event UintFloatEventHandler<T> OnTransferFunction2FBlobRotationChange;
        public event UintFloatEventHandler<T> OnTransferFunction2FBlobOpacityChange;

        // TMP

        public void SetColor(Color c) {
            (_volume_widget_instance._image.GetComponent(typeof(Image)) as Image).color = c;
        }

        // Initialization

        public void Initialize(T volume_id, string text, RectTransform parent) {

            // Stored before any listener is attached. The lambdas below read the field when
            // clicked, so they see this value.
            _volume_id = volume_id;

            // create widget

            GameObject volume_widget_prefab = Resources.Load("Diva/Interface/VolumeListWidget/VolumeWidget", typeof(GameObject)) as GameObject;
            // Each call makes a new copy from the Resources prefab; the loaded asset itself is not
            // changed.
            _widget = GameObject.Instantiate(volume_widget_prefab);
            // SetParent with one argument keeps the object's world position while moving it under
            // the caller's RectTransform.
            _widget.transform.SetParent(parent);

            // create instance of widget to access children

            _volume_widget_instance = _widget.GetComponent(typeof(VolumeWidgetInstance)) as VolumeWidgetInstance;

            // set text

            if (text.Length > _max_length) {
                // text must not be null, since its Length is read first. Example: a 75-character
                // name becomes a space, its first 57 characters and "...", 61 characters in all.
                _volume_widget_instance._filename_text.text = " " + text.Substring(0, _max_length - 3) + "...";
            } else {
                // Names of 60 characters or fewer are shown whole. The leading space is added in
                // both branches.
                _volume_widget_instance._filename_text.text = " " + text;
            }

            // adding events
            // widget

            _volume_widget_instance._widget_button.onClick.AddListener(
                () => {
                    // Direct call rather than ?.Invoke, so clicking with no subscriber throws.
                    OnVolumeSelection(_volume_id);
                }
            );

            // parameters panel

            _volume_widget_instance._visualization_parameters.onClick.AddListener(
                () => {
                    // Same toggle logic as a channel's transfer function panel, but for the
                    // Parameters panel.
                    ToggleParametersPanel();
                }
            );

            // delete

            _volume_widget_instance._delete.onClick.AddListener(
                () => {
                    // Passes the stored id. The dialog decides the order of the metadata and
                    // deletion events.
                    VolumeDeletionDialog(_volume_id);
                }
            );

            // The instance reports hover through its own parameterless events. These two methods
            // add the volume id before re-raising them.
            _volume_widget_instance.OnPointerEnterEvent += EmitPointerEnterEvent;
            _volume_widget_instance.OnPointerExitEvent += EmitPointerExitEvent;

            // annotation widgets

            _volume_widget_instance._annotation_panel._counter_panel_instance.OnCounterDelete += CounterDelete;
            // From here on, each sub-panel event is wired to a private method of this class that
            // raises the matching public event with _volume_id in front.
            _volume_widget_instance._annotation_panel._ruler_panel_instance.OnRulerDelete += RulerDelete;
            _volume_widget_instance._annotation_panel._volumetry_panel_instance.OnVolumetryDelete += VolumetryDelete;
            // Tagger and selector events all carry a uint color index, forwarded unchanged.
            _volume_widget_instance._annotation_panel._tagger_panel_instance.OnTaggerSaveMask += TaggerSaveMask;
            _volume_widget_instance._annotation_panel._selector_panel_instance.OnSelectorSaveMask += SelectorSaveMask;
            _volume_widget_instance._annotation_panel._selector_panel_instance.OnSelectorSaveErase += SelectorSaveErase;
            _volume_widget_instance._annotation_panel._selector_panel_instance.OnSelectorSaveCrop += SelectorSaveCrop;
            _volume_widget_instance._annotation_panel._selector_panel_instance.OnSelectorCrop += SelectorCrop;
            _volume_widget_instance._annotation_panel._selector_panel_instance.OnSelectorErase += SelectorErase;

            // volume panel

            _volume_widget_instance._annotation_panel._volume_panel_instance.OnVolumeToggleBox += VolumeToggleBox;
            // Volume panel toggles pass their bool straight through.
            _volume_widget_instance._annotation_panel._volume_panel_instance.OnVolumeToggleGrids += VolumeToggleGrids;
            _volume_widget_instance._annotation_panel._volume_panel_instance.OnVolumeToggleScaler += VolumeToggleScaler;
            _volume_widget_instance._annotation_panel._volume_panel_instance.OnVolumeToggleOrientationLabel += VolumeToggleOrientationLabel;

            // player panel

            _volume_widget_instance._annotation_panel._player_panel_instance.OnPlayerPlay += PlayerPlay;
            // Player panel: play, pause, next and previous forward only the id; frame adds the
            // frame number.
            _volume_widget_instance._annotation_panel._player_panel_instance.OnPlayerPause += PlayerPause;
            _volume_widget_instance._annotation_panel._player_panel_instance.OnPlayerNext += PlayerNext;
            _volume_widget_instance._annotation_panel._player_panel_instance.OnPlayerPrevious += PlayerPrevious;
            _volume_widget_instance._annotation_panel._player_panel_instance.OnPlayerFrame += PlayerFrame;

            // spline panel

            _volume_widget_instance._annotation_panel._spline_panel_instance.OnSplinePlay += SplinePlay;
            // Spline panel wiring. The camera-link handler differs from the rest: it also shows or
            // hides the file buttons.
            _volume_widget_instance._annotation_panel._spline_panel_instance.OnSplineStop += SplineStop;
            _volume_widget_instance._annotation_panel._spline_panel_instance.OnSplineSpeedChange += SplineSpeedChange;
            _volume_widget_instance._annotation_panel._spline_panel_instance.OnSplineDurationChange += SplineDurationChange;
            // SplineCameraLinkToggle changes UI state before forwarding, so a panel raising this
            // event also changes this widget's layout.
            _volume_widget_instance._annotation_panel._spline_panel_instance.OnSplineCameraLink += SplineCameraLinkToggle;
            _volume_widget_instance._annotation_panel._spline_panel_instance.OnSplineLoopToggle += SplineLoopToggle;

            // filters panel

            _volume_widget_instance._annotation_panel._filters_panel_instance.OnFilterApply += FilterApply;
            // Filter panel: apply carries an Enum, reset nothing extra.
            _volume_widget_instance._annotation_panel._filters_panel_instance.OnFilterReset += FilterReset;

            // trajectory panel

            _volume_widget_instance._annotation_panel._point_cloud_trajectory_panel_instance.OnOpenTrajectory += OpenTrajectory;
            // Trajectory panel wiring. The maximum time step travels the other way, through
            // SetMaxTimeStep.
            _volume_widget_instance._annotation_panel._point_cloud_trajectory_panel_instance.OnExportTrajectory += ExportTrajectory;
            _volume_widget_instance._annotation_panel._point_cloud_trajectory_panel_instance.OnTimeStepChange += TimeStepChange;
            _volume_widget_instance._annotation_panel._point_cloud_trajectory_panel_instance.OnPointSizeChange += PointSizeChange;

            // semantic labeling panel

            _volume_widget_instance._annotation_panel._voxel_learning_panel_instance.OnVoxelLearningTrain += VoxelLearningTrain;
            // Voxel learning events forward an untyped payload.
            _volume_widget_instance._annotation_panel._voxel_learning_panel_instance.OnVoxelLearningInfer += VoxelLearningInfer;

            // parameters panel

            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnXScaleChange += ParametersXScaleChange;
            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnYScaleChange += ParametersYScaleChange;
            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnZScaleChange += ParametersZScaleChange;
            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnGlobalScaleChange += ParametersGlobalScaleChange;
            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnBrightnessChange += ParametersBrightnessChange;
            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnDiffuseChange += ParametersDiffuseChange;
            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnQualityChange += ParametersQualityChange;
            _volume_widget_instance._annotation_panel._parameters_panel_instance.OnBricksChange += ParametersBricksChange;

            // screen capture panel

            _volume_widget_instance._annotation_panel._screen_capture_panel_instance.OnScreenCaptureDelete += ScreenCaptureDelete;

            // transfer function panel

            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionAbsorptionPointAddition += TransferFunctionAbsorptionPointAddition;
            // Transfer function panel wiring; the handlers keep the panel's argument order and add
            // the id in front.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionAbsorptionPointChange += TransferFunctionAbsorptionPointChange;
            // The panel's channel change goes to OnVolumeChannelSelection, the same event a left
            // click on a channel button raises, so listeners handle both alike.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionChannelChange += TransferFunctionChannelChange;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionAbsorptionPointDeletion += TransferFunctionAbsorptionPointDeletion;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionAbsorptionPointParameterChange += TransferFunctionAbsorptionPointParameterChange;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionChangeAbsorptionCurve += TransferFunctionChangeAbsorptionCurve;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionChannelAlphaChange += TransferFunctionChannelAlphaChange;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionColormapChange += TransferFunctionColormapChange;
            // Emission point events also pass the transfer function type Enum; absorption point
            // events do not.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionEmissionPointAddition += TransferFunctionEmissionPointAddition;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionEmissionPointChange += TransferFunctionEmissionPointChange;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionEmissionPointColorChange += TransferFunctionEmissionPointColorChange;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionEmissionPointDeletion += TransferFunctionEmissionPointDeletion;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionEmissionPointOpacityChange += TransferFunctionEmissionPointOpacityChange;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionMouseLeave += TransferFunctionMouseLeave;
            // Lock events: initialization passes a status bool, and sampling change passes a
            // texture plus two rates.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionLockInitialization += TransferFunctionLockInitialization;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionLockSamplingChange += TransferFunctionLockSamplingChange;
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.OnTransferFunctionLockEmissionPointColorChange += TransferFunctionLockEmissionPointColorChange;

            // transfer function 2f panel

            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2F += TransferFunction2F;
            // Two-feature panel wiring. Blob and emission point events are keyed by blob index.
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FComputeHistogram += TransferFunction2FComputeHistogram;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FEmissionPointAddition += TransferFunction2FEmissionPointAddition;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FEmissionPointChange += TransferFunction2FEmissionPointChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FEmissionPointColorChange += TransferFunction2FEmissionPointColorChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FEmissionPointOpacityChange += TransferFunction2FEmissionPointOpacityChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FColormapChange += TransferFunction2FColormapChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FEmissionPointDeletion += TransferFunction2FEmissionPointDeletion;
            // The two-feature alpha change carries only a float, with no channel or blob index.
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FAlphaChange += TransferFunction2FAlphaChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FBlobAddition += TransferFunction2FBlobAddition;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FBlobChange += TransferFunction2FBlobChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FBlobDeletion += TransferFunction2FBlobDeletion;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FBlobRadiusChange += TransferFunction2FBlobRadiusChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FBlobRotationChange += TransferFunction2FBlobRotationChange;
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.OnTransferFunction2FBlobOpacityChange += TransferFunction2FBlobOpacityChange;
        }

        /// <summary>
        /// In VR mode only a message is shown and no event is raised, so the volume stays open.
        /// </summary>
        public void VolumeDeletionDialog(T volume_id) {
            if (Globals._vr_enabled) {
                Globals.ShowModalWindow("Switch to Desktop mode before closing image");
                return;
            }

            // Three callbacks, in order. The first raises save-metadata then deletion, the second
            // raises delete-metadata then deletion, and the third does nothing, so the volume
            // remains.
            Globals.YesNoCancelChoice("Save metadata?",
                () => {
                    // The metadata event is raised before the deletion event, so its handlers run
                    // before any deletion handler does.
                    OnSaveVolumeMetadata(volume_id);
                    // Direct calls: OnSaveVolumeMetadata and OnVolumeDeletion must have
                    // subscribers before this choice is made.
                    OnVolumeDeletion(volume_id);
                },
                () => {
                    // Same order as the first choice, with the metadata discarded instead of
                    // saved.
                    OnDeleteVolumeMetadata(volume_id);
                    OnVolumeDeletion(volume_id);
                },
                () => {

                }
            );
            
        }

        /// <summary>
        /// Uses ?.Invoke, so hovering with no subscriber does nothing.
        /// </summary>
        private void EmitPointerEnterEvent() {
            OnVolumeMouseEnter?.Invoke(_volume_id);
        }

        /// <summary>
        /// Mirror of the enter handler for the pointer leaving the widget.
        /// </summary>
        private void EmitPointerExitEvent() {
            OnVolumeMouseLeave?.Invoke(_volume_id);
        }

        /// <summary>
        /// A number_of_channels above 4 shows all four buttons. A value of 0 hides them all and
        /// shrinks the channel container to zero width.
        /// </summary>
        public void ActivateChannels(uint number_of_channels, bool single_channel = false) {

            // Array position fixes the index: element i is channel i, the same 0-based value given
            // to the emitter and used by SetChannelColor.
            Button[] channel_array = {
                _volume_widget_instance._channel1, _volume_widget_instance._channel2, _volume_widget_instance._channel3, _volume_widget_instance._channel4
            };

            // Counts the buttons shown by the loop; the loop bound caps it at 4.
            int active_channels = 0;

            for (uint i = 0; i < 4; i++) {
                if (i < number_of_channels) {
                    var btn = channel_array[i];

                    // The button is shown and made clickable again even if DeactivateChannelIcon
                    // hid it earlier.
                    btn.gameObject.SetActive(true);
                    btn.interactable = true;

                    var image = btn.image;
                    var color = image.color;
                    // Alpha back to 1 so a channel dimmed to 0.3 by a right click looks on again.
                    color.a = 1;
                    image.color = color;

                    // Each shown button gets an emitter carrying its 0-based index. Clicks reach
                    // OnChannelPointerClickEvent with that index. A button keeps one emitter
                    // however often this method shows it.
                    var channel_click_event = btn.gameObject.GetComponent(typeof(ChannelClickEventEmitter)) as ChannelClickEventEmitter;
                    if (channel_click_event == null) {
                        channel_click_event = btn.gameObject.AddComponent(typeof(ChannelClickEventEmitter)) as ChannelClickEventEmitter;
                    }
                    // Reassigned on every call, so a reused emitter reports this button's current
                    // index.
                    channel_click_event._channel = i;

                    // Removing before adding leaves exactly one subscription of this handler
                    // however often ActivateChannels runs. Removing a handler that is not
                    // subscribed does nothing.
                    channel_click_event.OnPointerClickEvent -= OnChannelPointerClickEvent;
                    channel_click_event.OnPointerClickEvent += OnChannelPointerClickEvent;

                    active_channels++;
                } else {
                    // Hidden buttons keep any emitter and subscription they already have; they are
                    // only taken out of view.
                    channel_array[i].gameObject.SetActive(false);
                }
            }

            // Channel1's rect width and height are used for all four buttons.
            float channel_width = _volume_widget_instance._channel1.GetComponent<RectTransform>().rect.width;
            float channel_height = _volume_widget_instance._channel1.GetComponent<RectTransform>().rect.height;
            // Example: 3 channels, each 24 wide and 20 high, give a 72 by 20 container. This uses
            // the loop's count, which still includes the second button when single_channel hides
            // it below.
            _volume_widget_instance._channels.GetComponent<RectTransform>().sizeDelta = new Vector2(active_channels * channel_width, channel_height);

            // The label gains the width of each unused slot. With 3 channels of width 24 it grows
            // by (4 - 3) * 24 = 24. It starts from its current width, so each call adds to the
            // previous result.
            var filename_rect = _volume_widget_instance._filename_text.GetComponent<RectTransform>().rect;
            _volume_widget_instance._filename_text.GetComponent<RectTransform>().sizeDelta
                = new Vector2(filename_rect.width + (4 - active_channels) * channel_width, channel_height);

            // This runs after the loop. When single_channel is true the second channel button is
            // hidden, and when it is false the button is shown only if number_of_channels covers it.
            _volume_widget_instance._channel2.gameObject.SetActive(single_channel == true ? false : number_of_channels > 1);

        }

        /// <summary>
        /// channel_number is 1-based here: 1 selects channel1. A value of 0 wraps to uint.MaxValue
        /// and, like values above 4, falls outside the array and throws.
        /// </summary>
        public void ActivateChannelIcon(uint channel_number) {
            Button[] channel_array = {
                _volume_widget_instance._channel1, _volume_widget_instance._channel2, _volume_widget_instance._channel3, _volume_widget_instance._channel4
            };

            // Sets only visibility, interactability and alpha. The click emitter and its index
            // come from ActivateChannels.
            channel_array[channel_number - 1].gameObject.SetActive(true);
            channel_array[channel_number - 1].interactable = true;

            var image = channel_array[channel_number - 1].image;
            var color = channel_array[channel_number - 1].image.color;
            // Alpha 1 matches the "on" look that the right-click handler toggles against.
            color.a = 1;
            image.color = color;
        }

        public void DeactivateChannelIcon(uint channel_number) {
            Button[] channel_array = {
                _volume_widget_instance._channel1, _volume_widget_instance._channel2, _volume_widget_instance._channel3, _volume_widget_instance._channel4
            };

            // Also 1-based. It only hides the button; color and any emitter stay as they were.
            channel_array[channel_number - 1].gameObject.SetActive(false);
        }

        // channel click event

        public void OnChannelPointerClickEvent(PointerEventData event_data, uint channel) {
            // channel is the 0-based index set on the emitter by ActivateChannels. Left click
            // selects, right click toggles, and other mouse buttons do nothing.
            if (event_data.button == PointerEventData.InputButton.Left) {
                // Selection is raised before the panel toggles, and with a direct call, so a
                // subscriber is required.
                OnVolumeChannelSelection(_volume_id, channel);
                // The same left click opens that channel's transfer function panel, or closes it
                // if it is already open.
                ToggleTransferFunctionPanel(channel);

            } else if (event_data.button == PointerEventData.InputButton.Right) {
                // Raised first, before the icon changes, with a direct call that needs a
                // subscriber.
                OnVolumeChannelToggle(_volume_id, channel);
                // The icon is only dimmed or restored when the event records a pressed object.
                if (event_data.pointerPress != null) {
                    Color current_color;
                    // A channel outside 0 to 3 still raises the toggle event but matches no case,
                    // so no icon changes.
                    switch (channel) {
                        case 0:
                            current_color = _volume_widget_instance._channel1.image.color;
                            // Alpha above 0.5 counts as on and drops to 0.3; anything else goes
                            // back to 1. Example: 1 becomes 0.3, and a second right click turns
                            // 0.3 back into 1.
                            current_color.a = current_color.a > 0.5f ? 0.3f : 1;

                            _volume_widget_instance._channel1.image.color = current_color;
                            break;
                        case 1:
                            current_color = _volume_widget_instance._channel2.image.color;
                            current_color.a = current_color.a > 0.5f ? 0.3f : 1;

                            _volume_widget_instance._channel2.image.color = current_color;
                            break;
                        case 2:
                            current_color = _volume_widget_instance._channel3.image.color;
                            current_color.a = current_color.a > 0.5f ? 0.3f : 1;

                            _volume_widget_instance._channel3.image.color = current_color;
                            break;
                        case 3:
                            current_color = _volume_widget_instance._channel4.image.color;
                            current_color.a = current_color.a > 0.5f ? 0.3f : 1;

                            _volume_widget_instance._channel4.image.color = current_color;
                            break;
                    }

                }
            }
        }

        // json delete

        private void JSONOpen(Enum widget_type_enum) {
            // The JSON forwarders are subscribed per icon in AddWidgetIcon, not in Initialize, and
            // pass the Enum on unchanged.
            OnVolumeJSONOpen?.Invoke(_volume_id, widget_type_enum);
        }

        private void JSONSave(Enum widget_type_enum) {
            OnVolumeJSONSave?.Invoke(_volume_id, widget_type_enum);
        }

        private void JSONExport(Enum widget_type_enum) {
            OnVolumeJSONExport?.Invoke(_volume_id, widget_type_enum);
        }

        private void JSONDelete(Enum widget_type_enum) {
            OnVolumeJSONDelete?.Invoke(_volume_id, widget_type_enum);
        }

        // anotation widgets

        private void TaggerSaveMask(uint color_index) {
            // Tagger and selector forwarders add the id in front of the color index.
            OnTaggerSaveMask?.Invoke(_volume_id, color_index);
        }

        private void SelectorSaveMask(uint color_index) {
            OnSelectorSaveMask?.Invoke(_volume_id, color_index);
        }

        private void SelectorSaveErase(uint color_index) {
            OnSelectorSaveErase?.Invoke(_volume_id, color_index);
        }

        private void SelectorSaveCrop(uint color_index) {
            OnSelectorSaveCrop?.Invoke(_volume_id, color_index);
        }

        private void SelectorCrop(uint color_index) {
            OnSelectorCrop?.Invoke(_volume_id, color_index);
        }

        private void SelectorErase(uint color_index) {
            OnSelectorErase?.Invoke(_volume_id, color_index);
        }

        // volume panel

        private void VolumeToggleBox(bool active) {
            // Volume panel forwarders pass the bool unchanged.
            OnVolumeToggleBox?.Invoke(_volume_id, active);
        }

        private void VolumeToggleGrids(bool active) {
            OnVolumeToggleGrids?.Invoke(_volume_id, active);
        }

        private void VolumeToggleScaler(bool active) {
            OnVolumeToggleScaler?.Invoke(_volume_id, active);
        }
        private void VolumeToggleOrientationLabel(bool active) {
            OnVolumeToggleOrientationLabel?.Invoke(_volume_id, active);
        }

        // player panel

        private void PlayerPlay() {
            // Player forwarders; only PlayerFrame carries a value.
            OnPlayerPlay?.Invoke(_volume_id);
        }

        private void PlayerPause() {
            OnPlayerPause?.Invoke(_volume_id);
        }

        private void PlayerNext() {
            OnPlayerNext?.Invoke(_volume_id);
        }

        private void PlayerPrevious() {
            OnPlayerPrevious?.Invoke(_volume_id);
        }

        private void PlayerFrame(uint frame) {
            OnPlayerFrame?.Invoke(_volume_id, frame);
        }

        // spline panel

        private void SplinePlay() {
            // Spline forwarders use ?.Invoke, so missing subscribers are skipped.
            OnSplinePlay?.Invoke(_volume_id);
        }

        private void SplineStop() {
            OnSplineStop?.Invoke(_volume_id);
        }

        private void SplineSpeedChange(float speed) {
            OnSplineSpeedChange?.Invoke(_volume_id, speed);
        }

        private void SplineDurationChange(float duration) {
            OnSplineDurationChange?.Invoke(_volume_id, duration);
        }

        private void SplineCameraLinkToggle(bool active) {
            // Shows the annotation panel's file buttons when the camera link turns on and hides
            // them when it turns off, then forwards. This is the only forwarder that changes UI
            // itself.
            _volume_widget_instance._annotation_panel._file_buttons.SetActive(active);
            OnSplineCameraLink?.Invoke(_volume_id, active);
        }

        private void SplineLoopToggle(bool active) {
            OnSplineLoopToggle?.Invoke(_volume_id, active);
        }

        // filter panel

        private void FilterApply(Enum filter) {
            // The filter is forwarded as the Enum the filter panel passed.
            OnFilterApply?.Invoke(_volume_id, filter);
        }

        private void FilterReset() {
            OnFilterReset?.Invoke(_volume_id);
        }

        // trajectory panel

        private void OpenTrajectory() {
            OnOpenTrajectory?.Invoke(_volume_id);
        }
        private void ExportTrajectory() {
            OnExportTrajectory?.Invoke(_volume_id);
        }
        private void TimeStepChange(float value_min, float value_max) {
            // Both bounds are forwarded in the order received, minimum then maximum.
            OnTimeStepChange?.Invoke(_volume_id, value_min, value_max);
        }
        private void PointSizeChange(float value) {
            OnPointSizeChange?.Invoke(_volume_id, value);
        }

        public void SetMaxTimeStep(uint max_timestep) {
            // Inbound call: sets the trajectory panel's upper time step, which this class does not
            // store.
            _volume_widget_instance._annotation_panel._point_cloud_trajectory_panel_instance.SetMaxTimeStep(max_timestep);
        }

        private void VoxelLearningTrain(object strings) {
            // The payload object is passed on as the same reference for train and infer.
            OnVoxelLearningTrain?.Invoke(_volume_id, strings);
        }

        private void VoxelLearningInfer(object strings) {
            OnVoxelLearningInfer?.Invoke(_volume_id, strings);
        }

        // parameters panel

        private void ParametersXScaleChange(float value) {
            // Parameters forwarders pass each float or uint through unchanged.
            OnXScaleChange?.Invoke(_volume_id, value);
        }

        private void ParametersYScaleChange(float value) {
            OnYScaleChange?.Invoke(_volume_id, value);
        }

        private void ParametersZScaleChange(float value) {
            OnZScaleChange?.Invoke(_volume_id, value);
        }

        private void ParametersGlobalScaleChange(float value) {
            OnGlobalScaleChange?.Invoke(_volume_id, value);
        }

        private void ParametersBrightnessChange(float value) {
            OnBrightnessChange?.Invoke(_volume_id, value);
        }

        private void ParametersDiffuseChange(float value) {
            OnDiffuseChange?.Invoke(_volume_id, value);
        }

        private void ParametersQualityChange(uint value) {
            OnQualityChange?.Invoke(_volume_id, value);
        }

        private void ParametersBricksChange(uint value) {
            OnBricksChange?.Invoke(_volume_id, value);
        }

        // screen capture panel

        private void ScreenCaptureDelete(string file_path) {
            // The file path string is forwarded unchanged.
            OnScreenCaptureDelete?.Invoke(_volume_id, file_path);
        }

        // counter

        private void CounterDelete(int color_index, Vector3 position) {
            // Counter deletion carries the color index and position as received.
            OnCounterDelete?.Invoke(_volume_id, color_index, position);
        }

        // ruler

        private void RulerDelete(Vector3 position) {
            // Ruler deletion carries only a position.
            OnRulerDelete?.Invoke(_volume_id, position);
        }

        // volumetry

        private void VolumetryDelete(int color_index, Vector3 position) {
            // Same shape as counter deletion: color index plus position.
            OnVolumetryDelete?.Invoke(_volume_id, color_index, position);
        }

        private void SaveChannel(uint channel) {
            // Direct call, so OnVolumeChannelSave must have a subscriber whenever this runs.
            OnVolumeChannelSave(_volume_id, channel);
        }

        // parameter panel

        public void SetXScale(float value) {
            // Inbound setters from here to SetBricks pass values straight to the parameters panel.
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetXScale(value);
        }

        public void SetYScale(float value) {
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetYScale(value);
        }

        public void SetZScale(float value) {
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetZScale(value);
        }

        public void SetGlobalScale(float value) {
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetGlobalScale(value);
        }

        public void SetBrightness(float value) {
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetBrightness(value);
        }

        public void SetDiffuse(float value) {
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetDiffuse(value);
        }

        public void SetQuality(uint value) {
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetQuality(value);
        }

        public void SetBricks(uint brick_number, uint max_bricks) {
            // Both the chosen brick count and the maximum go to the panel together.
            _volume_widget_instance._annotation_panel._parameters_panel_instance.SetBricks(brick_number, max_bricks);
        }

        // transfer function panel

        private void TransferFunctionAbsorptionPointAddition(uint channel, float alpha, int iso_value) {
            // Absorption point addition passes channel, alpha and iso value, in that order.
            OnTransferFunctionAbsorptionPointAddition?.Invoke(_volume_id, channel, alpha, iso_value);
        }

        private void TransferFunctionAbsorptionPointChange(uint channel, uint point_index, float alpha, int iso_value) {
            // A change names the point by index within the channel, together with its new alpha
            // and iso value.
            OnTransferFunctionAbsorptionPointChange?.Invoke(_volume_id, channel, point_index, alpha, iso_value);
        }

        private void TransferFunctionChannelChange(uint channel) {
            // Forwarded to the selection event rather than a transfer-function-specific one.
            OnVolumeChannelSelection?.Invoke(_volume_id, channel);
        }

        private void TransferFunctionAbsorptionPointDeletion(uint channel, uint point_index) {
            OnTransferFunctionAbsorptionPointDeletion?.Invoke(_volume_id, channel, point_index);
        }

        private void TransferFunctionAbsorptionPointParameterChange(uint channel, uint point_index, float delta, bool left_side) {
            // left_side tells which side of the point the delta applies to, as reported by the
            // panel.
            OnTransferFunctionAbsorptionPointParameterChange?.Invoke(_volume_id, channel, point_index, delta, left_side);
        }

        private void TransferFunctionChangeAbsorptionCurve(uint channel, Enum curve_type) {
            // The curve type is passed as a plain Enum.
            OnTransferFunctionChangeAbsorptionCurve?.Invoke(_volume_id, channel, curve_type);
        }

        private void TransferFunctionChannelAlphaChange(uint channel, float alpha) {
            OnTransferFunctionChannelAlphaChange?.Invoke(_volume_id, channel, alpha);
        }

        /// <summary>
        /// The colormap array is passed on as the same reference together with the transfer
        /// function type.
        /// </summary>
        private void TransferFunctionColormapChange(uint channel, Color[] colormap, Enum transfer_function_type) {
            OnTransferFunctionColormapChange?.Invoke(_volume_id, channel, colormap, transfer_function_type);
        }

        private void TransferFunctionEmissionPointAddition(uint channel, Color color, int iso_value, Enum transfer_function_type) {
            // The one-dimensional emission point addition orders its arguments as color, then iso
            // value.
            OnTransferFunctionEmissionPointAddition?.Invoke(_volume_id, channel, color, iso_value, transfer_function_type);
        }

        private void TransferFunctionEmissionPointChange(uint channel, uint point_index, int iso_value, Enum transfer_function_type) {
            // Changes and color edits name the point by index within the channel.
            OnTransferFunctionEmissionPointChange?.Invoke(_volume_id, channel, point_index, iso_value, transfer_function_type);
        }

        private void TransferFunctionEmissionPointColorChange(uint channel, uint point_index, Color color, Enum transfer_function_type) {
            OnTransferFunctionEmissionPointColorChange?.Invoke(_volume_id, channel, point_index, color, transfer_function_type);
        }

        private void TransferFunctionEmissionPointDeletion(uint channel, uint point_index) {
            OnTransferFunctionEmissionPointDeletion?.Invoke(_volume_id, channel, point_index);
        }

        private void TransferFunctionEmissionPointOpacityChange(uint channel, uint point_index, float delta, Enum transfer_function_type) {
            // The opacity change forwards a delta, not an absolute opacity.
            OnTransferFunctionEmissionPointOpacityChange?.Invoke(_volume_id, channel, point_index, delta, transfer_function_type);
        }

        private void TransferFunctionMouseLeave() {
            // Mouse leave carries only the id.
            OnTransferFunctionMouseLeave?.Invoke(_volume_id);
        }

        private void TransferFunctionLockInitialization(uint channel, bool status) {
            // The lock status bool is forwarded with the channel.
            OnTransferFunctionLockInitialization?.Invoke(_volume_id, channel, status);
        }

        private void TransferFunctionLockSamplingChange(uint channel, Texture2D color_texture, float right_sampling_rate, float left_sampling_rate) {
            // The two rates are forwarded in the order received: right first, then left.
            OnTransferFunctionLockSamplingChange?.Invoke(_volume_id, channel, color_texture, right_sampling_rate, left_sampling_rate);
        }

        private void TransferFunctionLockEmissionPointColorChange(uint channel) {
            // Lock emission color change carries only the channel.
            OnTransferFunctionLockEmissionPointColorChange?.Invoke(_volume_id, channel);
        }

        // transfer function 2f panel

        private void TransferFunction2F() {
            // Raised with only the id when the two-feature panel sends its bare event.
            OnTransferFunction2F?.Invoke(_volume_id);
        }

        private void TransferFunction2FEmissionPointAddition(uint blob_index, int value, Color color) {
            // Unlike the one-dimensional version, the argument order here is blob index, value,
            // color.
            OnTransferFunction2FEmissionPointAddition?.Invoke(_volume_id, blob_index, value, color);
        }

        private void TransferFunction2FEmissionPointChange(uint blob_index, uint point_index, int iso_value) {
            OnTransferFunction2FEmissionPointChange?.Invoke(_volume_id, blob_index, point_index, iso_value);
        }

        private void TransferFunction2FEmissionPointColorChange(uint blob_index, uint point_index, Color color) {
            OnTransferFunction2FEmissionPointColorChange?.Invoke(_volume_id, blob_index, point_index, color);
        }

        private void TransferFunction2FEmissionPointOpacityChange(uint blob_index, uint point_index, float delta) {
            // The opacity change is a delta for the point within the blob.
            OnTransferFunction2FEmissionPointOpacityChange?.Invoke(_volume_id, blob_index, point_index, delta);
        }

        private void TransferFunction2FColormapChange(uint blob_index, Color[] colors) {
            // The color array is passed on as the same reference.
            OnTransferFunction2FColormapChange?.Invoke(_volume_id, blob_index, colors);
        }

        private void TransferFunction2FEmissionPointDeletion(uint blob_index, uint point_index) {
            OnTransferFunction2FEmissionPointDeletion?.Invoke(_volume_id, blob_index, point_index);
        }


        private void TransferFunction2FBlobAddition(uint blob_index, float feature_1, float feature_2) {
            // Addition and change both carry the blob's two feature coordinates.
            OnTransferFunction2FBlobAddition?.Invoke(_volume_id, blob_index, feature_1, feature_2);
        }

        private void TransferFunction2FBlobChange(uint blob_index, float feature_1, float feature_2) {
            OnTransferFunction2FBlobChange?.Invoke(_volume_id, blob_index, feature_1, feature_2);
        }

        private void TransferFunction2FBlobDeletion(uint blob_index) {
            OnTransferFunction2FBlobDeletion?.Invoke(_volume_id, blob_index);
        }

        private void TransferFunction2FBlobRadiusChange(uint blob_index, float radius_x, float radius_y) {
            // Two radii, one per axis, as the panel reports them.
            OnTransferFunction2FBlobRadiusChange?.Invoke(_volume_id, blob_index, radius_x, radius_y);
        }

        private void TransferFunction2FBlobRotationChange(uint blob_index, float angle) {
            // The rotation angle is forwarded as received.
            OnTransferFunction2FBlobRotationChange?.Invoke(_volume_id, blob_index, angle);
        }

        private void TransferFunction2FBlobOpacityChange(uint blob_index, float delta) {
            // Blob opacity is changed by a delta.
            OnTransferFunction2FBlobOpacityChange?.Invoke(_volume_id, blob_index, delta);
        }

        private void TransferFunction2FAlphaChange(float alpha) {
            // A single alpha for the whole two-feature function, with no index.
            OnTransferFunction2FAlphaChange?.Invoke(_volume_id, alpha);
        }


        private void TransferFunction2FComputeHistogram(Enum feature_1, Enum feature_2) {
            // The two selected features are forwarded as Enum values for the histogram request.
            OnTransferFunction2FComputeHistogram?.Invoke(_volume_id, feature_1, feature_2);
        }

        // setters

        public void SetChannelColor(uint channel, Color color) {
            // 0-based like the click handler. Any channel above 3 hits the default and returns
            // without change. In C#, where the default case sits in the switch does not affect
            // matching.
            Button channel_button;
            switch (channel) {
                default:
                    return;
                case 0:
                    channel_button = _volume_widget_instance._channel1;
                    break;
                case 1:
                    channel_button = _volume_widget_instance._channel2;
                    break;
                case 2:
                    channel_button = _volume_widget_instance._channel3;
                    break;
                case 3:
                    channel_button = _volume_widget_instance._channel4;
                    break;

            }
            // Replaces alpha too, so it can undo the 0.3 dimming set by a right click.
            channel_button.image.color = color;
        }

        /// <summary>
        /// 0-based. Out-of-range channels return Color.clear, which is all zeros, including alpha.
        /// </summary>
        public UnityEngine.Color GetChannelColor(uint channel) {
            Button channel_button;
            switch (channel) {
                case 0:
                    channel_button = _volume_widget_instance._channel1;
                    break;
                case 1:
                    channel_button = _volume_widget_instance._channel2;
                    break;
                case 2:
                    channel_button = _volume_widget_instance._channel3;
                    break;
                case 3:
                    channel_button = _volume_widget_instance._channel4;
                    break;
                default:
                    return Color.clear;

            }
            // The returned alpha shows the right-click state: 1 for on, 0.3 for dimmed.
            return channel_button.image.color;
        }

        // annotation widgets

        public void AddWidgetIcon(WidgetType widget_type, WidgetMenu widget_menu, GameObject target, VRFunction instance) {

            // An existing child named after the widget type means the icon already exists, so each
            // type gets at most one icon.
            if (_volume_widget_instance._widgets.transform.Find(widget_type.ToString()) != null) {
                return;
            }

            // A new icon is made from the Resources prefab for each type not yet present.
            var gameObject = GameObject.Instantiate(Resources.Load("Diva/Interface/VolumeListWidget/Annotation Icon", typeof(GameObject)) as GameObject);
            var trigger = gameObject.GetComponent<AnnotationIconType>();

            trigger._widget_type = widget_type;
            trigger._widget_menu = widget_menu;


            // The texture comes from IconCache by widget type; the target and VR function are
            // stored on the icon.
            trigger._raw_image.texture = IconCache.GetIcon(widget_type);
            trigger._target = target;

            trigger._vr_function = instance;
            // All icons share the widget's single hover text element.
            trigger._hover_text = _volume_widget_instance._widget_hover_text;

            // Only icons for the Information menu are visible at once; others are created hidden.
            gameObject.gameObject.SetActive(trigger._widget_menu == WidgetMenu.Information);

            // Because of the early return above, each icon's JSON events are subscribed once.
            trigger.OnJSONSave += JSONSave;
            trigger.OnJSONOpen += JSONOpen;
            trigger.OnJSONExport += JSONExport;
            trigger.OnJSONDelete += JSONDelete;
            // The icon gets the same annotation panel this widget uses for its sub-panels.
            trigger._annotation_panel = _volume_widget_instance._annotation_panel;


            // This name is what the Find check at the top matches on later calls.
            gameObject.name = widget_type.ToString();
            // Parented under the widgets container after the name is set.
            gameObject.transform.SetParent(_volume_widget_instance._widgets.transform);
        }

        public void DeleteAnnotationQuestion(WidgetType widget_type, UnityEngine.Events.UnityAction delete_json, VRFunction vr_function) {
            // The confirm callback runs DeleteAnnotation; null is passed for the other choice.
            Globals.YesNoChoice("Delete " + widget_type.ToString() + " ?", 
                () => {
                    DeleteAnnotation(widget_type, delete_json, vr_function);
                }, 
                null);
            
        }

        public void DeleteAnnotation(WidgetType widget_type, UnityEngine.Events.UnityAction delete_json, VRFunction vr_function) {
            // delete_json runs before vr_function.Reset(). If delete_json throws, the reset is
            // skipped.
            delete_json();
            vr_function.Reset();
        }

        // panel functions

        public void InitializeWidgetPanel(WidgetType widget_type) {

            // Channel2 to Channel4 panels are never initialized here. Channel1 and other types go
            // on to the dictionary lookup.
            if (widget_type == WidgetType.Channel2 || widget_type == WidgetType.Channel3 || widget_type == WidgetType.Channel4) {
                return;
            }

            // Types without a dictionary entry are ignored without error.
            if (_volume_widget_instance._annotation_panel._annotation_panel_dictionary.ContainsKey(widget_type)) {
                _volume_widget_instance._annotation_panel._annotation_panel_dictionary[widget_type].Initialize();
            }

        }

        public void UpdateWidgetData(WidgetType widget_type, AnnotationData annotation_data) {

            // Unlike InitializeWidgetPanel, channel types are not filtered; any type with an entry
            // receives the data.
            if (_volume_widget_instance._annotation_panel._annotation_panel_dictionary.ContainsKey(widget_type)) {
                _volume_widget_instance._annotation_panel._annotation_panel_dictionary[widget_type].UpdateData(annotation_data);
            }
        }

        public void SetActiveAnnotationWidget(WidgetType widget_type) {
            // Opens the panel for the type. DeactivateAnnotationWidget closes it.
            _volume_widget_instance._annotation_panel.SetWidgetPanel(widget_type);
        }

        public void DeactivateAnnotationWidget(WidgetType widget_type) {
            _volume_widget_instance._annotation_panel.UnsetWidgetPanel(widget_type);
        }

        // settings 

        private void ToggleParametersPanel() {
            // Toggles by current state: an open Parameters panel is closed, a closed one is
            // opened.
            if (_volume_widget_instance._annotation_panel.IsWidgetPanelSet(WidgetType.Parameters)) {
                _volume_widget_instance._annotation_panel.UnsetWidgetPanel(WidgetType.Parameters);
            } else {
                _volume_widget_instance._annotation_panel.SetWidgetPanel(WidgetType.Parameters);
            }

        }

        private void ToggleTransferFunctionPanel(uint channel) {
            // Channel1 is the fallback. Example: channel 2 maps to Channel3, while a channel
            // outside 0 to 3 toggles the Channel1 panel.
            WidgetType channel_type = WidgetType.Channel1;
            switch(channel) {
                case 0:
                    channel_type = WidgetType.Channel1;
                    break;
                case 1:
                    channel_type = WidgetType.Channel2;
                    break;
                case 2:
                    channel_type = WidgetType.Channel3;
                    break;
                case 3:
                    channel_type = WidgetType.Channel4;
                    break;
            }
            // The same open/close toggle as the Parameters panel, keyed by channel type.
            if (_volume_widget_instance._annotation_panel.IsWidgetPanelSet(channel_type)) {
                _volume_widget_instance._annotation_panel.UnsetWidgetPanel(channel_type);
            } else {
                _volume_widget_instance._annotation_panel.SetWidgetPanel(channel_type);
            }
        }

        public void SetAbsorptionCurve(AbsorptionCurveType curve_type, bool adjust_toggles = true) {
            // adjust_toggles defaults to true and is passed straight to the curve-type control.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance._absorption_curve_type.SetAbsorptionCurveType(curve_type, adjust_toggles);
        }

        public void SetLockToggle(bool status) {
            // Sets the lock toggle's shown state in the transfer function panel.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.SetLockToggle(status);
        }

        public void EditTransferFunction(
                uint channel, 
                int number_of_emission_points, 
                TransferControlPoint[] emission_control_points, 
                int number_of_absorption_points,
                TransferControlPoint[] absorption_control_points,
                ColorArray transfer_colors,
                float[] absorption_points,
                float alpha
            ) {
            // The point counts are passed separately from their arrays and are not checked against
            // them here.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.EditTransferFunction(
                channel, 
                number_of_emission_points, 
                emission_control_points, 
                number_of_absorption_points,
                absorption_control_points,
                transfer_colors,
                absorption_points,
                alpha
                );
        }

        public void EditTransferFunctionWithHistogram(
                uint channel,
                int number_of_emission_points,
                TransferControlPoint[] emission_control_points,
                int number_of_absorption_points,
                TransferControlPoint[] absorption_control_points,
                ColorArray transfer_colors,
                float[] absorption_points,
                float alpha,
                float[] histogram
            ) {
            // Same as EditTransferFunction, with a histogram array added last.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance.EditTransferFunctionWithHistogram(
                channel,
                number_of_emission_points,
                emission_control_points,
                number_of_absorption_points,
                absorption_control_points,
                transfer_colors,
                absorption_points,
                alpha,
                histogram
            );
        }

        public void EditLockSampling(ColorArray lock_sampling_lines) {
            // Goes to the lock settings of the transfer function panel.
            _volume_widget_instance._annotation_panel._transfer_function_panel_instance._lock_settings.EditSampling(lock_sampling_lines);
        }

        public void EditTransferFunction2F(Blob[] blobs, float alpha, float[] histogram_2d) {
            // The blobs, alpha and 2D histogram are passed unchanged to the two-feature panel.
            _volume_widget_instance._annotation_panel._transfer_function_2f_panel_instance.EditTransferFunction2F(blobs, alpha, histogram_2d);
        }

    }
}
