/*
 * Holds one entry widget per volume id in a dictionary, built and wired in AddVolume and dropped
 * in DeleteVolume. AddVolume attaches a lambda to each entry event that re-raises the list event
 * of the same meaning with the same arguments, so outside code subscribes once to the list rather
 * than to each entry. The per-volume setters and editors look the entry up by id and pass their
 * arguments through unchanged. Selection funnels through SelectVolume, which is reached from an
 * entry's click and from the static InterfaceEvents hub, and the hover lambdas read the selected
 * id so that the tints stay consistent.
 */
using System.Collections.Generic;
using UnityEngine;
using Diva.Events;
using Diva.Utilities;
using Diva.Scene;

namespace Diva.Interface.VolumeListWidget
{
    /// <summary>
    /// The list of the per-volume entries under the side panel. It relays every entry's events
    /// under its own names, dispatches the per-volume calls to the entry of that id, and keeps one
    /// entry selected, tinted with the VolumeWidgetColor shades.
    /// </summary>
    public class VolumeListWidget<T> where T : class
    {
        /// <summary>
        /// Each of these events is raised only by a lambda that AddVolume attaches to an entry, and
        /// the entry's id is always the first argument. ?.Invoke skips an event that has no
        /// subscriber, so an unhandled entry action is dropped without error.
        /// </summary>
        public event UintEventHandler<T> OnVolumeChannelSelection;
        public event UintEventHandler<T> OnVolumeChannelToggle;
        /// <summary>
        /// Unlike the relayed events, this one is raised by SelectVolume. A change of selection
        /// raises it twice: first with false for the old id, then with true for the new one.
        /// </summary>
        public event BoolEventHandler<T> OnVolumeSelection;
        public event GenericEventHandler<T> OnVolumeMouseEnter;
        public event GenericEventHandler<T> OnVolumeMouseLeave;
        public event GenericEventHandler<T> OnVolumeDeletion;
        public event GenericEventHandler<T> OnDeleteVolumeMetadata;
        public event GenericEventHandler<T> OnSaveVolumeMetadata;
        /// <summary>
        /// These four are fed by the entry's OnVolumeJSONSave, OnVolumeJSONOpen, OnVolumeJSONExport
        /// and OnVolumeJSONDelete. The enum argument is passed through as it is.
        /// </summary>
        public event EnumEventHandler<T> OnJSONSave;
        public event EnumEventHandler<T> OnJSONOpen;
        public event EnumEventHandler<T> OnJSONExport;
        public event EnumEventHandler<T> OnJSONDelete;
        public event UintEventHandler<T> OnTaggerSaveMask;
        public event UintEventHandler<T> OnSelectorSaveMask;
        public event UintEventHandler<T> OnSelectorSaveCrop;
        public event UintEventHandler<T> OnSelectorSaveErase;
        public event UintEventHandler<T> OnSelectorCrop;
        public event UintEventHandler<T> OnSelectorErase;
        public event BoolEventHandler<T> OnVolumeToggleBox;
        public event BoolEventHandler<T> OnVolumeToggleGrids;
        public event BoolEventHandler<T> OnVolumeToggleScaler;
        public event BoolEventHandler<T> OnVolumeToggleOrientationLabel;
        public event GenericEventHandler<T> OnPlayerPlay;
        public event GenericEventHandler<T> OnPlayerPause;
        public event GenericEventHandler<T> OnPlayerPrevious;
        public event GenericEventHandler<T> OnPlayerNext;
        public event UintEventHandler<T> OnPlayerFrame;
        public event GenericEventHandler<T> OnSplinePlay;
        public event GenericEventHandler<T> OnSplineStop;
        public event FloatEventHandler<T> OnSplineDurationChange;
        public event FloatEventHandler<T> OnSplineSpeedChange;
        public event BoolEventHandler<T> OnSplineLoopToggle;
        /// <summary>
        /// The source is the entry's OnSplineCameraLink. Only the name differs.
        /// </summary>
        public event BoolEventHandler<T> OnSplineCameraLinkToggle;
        public event EnumEventHandler<T> OnFilterApply;
        public event GenericEventHandler<T> OnFilterReset;
        public event GenericEventHandler<T> OnOpenTrajectory;
        public event GenericEventHandler<T> OnExportTrajectory;
        public event FloatFloatEventHandler<T> OnTimeStepChange;
        public event FloatEventHandler<T> OnPointSizeChange;
        public event ObjectEventHandler<T> OnVoxelLearningTrain;
        public event ObjectEventHandler<T> OnVoxelLearningInfer;
        /// <summary>
        /// The Parameters events take their values from the entry's OnXScaleChange,
        /// OnBrightnessChange, OnQualityChange and so on, which carry no Parameters prefix.
        /// </summary>
        public event FloatEventHandler<T> OnParametersXScaleChange;
        public event FloatEventHandler<T> OnParametersYScaleChange;
        public event FloatEventHandler<T> OnParametersZScaleChange;
        public event FloatEventHandler<T> OnParametersGlobalScaleChange;
        public event FloatEventHandler<T> OnParametersBrightnessChange;
        public event FloatEventHandler<T> OnParametersDiffuseChange;
        public event UintEventHandler<T> OnParametersQualityChange;
        public event UintEventHandler<T> OnParametersBricksChange;
        public event IntVector3EventHandler<T> OnCounterDelete;
        public event Vector3EventHandler<T> OnRulerDelete;
        public event IntVector3EventHandler<T> OnVolumetryDelete;
        public event StringEventHandler<T> OnScreenCaptureDelete;
        /// <summary>
        /// No entry raises this one; it is here for ContextInterface.OnInformationPanel.
        /// </summary>
        public event ObjectEventHandler<T> OnInformationPanel;
        public event UintColorIntEnumEventHandler<T> OnTransferFunctionEmissionPointAddition;
        public event UintUintIntEnumEventHandler<T> OnTransferFunctionEmissionPointChange;
        public event UintUintFloatEnumEventHandler<T> OnTransferFunctionEmissionPointOpacityChange;
        public event UintUintColorEnumEventHandler<T> OnTransferFunctionEmissionPointColorChange;
        public event UintColorsEnumEventHandler<T> OnTransferFunctionColormapChange;
        public event UintUintEventHandler<T> OnTransferFunctionEmissionPointDeletion;
        public event UintFloatIntEventHandler<T> OnTransferFunctionAbsorptionPointAddition;
        public event UintUintFloatIntEventHandler<T> OnTransferFunctionAbsorptionPointChange;
        public event UintUintFloatBoolEventHandler<T> OnTransferFunctionAbsorptionPointParameterChange;
        public event UintFloatEventHandler<T> OnTransferFunctionChannelAlphaChange;
        public event GenericEventHandler<T> OnTransferFunctionMouseLeave;
        public event UintEnumEventHandler<T> OnTransferFunctionChangeAbsorptionCurve;
        public event UintBoolEventHandler<T> OnTransferFunctionLockInitialization;
        public event UintTexture2DFloatFloatEventHandler<T> OnTransferFunctionLockSamplingChange;
        public event UintEventHandler<T> OnTransferFunctionLockEmissionPointColorChange;
        public event UintUintEventHandler<T> OnTransferFunctionAbsorptionPointDeletion;
        public event GenericEventHandler<T> OnTransferFunction2F;
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobAddition;
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobChange;
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobRadiusChange;
        public event UintFloatEventHandler<T> OnTransferFunction2FBlobRotationChange;
        public event UintFloatEventHandler<T> OnTransferFunction2FBlobOpacityChange;
        public event UintEventHandler<T> OnTransferFunction2FBlobDeletion;
        public event FloatEventHandler<T> OnTransferFunction2FAlphaChange;
        public event EnumEnumEventHandler<T> OnTransferFunction2FComputeHistogram;
        /// <summary>
        /// This is the only relayed event whose handler type carries no id. A subscriber cannot
        /// tell which volume's plot the pointer left.
        /// </summary>
        public event NoParametersEventHandler<T> OnTransferFunction2FMouseLeave;
        public event UintUintColorEventHandler<T> OnTransferFunction2FEmissionPointColorChange;
        public event UintColorsEventHandler<T> OnTransferFunction2FColormapChange;
        public event UintUintEventHandler<T> OnTransferFunction2FEmissionPointDeletion;
        public event UintIntColorEventHandler<T> OnTransferFunction2FEmissionPointAddition;
        public event UintUintIntEventHandler<T> OnTransferFunction2FEmissionPointChange;
        public event UintUintFloatEventHandler<T> OnTransferFunction2FEmissionPointOpacityChange;

        /// <summary>
        /// This dictionary is the sole owner of the entries. Every dispatch method except
        /// SetChannelColor reads it with the indexer, which throws KeyNotFoundException for an id
        /// that was never added or has already been deleted.
        /// </summary>
        private Dictionary<T, VolumeWidget<T>> _volume_widgets = new Dictionary<T, VolumeWidget<T>>();
        /// <summary>
        /// This stays null until Reparent is called. AddVolume hands it to Initialize as it is, so
        /// entries added before the first Reparent get whatever parent Initialize makes of null.
        /// </summary>
        private RectTransform _parent;
        /// <summary>
        /// Null means that nothing is selected. SelectVolume sets it, and DeleteVolume clears it
        /// when the selected entry is removed.
        /// </summary>
        private T _selected_id;

        /// <summary>
        /// Every instance adds its own handler to the static hub, so each live list reacts to a
        /// scene pick. An id that a list does not hold is ignored by SelectVolume.
        /// </summary>
        public VolumeListWidget()
        {
            // A volume picked in the scene is selected in the list as a click on its entry would.
            InterfaceEvents<T>.SelectVolumeUIEvent += SelectVolume;
        }

        /// <summary>
        /// The parent of the entries added from now on.
        /// </summary>
        public void Reparent(RectTransform parent)
        {
            // Entries that already exist keep their current parent. Only later AddVolume calls use
            // the new one.
            _parent = parent;
        }

        /// <summary>
        /// Builds the entry, registers it, starts it unselected, and then wires all of its events.
        /// Because the wiring comes after registration, a handler that runs for this entry can
        /// already find it in the dictionary.
        /// </summary>
        public void AddVolume(T id, string name, uint number_of_channels)
        {
            VolumeWidget<T> widget = new VolumeWidget<T>();
            // Dictionary.Add throws ArgumentException on a duplicate id. The new widget is then
            // never initialized or wired, and the existing entry is left untouched.
            _volume_widgets.Add(id, widget);
            widget.Initialize(id, name, _parent);
            // The second argument is true exactly when the volume has one channel. For example, 1
            // channel passes (1, true) and 3 channels pass (3, false).
            widget.ActivateChannels(number_of_channels, number_of_channels == 1);
            widget.SetColor(VolumeWidgetColor._initial);

            // A click does not go straight to OnVolumeSelection. It passes through SelectVolume,
            // so the old entry is released and re-tinted first.
            widget.OnVolumeSelection += SelectVolume;
            // The hover tint is skipped for the selected entry, so it keeps its clicked shade
            // under the pointer. Ids are compared with == on a type constrained only to class,
            // which is reference comparison. The enter event is forwarded whether or not the entry
            // is selected.
            widget.OnVolumeMouseEnter += id =>
            {
                if (id != _selected_id)
                {
                    widget.SetColor(VolumeWidgetColor._hover);
                }
                OnVolumeMouseEnter?.Invoke(id);
            };
            // This restores the initial tint only for an entry that is not selected. The selected
            // entry stays clicked after the pointer leaves.
            widget.OnVolumeMouseLeave += id =>
            {
                if (id != _selected_id)
                {
                    widget.SetColor(VolumeWidgetColor._initial);
                }
                OnVolumeMouseLeave?.Invoke(id);
            };
            // From here on, each entry event is forwarded one to one: same arguments, same order,
            // with no check or tinting.
            widget.OnVolumeChannelSelection += (id, a) => OnVolumeChannelSelection?.Invoke(id, a);
            widget.OnVolumeChannelToggle += (id, a) => OnVolumeChannelToggle?.Invoke(id, a);
            widget.OnVolumeDeletion += id => OnVolumeDeletion?.Invoke(id);
            widget.OnDeleteVolumeMetadata += id => OnDeleteVolumeMetadata?.Invoke(id);
            widget.OnSaveVolumeMetadata += id => OnSaveVolumeMetadata?.Invoke(id);
            widget.OnVolumeJSONSave += (id, a) => OnJSONSave?.Invoke(id, a);
            widget.OnVolumeJSONOpen += (id, a) => OnJSONOpen?.Invoke(id, a);
            widget.OnVolumeJSONExport += (id, a) => OnJSONExport?.Invoke(id, a);
            widget.OnVolumeJSONDelete += (id, a) => OnJSONDelete?.Invoke(id, a);
            widget.OnTaggerSaveMask += (id, a) => OnTaggerSaveMask?.Invoke(id, a);
            widget.OnSelectorSaveMask += (id, a) => OnSelectorSaveMask?.Invoke(id, a);
            widget.OnSelectorSaveCrop += (id, a) => OnSelectorSaveCrop?.Invoke(id, a);
            widget.OnSelectorSaveErase += (id, a) => OnSelectorSaveErase?.Invoke(id, a);
            widget.OnSelectorCrop += (id, a) => OnSelectorCrop?.Invoke(id, a);
            widget.OnSelectorErase += (id, a) => OnSelectorErase?.Invoke(id, a);
            widget.OnVolumeToggleBox += (id, a) => OnVolumeToggleBox?.Invoke(id, a);
            widget.OnVolumeToggleGrids += (id, a) => OnVolumeToggleGrids?.Invoke(id, a);
            widget.OnVolumeToggleScaler += (id, a) => OnVolumeToggleScaler?.Invoke(id, a);
            widget.OnVolumeToggleOrientationLabel += (id, a) => OnVolumeToggleOrientationLabel?.Invoke(id, a);
            widget.OnPlayerPlay += id => OnPlayerPlay?.Invoke(id);
            widget.OnPlayerPause += id => OnPlayerPause?.Invoke(id);
            widget.OnPlayerPrevious += id => OnPlayerPrevious?.Invoke(id);
            widget.OnPlayerNext += id => OnPlayerNext?.Invoke(id);
            widget.OnPlayerFrame += (id, a) => OnPlayerFrame?.Invoke(id, a);
            widget.OnSplinePlay += id => OnSplinePlay?.Invoke(id);
            widget.OnSplineStop += id => OnSplineStop?.Invoke(id);
            widget.OnSplineDurationChange += (id, a) => OnSplineDurationChange?.Invoke(id, a);
            widget.OnSplineSpeedChange += (id, a) => OnSplineSpeedChange?.Invoke(id, a);
            widget.OnSplineLoopToggle += (id, a) => OnSplineLoopToggle?.Invoke(id, a);
            // The entry's event is named OnSplineCameraLink, while the list's is
            // OnSplineCameraLinkToggle.
            widget.OnSplineCameraLink += (id, a) => OnSplineCameraLinkToggle?.Invoke(id, a);
            widget.OnFilterApply += (id, a) => OnFilterApply?.Invoke(id, a);
            widget.OnFilterReset += id => OnFilterReset?.Invoke(id);
            widget.OnOpenTrajectory += id => OnOpenTrajectory?.Invoke(id);
            widget.OnExportTrajectory += id => OnExportTrajectory?.Invoke(id);
            widget.OnTimeStepChange += (id, a, b) => OnTimeStepChange?.Invoke(id, a, b);
            widget.OnPointSizeChange += (id, a) => OnPointSizeChange?.Invoke(id, a);
            widget.OnVoxelLearningTrain += (id, a) => OnVoxelLearningTrain?.Invoke(id, a);
            widget.OnVoxelLearningInfer += (id, a) => OnVoxelLearningInfer?.Invoke(id, a);
            // The entry's scale and shading events map onto the list's Parameters-prefixed events.
            widget.OnXScaleChange += (id, a) => OnParametersXScaleChange?.Invoke(id, a);
            widget.OnYScaleChange += (id, a) => OnParametersYScaleChange?.Invoke(id, a);
            widget.OnZScaleChange += (id, a) => OnParametersZScaleChange?.Invoke(id, a);
            widget.OnGlobalScaleChange += (id, a) => OnParametersGlobalScaleChange?.Invoke(id, a);
            widget.OnBrightnessChange += (id, a) => OnParametersBrightnessChange?.Invoke(id, a);
            widget.OnDiffuseChange += (id, a) => OnParametersDiffuseChange?.Invoke(id, a);
            widget.OnQualityChange += (id, a) => OnParametersQualityChange?.Invoke(id, a);
            widget.OnBricksChange += (id, a) => OnParametersBricksChange?.Invoke(id, a);
            widget.OnCounterDelete += (id, a, b) => OnCounterDelete?.Invoke(id, a, b);
            widget.OnRulerDelete += (id, a) => OnRulerDelete?.Invoke(id, a);
            widget.OnVolumetryDelete += (id, a, b) => OnVolumetryDelete?.Invoke(id, a, b);
            widget.OnScreenCaptureDelete += (id, a) => OnScreenCaptureDelete?.Invoke(id, a);
            // The transfer function events pass every argument, up to the id plus four more,
            // straight through in the entry's order.
            widget.OnTransferFunctionEmissionPointAddition += (id, a, b, c, d) => OnTransferFunctionEmissionPointAddition?.Invoke(id, a, b, c, d);
            widget.OnTransferFunctionEmissionPointChange += (id, a, b, c, d) => OnTransferFunctionEmissionPointChange?.Invoke(id, a, b, c, d);
            widget.OnTransferFunctionEmissionPointOpacityChange += (id, a, b, c, d) => OnTransferFunctionEmissionPointOpacityChange?.Invoke(id, a, b, c, d);
            widget.OnTransferFunctionEmissionPointColorChange += (id, a, b, c, d) => OnTransferFunctionEmissionPointColorChange?.Invoke(id, a, b, c, d);
            widget.OnTransferFunctionColormapChange += (id, a, b, c) => OnTransferFunctionColormapChange?.Invoke(id, a, b, c);
            widget.OnTransferFunctionEmissionPointDeletion += (id, a, b) => OnTransferFunctionEmissionPointDeletion?.Invoke(id, a, b);
            widget.OnTransferFunctionAbsorptionPointAddition += (id, a, b, c) => OnTransferFunctionAbsorptionPointAddition?.Invoke(id, a, b, c);
            widget.OnTransferFunctionAbsorptionPointChange += (id, a, b, c, d) => OnTransferFunctionAbsorptionPointChange?.Invoke(id, a, b, c, d);
            widget.OnTransferFunctionAbsorptionPointParameterChange += (id, a, b, c, d) => OnTransferFunctionAbsorptionPointParameterChange?.Invoke(id, a, b, c, d);
            widget.OnTransferFunctionChannelAlphaChange += (id, a, b) => OnTransferFunctionChannelAlphaChange?.Invoke(id, a, b);
            widget.OnTransferFunctionMouseLeave += id => OnTransferFunctionMouseLeave?.Invoke(id);
            widget.OnTransferFunctionChangeAbsorptionCurve += (id, a, b) => OnTransferFunctionChangeAbsorptionCurve?.Invoke(id, a, b);
            widget.OnTransferFunctionLockInitialization += (id, a, b) => OnTransferFunctionLockInitialization?.Invoke(id, a, b);
            widget.OnTransferFunctionLockSamplingChange += (id, a, b, c, d) => OnTransferFunctionLockSamplingChange?.Invoke(id, a, b, c, d);
            widget.OnTransferFunctionLockEmissionPointColorChange += (id, a) => OnTransferFunctionLockEmissionPointColorChange?.Invoke(id, a);
            widget.OnTransferFunctionAbsorptionPointDeletion += (id, a, b) => OnTransferFunctionAbsorptionPointDeletion?.Invoke(id, a, b);
            widget.OnTransferFunction2F += id => OnTransferFunction2F?.Invoke(id);
            widget.OnTransferFunction2FBlobAddition += (id, a, b, c) => OnTransferFunction2FBlobAddition?.Invoke(id, a, b, c);
            widget.OnTransferFunction2FBlobChange += (id, a, b, c) => OnTransferFunction2FBlobChange?.Invoke(id, a, b, c);
            widget.OnTransferFunction2FBlobRadiusChange += (id, a, b, c) => OnTransferFunction2FBlobRadiusChange?.Invoke(id, a, b, c);
            widget.OnTransferFunction2FBlobRotationChange += (id, a, b) => OnTransferFunction2FBlobRotationChange?.Invoke(id, a, b);
            widget.OnTransferFunction2FBlobOpacityChange += (id, a, b) => OnTransferFunction2FBlobOpacityChange?.Invoke(id, a, b);
            widget.OnTransferFunction2FBlobDeletion += (id, a) => OnTransferFunction2FBlobDeletion?.Invoke(id, a);
            widget.OnTransferFunction2FAlphaChange += (id, a) => OnTransferFunction2FAlphaChange?.Invoke(id, a);
            widget.OnTransferFunction2FComputeHistogram += (id, a, b) => OnTransferFunction2FComputeHistogram?.Invoke(id, a, b);
            // This has an empty parameter list, so no id reaches OnTransferFunction2FMouseLeave.
            widget.OnTransferFunction2FMouseLeave += () => OnTransferFunction2FMouseLeave?.Invoke();
            widget.OnTransferFunction2FEmissionPointColorChange += (id, a, b, c) => OnTransferFunction2FEmissionPointColorChange?.Invoke(id, a, b, c);
            widget.OnTransferFunction2FColormapChange += (id, a, b) => OnTransferFunction2FColormapChange?.Invoke(id, a, b);
            widget.OnTransferFunction2FEmissionPointDeletion += (id, a, b) => OnTransferFunction2FEmissionPointDeletion?.Invoke(id, a, b);
            widget.OnTransferFunction2FEmissionPointAddition += (id, a, b, c) => OnTransferFunction2FEmissionPointAddition?.Invoke(id, a, b, c);
            widget.OnTransferFunction2FEmissionPointChange += (id, a, b, c) => OnTransferFunction2FEmissionPointChange?.Invoke(id, a, b, c);
            widget.OnTransferFunction2FEmissionPointOpacityChange += (id, a, b, c) => OnTransferFunction2FEmissionPointOpacityChange?.Invoke(id, a, b, c);
        }

        /// <summary>
        /// The previous selection is released (raised with false) before the new one is raised with
        /// true.
        /// </summary>
        private void SelectVolume(T id)
        {
            // An id with no entry, for example one sent by the static hub for a volume this list
            // never held or has already deleted, is ignored and raises no event.
            if (!_volume_widgets.ContainsKey(id))
            {
                return;
            }

            // Re-selecting the entry that is already selected skips the release. For example, with
            // A selected, a click on B gives A the initial tint, then raises (A, false), gives B
            // the clicked tint and raises (B, true). A second click on B raises only (B, true)
            // again.
            if (_selected_id != null && _selected_id != id)
            {
                _volume_widgets[_selected_id].SetColor(VolumeWidgetColor._initial);
                OnVolumeSelection?.Invoke(_selected_id, false);
            }

            _selected_id = id;
            _volume_widgets[id].SetColor(VolumeWidgetColor._clicked);
            OnVolumeSelection?.Invoke(id, true);
        }

        public void DeleteVolume(T id)
        {
            // The indexer throws for an unknown id before anything is destroyed or removed.
            // Destroy acts on the entry's _widget object.
            Object.Destroy(_volume_widgets[id]._widget);
            _volume_widgets.Remove(id);
            // Without this step, the next SelectVolume would index the removed id through
            // _selected_id in order to re-tint it and would throw. Deleting the selected entry
            // raises no (id, false) event.
            if (_selected_id == id)
            {
                _selected_id = null;
            }
        }

        /// <summary>
        /// Closing asks about the metadata as the entry's delete button does. The answer raises the
        /// metadata and deletion events, whose handler removes the entry with DeleteVolume.
        /// </summary>
        public void DeleteOnClose(T id)
        { _volume_widgets[id].VolumeDeletionDialog(id); }

        /// <summary>
        /// Like the other one-line dispatchers below, this forwards to the entry found by id, and
        /// the indexer throws KeyNotFoundException for an unknown id.
        /// </summary>
        public void ActivateChannelIcon(T id, uint channel_number)
        { _volume_widgets[id].ActivateChannelIcon(channel_number); }
        public void DeactivateChannelIcon(T id, uint channel_number)
        { _volume_widgets[id].DeactivateChannelIcon(channel_number); }

        /// <summary>
        /// -1 when no entry has this id, else 0.
        /// </summary>
        public int SetChannelColor(T id, uint channel, Color color)
        {
            // This is the only dispatcher that tolerates a missing id. It returns -1 instead of
            // throwing, so the caller must check the result.
            if (!_volume_widgets.TryGetValue(id, out VolumeWidget<T> widget))
            {
                return -1;
            }
            widget.SetChannelColor(channel, color);
            return 0;
        }
        public Color GetChannelColor(T id, uint channel)
        { return _volume_widgets[id].GetChannelColor(channel); }

        public void SetXScale(T id, float value) { _volume_widgets[id].SetXScale(value); }
        public void SetYScale(T id, float value) { _volume_widgets[id].SetYScale(value); }
        public void SetZScale(T id, float value) { _volume_widgets[id].SetZScale(value); }
        public void SetGlobalScale(T id, float value) { _volume_widgets[id].SetGlobalScale(value); }
        public void SetBrightness(T id, float value) { _volume_widgets[id].SetBrightness(value); }
        public void SetDiffuse(T id, float value) { _volume_widgets[id].SetDiffuse(value); }
        public void SetQuality(T id, uint value) { _volume_widgets[id].SetQuality(value); }
        /// <summary>
        /// Both counts go to the entry unchanged. The relation between brick_number and max_bricks
        /// is left for the entry to handle.
        /// </summary>
        public void SetBricks(T id, uint brick_number, uint max_bricks) { _volume_widgets[id].SetBricks(brick_number, max_bricks); }
        public void SetMaxTimeStep(T id, uint max_timestep) { _volume_widgets[id].SetMaxTimeStep(max_timestep); }

        public void SetAbsorptionCurve(T id, AbsorptionCurveType curve_type, bool adjust_toggles)
        { _volume_widgets[id].SetAbsorptionCurve(curve_type, adjust_toggles); }
        public void SetLockToggle(T id, bool status)
        { _volume_widgets[id].SetLockToggle(status); }
        public void EditLockSampling(T id, ColorArray lock_sampling_lines)
        { _volume_widgets[id].EditLockSampling(lock_sampling_lines); }
        /// <summary>
        /// The counts and arrays are handed over as they are. Any agreement between
        /// number_of_emission_points and the length of emission_control_points, and likewise for
        /// the absorption pair, is up to the entry.
        /// </summary>
        public void EditTransferFunction(T id, uint channel, int number_of_emission_points, TransferControlPoint[] emission_control_points, int number_of_absorption_points, TransferControlPoint[] absorption_control_points, ColorArray transfer_colors, float[] absorption_points, float alpha)
        { _volume_widgets[id].EditTransferFunction(channel, number_of_emission_points, emission_control_points, number_of_absorption_points, absorption_control_points, transfer_colors, absorption_points, alpha); }
        public void EditTransferFunctionWithHistogram(T id, uint channel, int number_of_emission_points, TransferControlPoint[] emission_control_points, int number_of_absorption_points, TransferControlPoint[] absorption_control_points, ColorArray transfer_colors, float[] absorption_points, float alpha, float[] histogram)
        { _volume_widgets[id].EditTransferFunctionWithHistogram(channel, number_of_emission_points, emission_control_points, number_of_absorption_points, absorption_control_points, transfer_colors, absorption_points, alpha, histogram); }
        /// <summary>
        /// The 2D transfer function takes its blobs and 2D histogram with no channel argument,
        /// unlike EditTransferFunction.
        /// </summary>
        public void EditTransferFunction2F(T id, Blob[] blobs, float alpha, float[] histogram_2d)
        { _volume_widgets[id].EditTransferFunction2F(blobs, alpha, histogram_2d); }

        /// <summary>
        /// The annotation-widget calls below forward to the entry. Main.Annotations uses
        /// UpdateWidgetData and InitializeWidgetPanel to push annotation data onto a volume's
        /// panels.
        /// </summary>
        public void AddWidgetIcon(T id, WidgetType widget_type, WidgetMenu widget_menu, GameObject target, VRFunction instance)
        { _volume_widgets[id].AddWidgetIcon(widget_type, widget_menu, target, instance); }
        public void UpdateWidgetData(T id, WidgetType widget_type, AnnotationData annotation_data)
        { _volume_widgets[id].UpdateWidgetData(widget_type, annotation_data); }
        public void InitializeWidgetPanel(T id, WidgetType widget_type)
        { _volume_widgets[id].InitializeWidgetPanel(widget_type); }
        public void SetActiveAnnotationWidget(T id, WidgetType widget_type)
        { _volume_widgets[id].SetActiveAnnotationWidget(widget_type); }
        public void DeactivateAnnotationWidget(T id, WidgetType widget_type)
        { _volume_widgets[id].DeactivateAnnotationWidget(widget_type); }
    }
}
