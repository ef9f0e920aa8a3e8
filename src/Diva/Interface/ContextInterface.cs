/*
 * Builds the desktop user interface of a volume viewer and serves as its single entry point. The
 * constructor instantiates the desktop GUI, logo and job notification prefabs from Resources,
 * wires the GUI's buttons and toggles to local handlers, and publishes dialog widgets through
 * Globals. Per-volume state lives in one VolumeListWidget, which this class owns: many public
 * methods forward to it, and most events are add/remove accessors that attach handlers directly to
 * that widget's events. File, folder and DICOM dialogs go through StandaloneFileBrowser and report
 * their results by raising this class's own events. Scene state such as whether VR is active is
 * pulled back through DesktopInterfaceEvents query events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.IO;

using Diva.Scene;
using Diva.Events;
using Diva.Volume;
using Diva.Utilities;
using Diva.Export;
using Valve.VR;
using WindowsInput;
using WindowsInput.Native;


namespace Diva.Interface
{
    /// <summary>
    /// Generic over the volume type, so per-volume calls and events identify a volume by the T
    /// instance itself; T must derive from Volume.Volume.
    /// </summary>
    public class ContextInterface<T> where T : Volume.Volume
    {
        #region Delegates / Events
        /// <summary>
        /// Raised with the chosen TIFF paths. The second argument is null from the file dialog, and
        /// it carries the example's transfer function and visualization parameter paths when an
        /// example is opened.
        /// </summary>
        public event OpenFileEventHandler OnStackOpen;
        /// <summary>
        /// Raised with the paths returned by the folder dialog and a null second argument.
        /// </summary>
        public event OpenFileEventHandler OnSequenceOpen;
        /// <summary>
        /// Receives only the directory of the first picked file, not the file itself, so its
        /// handler gets a folder path.
        /// </summary>
        public event StringEventHandler OnDICOMOpen;
        /// <summary>
        /// Handed to the SeriesSelection component by SubscribeSeriesSelectionEvent; that call
        /// needs this event's subscribers to be attached first.
        /// </summary>
        public event StringsObjectsEventHandler OnSeriesSelection;
        /// <summary>
        /// OpenExampleFile runs only when both this event and OnLoadExampleVisualizationParameters
        /// have at least one subscriber, even though the event it then raises is OnStackOpen.
        /// </summary>
        public event OpenFileEventHandler OnLoadTransferFunction;
        public event OpenFileEventHandler OnLoadExampleVisualizationParameters;

        /// <summary>
        /// Raised with no arguments by the enable and disable SteamVR buttons of the VR menu.
        /// </summary>
        public event NoParametersEventHandler OnSteamVREnable;
        public event NoParametersEventHandler OnSteamVRDisable;
        public event NoParametersEventHandler OnToggleController;
        /// <summary>
        /// Receives the SteamVR_Input_Sources value of the hand that becomes master.
        /// </summary>
        public event EnumEventHandler OnSetMasterController;

        /// <summary>
        /// Each handler receives the path from the save dialog plus the format tag that matches the
        /// extension used there.
        /// </summary>
        public event SaveFeatureHandler OnSaveCSVFeatures;
        public event SaveFeatureHandler OnSaveTIFFFeatures;
        public event SaveFeatureHandler OnSavePythonFeatures;
        public event ServerConnectionHandler OnTransmitTags;
        public event ServerConnectionHandler OnTransmitImageFeaturePackets;

        public event NoParametersEventHandler OnExecutePythonScript;
        public event NoParametersEventHandler OnStopPythonScript;
        public event NoParametersEventHandler OnReceiveFromPython;
        public event NoParametersEventHandler OnTransmitToPython;

        public event NoParametersEventHandler OnCloseApplication;

        /// <summary>
        /// These setters only forward to the volume list widget, which holds the per-volume
        /// controls; volume_id picks the volume entry.
        /// </summary>
        public void SetXScale(T volume_id, float value) { _volume_list.SetXScale(volume_id, value); }
        public void SetYScale(T volume_id, float value) { _volume_list.SetYScale(volume_id, value); }
        public void SetZScale(T volume_id, float value) { _volume_list.SetZScale(volume_id, value); }
        public void SetGlobalScale(T volume_id, float value) { _volume_list.SetGlobalScale(volume_id, value); }
        public void SetBrightness(T volume_id, float value) { _volume_list.SetBrightness(volume_id, value); }
        public void SetDiffuse(T volume_id, float value) { _volume_list.SetDiffuse(volume_id, value); }
        /// <summary>
        /// Quality and brick values are unsigned. SetBricks passes both the chosen count and its
        /// upper bound to the widget.
        /// </summary>
        public void SetQuality(T volume_id, uint value) { _volume_list.SetQuality(volume_id, value); }
        public void SetBricks(T volume_id, uint brick_number, uint max_bricks) { _volume_list.SetBricks(volume_id, brick_number, max_bricks); }
        /// <summary>
        /// From here on, events have explicit add/remove accessors. A handler is stored on the
        /// volume list widget's event, not on this class, so it fires whenever that widget raises
        /// the event, and removal must go through the same accessor.
        /// </summary>
        public event UintEventHandler<T> OnVolumeChannelSelection { add { _volume_list.OnVolumeChannelSelection += value; } remove { _volume_list.OnVolumeChannelSelection -= value; } }
        public event UintEventHandler<T> OnVolumeChannelToggle { add { _volume_list.OnVolumeChannelToggle += value; } remove { _volume_list.OnVolumeChannelToggle -= value; } }
        public event BoolEventHandler<T> OnVolumeSelection { add { _volume_list.OnVolumeSelection += value; } remove { _volume_list.OnVolumeSelection -= value; } }
        public event GenericEventHandler<T> OnVolumeMouseEnter { add { _volume_list.OnVolumeMouseEnter += value; } remove { _volume_list.OnVolumeMouseEnter -= value; } }
        public event GenericEventHandler<T> OnVolumeMouseLeave { add { _volume_list.OnVolumeMouseLeave += value; } remove { _volume_list.OnVolumeMouseLeave -= value; } }
        public event GenericEventHandler<T> OnVolumeDeletion { add { _volume_list.OnVolumeDeletion += value; } remove { _volume_list.OnVolumeDeletion -= value; } }
        // Save & Load Volume Metadata
        public event GenericEventHandler<T> OnVolumeMetadataDeletion { add { _volume_list.OnDeleteVolumeMetadata += value; } remove { _volume_list.OnDeleteVolumeMetadata -= value; } }
        /// <summary>
        /// Public names can differ from the widget's: this event pairs with OnSaveVolumeMetadata,
        /// and the deletion event just above pairs with OnDeleteVolumeMetadata.
        /// </summary>
        public event GenericEventHandler<T> OnVolumeMetadataSave { add { _volume_list.OnSaveVolumeMetadata += value; } remove { _volume_list.OnSaveVolumeMetadata -= value; } }
        public event EnumEventHandler<T> OnJSONSave { add { _volume_list.OnJSONSave += value; } remove { _volume_list.OnJSONSave -= value; } }
        public event EnumEventHandler<T> OnJSONOpen { add { _volume_list.OnJSONOpen += value; } remove { _volume_list.OnJSONOpen -= value; } }
        public event EnumEventHandler<T> OnJSONExport { add { _volume_list.OnJSONExport += value; } remove { _volume_list.OnJSONExport -= value; } }
        public event EnumEventHandler<T> OnJSONDelete { add { _volume_list.OnJSONDelete += value; } remove { _volume_list.OnJSONDelete -= value; } }        
        public event UintEventHandler<T> OnTaggerSaveMask { add { _volume_list.OnTaggerSaveMask += value; } remove { _volume_list.OnTaggerSaveMask -= value; } }

        public event UintEventHandler<T> OnSelectorSaveMask { add { _volume_list.OnSelectorSaveMask += value; } remove { _volume_list.OnSelectorSaveMask -= value; } }
        public event UintEventHandler<T> OnSelectorSaveCrop { add { _volume_list.OnSelectorSaveCrop += value; } remove { _volume_list.OnSelectorSaveCrop -= value; } }
        public event UintEventHandler<T> OnSelectorSaveErase { add { _volume_list.OnSelectorSaveErase += value; } remove { _volume_list.OnSelectorSaveErase -= value; } }
        public event UintEventHandler<T> OnSelectorCrop { add { _volume_list.OnSelectorCrop += value; } remove { _volume_list.OnSelectorCrop -= value; } }
        public event UintEventHandler<T> OnSelectorErase { add { _volume_list.OnSelectorErase += value; } remove { _volume_list.OnSelectorErase -= value; } }
        public event BoolEventHandler<T> OnVolumeToggleBox { add { _volume_list.OnVolumeToggleBox += value; } remove { _volume_list.OnVolumeToggleBox -= value; } }
        public event BoolEventHandler<T> OnVolumeToggleGrids { add { _volume_list.OnVolumeToggleGrids += value; } remove { _volume_list.OnVolumeToggleGrids -= value; } }
        public event BoolEventHandler<T> OnVolumeToggleScaler { add { _volume_list.OnVolumeToggleScaler += value; } remove { _volume_list.OnVolumeToggleScaler -= value; } }
        public event BoolEventHandler<T> OnVolumeToggleOrientationLabel { add { _volume_list.OnVolumeToggleOrientationLabel += value; } remove { _volume_list.OnVolumeToggleOrientationLabel -= value; } }
        public event GenericEventHandler<T> OnPlayerPlay { add { _volume_list.OnPlayerPlay += value; } remove { _volume_list.OnPlayerPlay -= value; } }
        public event GenericEventHandler<T> OnPlayerPause { add { _volume_list.OnPlayerPause += value; } remove { _volume_list.OnPlayerPause -= value; } }
        public event GenericEventHandler<T> OnPlayerPrevious { add { _volume_list.OnPlayerPrevious += value; } remove { _volume_list.OnPlayerPrevious -= value; } }
        public event GenericEventHandler<T> OnPlayerNext { add { _volume_list.OnPlayerNext += value; } remove { _volume_list.OnPlayerNext -= value; } }
        public event UintEventHandler<T> OnPlayerFrame { add { _volume_list.OnPlayerFrame += value; } remove { _volume_list.OnPlayerFrame -= value; } }
        public event GenericEventHandler<T> OnSplinePlay { add { _volume_list.OnSplinePlay += value; } remove { _volume_list.OnSplinePlay -= value; } }
        public event GenericEventHandler<T> OnSplineStop { add { _volume_list.OnSplineStop += value; } remove { _volume_list.OnSplineStop -= value; } }
        public event FloatEventHandler<T> OnSplineDurationChange { add { _volume_list.OnSplineDurationChange += value; } remove { _volume_list.OnSplineDurationChange -= value; } }
        public event FloatEventHandler<T> OnSplineSpeedChange { add { _volume_list.OnSplineSpeedChange += value; } remove { _volume_list.OnSplineSpeedChange -= value; } }
        public event BoolEventHandler<T> OnSplineLoopToggle { add { _volume_list.OnSplineLoopToggle += value; } remove { _volume_list.OnSplineLoopToggle -= value; } }
        public event BoolEventHandler<T> OnSplineCameraLinkToggle { add { _volume_list.OnSplineCameraLinkToggle += value; } remove { _volume_list.OnSplineCameraLinkToggle -= value; } }
        public event EnumEventHandler<T> OnFilterApply { add { _volume_list.OnFilterApply += value; } remove { _volume_list.OnFilterApply -= value; } }
        public event GenericEventHandler<T> OnFilterReset { add { _volume_list.OnFilterReset += value; } remove { _volume_list.OnFilterReset -= value; } }
        public event GenericEventHandler<T> OnOpenTrajectory { add { _volume_list.OnOpenTrajectory += value; } remove { _volume_list.OnOpenTrajectory -= value; } }
        public event GenericEventHandler<T> OnExportTrajectory { add { _volume_list.OnExportTrajectory += value; } remove { _volume_list.OnExportTrajectory -= value; } }
        public event FloatFloatEventHandler<T> OnTimeStepChange { add { _volume_list.OnTimeStepChange += value; } remove { _volume_list.OnTimeStepChange -= value; } }
        public event FloatEventHandler<T> OnPointSizeChange { add { _volume_list.OnPointSizeChange += value; } remove { _volume_list.OnPointSizeChange -= value; } }
        public void SetMaxTimeStep(T volume_id, uint max_timestep) { _volume_list.SetMaxTimeStep(volume_id, max_timestep); }
        public event ObjectEventHandler<T> OnVoxelLearningTrain { add { _volume_list.OnVoxelLearningTrain += value; } remove { _volume_list.OnVoxelLearningTrain -= value; } }
        public event ObjectEventHandler<T> OnVoxelLearningInfer { add { _volume_list.OnVoxelLearningInfer += value; } remove { _volume_list.OnVoxelLearningInfer -= value; } }
        /// <summary>
        /// These four events, plus the brightness, diffuse, quality and bricks events below, attach
        /// to the widget's OnParameters events; the public names drop that prefix.
        /// </summary>
        public event FloatEventHandler<T> OnXScaleChange { add{ _volume_list.OnParametersXScaleChange += value; } remove { _volume_list.OnParametersXScaleChange -= value; } }
        public event FloatEventHandler<T> OnYScaleChange { add{ _volume_list.OnParametersYScaleChange += value; } remove { _volume_list.OnParametersYScaleChange -= value; } }
        public event FloatEventHandler<T> OnZScaleChange { add{ _volume_list.OnParametersZScaleChange += value; } remove { _volume_list.OnParametersZScaleChange -= value; } }
        public event FloatEventHandler<T> OnGlobalScaleChange { add{ _volume_list.OnParametersGlobalScaleChange += value; } remove { _volume_list.OnParametersGlobalScaleChange -= value; } }
        public event FloatEventHandler<T> OnBrightnessChange { add { _volume_list.OnParametersBrightnessChange += value; } remove { _volume_list.OnParametersBrightnessChange -= value; } }
        public event FloatEventHandler<T> OnDiffuseChange { add { _volume_list.OnParametersDiffuseChange += value; } remove { _volume_list.OnParametersDiffuseChange -= value; } }
        public event UintEventHandler<T> OnQualityChange { add { _volume_list.OnParametersQualityChange += value; } remove { _volume_list.OnParametersQualityChange -= value; } }
        public event UintEventHandler<T> OnBricksChange { add { _volume_list.OnParametersBricksChange += value; } remove { _volume_list.OnParametersBricksChange -= value; } }

        public event IntVector3EventHandler<T> OnCounterDelete { add { _volume_list.OnCounterDelete += value; } remove { _volume_list.OnCounterDelete -= value; } }

        public event Vector3EventHandler<T> OnRulerDelete { add { _volume_list.OnRulerDelete += value; } remove { _volume_list.OnRulerDelete -= value; } }

        public event IntVector3EventHandler<T> OnVolumetryDelete { add { _volume_list.OnVolumetryDelete += value; } remove { _volume_list.OnVolumetryDelete -= value; } }

        public event StringEventHandler<T> OnScreenCaptureDelete { add { _volume_list.OnScreenCaptureDelete += value; } remove { _volume_list.OnScreenCaptureDelete -= value; } }
        public event ObjectEventHandler<T> OnInformationPanel { add { _volume_list.OnInformationPanel += value; } remove { _volume_list.OnInformationPanel -= value; } }

        public event UintColorIntEnumEventHandler<T> OnTransferFunctionEmissionPointAddition { add { _volume_list.OnTransferFunctionEmissionPointAddition += value; } remove { _volume_list.OnTransferFunctionEmissionPointAddition -= value; } }
        public event UintUintIntEnumEventHandler<T> OnTransferFunctionEmissionPointChange { add { _volume_list.OnTransferFunctionEmissionPointChange += value; } remove { _volume_list.OnTransferFunctionEmissionPointChange -= value; } }
        public event UintUintFloatEnumEventHandler<T> OnTransferFunctionEmissionOpacityChange { add { _volume_list.OnTransferFunctionEmissionPointOpacityChange += value; } remove { _volume_list.OnTransferFunctionEmissionPointOpacityChange -= value; } }
        public event UintUintColorEnumEventHandler<T> OnTransferFunctionEmissionPointColorChange { add { _volume_list.OnTransferFunctionEmissionPointColorChange += value; } remove { _volume_list.OnTransferFunctionEmissionPointColorChange -= value; } }
        public event UintColorsEnumEventHandler<T> OnTransferFunctionColormapChange { add { _volume_list.OnTransferFunctionColormapChange += value; } remove { _volume_list.OnTransferFunctionColormapChange -= value; } }
        public event UintUintEventHandler<T> OnTransferFunctionEmissionPointDeletion { add { _volume_list.OnTransferFunctionEmissionPointDeletion += value; } remove { _volume_list.OnTransferFunctionEmissionPointDeletion -= value; } }

        public event UintFloatIntEventHandler<T> OnTransferFunctionAbsorptionPointAddition { add { _volume_list.OnTransferFunctionAbsorptionPointAddition += value; } remove { _volume_list.OnTransferFunctionAbsorptionPointAddition -= value; } }
        public event UintUintFloatIntEventHandler<T> OnTransferFunctionAbsorptionPointChange { add { _volume_list.OnTransferFunctionAbsorptionPointChange += value; } remove { _volume_list.OnTransferFunctionAbsorptionPointChange -= value; } }
        public event UintUintFloatBoolEventHandler<T> OnTransferFunctionAbsorptionPointParameterChange { add { _volume_list.OnTransferFunctionAbsorptionPointParameterChange += value; } remove { _volume_list.OnTransferFunctionAbsorptionPointParameterChange -= value; } }

        public event UintFloatEventHandler<T> OnTransferFunctionChannelAlphaChange { add { _volume_list.OnTransferFunctionChannelAlphaChange += value; } remove { _volume_list.OnTransferFunctionChannelAlphaChange -= value; } }
        /// <summary>
        /// Subscribing to end of edition attaches to the widget's transfer function mouse-leave
        /// event, so it fires each time that event is raised.
        /// </summary>
        public event GenericEventHandler<T> OnTransferFunctionEndOfEdition { add { _volume_list.OnTransferFunctionMouseLeave += value; } remove { _volume_list.OnTransferFunctionMouseLeave -= value; } }

        public event UintEnumEventHandler<T> OnTransferFunctionChangeAbsorptionCurve { add { _volume_list.OnTransferFunctionChangeAbsorptionCurve += value; } remove { _volume_list.OnTransferFunctionChangeAbsorptionCurve -= value; } }
        public event UintBoolEventHandler<T> OnTransferFunctionLockInitialization { add { _volume_list.OnTransferFunctionLockInitialization += value; } remove { _volume_list.OnTransferFunctionLockInitialization -= value; } }
        public event UintTexture2DFloatFloatEventHandler<T> OnTransferFunctionLockSamplingChange { add { _volume_list.OnTransferFunctionLockSamplingChange += value; } remove { _volume_list.OnTransferFunctionLockSamplingChange -= value; } }
        public event UintEventHandler<T> OnTransferFunctionLockEmissionPointColorChange { add { _volume_list.OnTransferFunctionLockEmissionPointColorChange += value; } remove { _volume_list.OnTransferFunctionLockEmissionPointColorChange -= value; } }
        public event UintUintEventHandler<T> OnTransferFunctionAbsorptionPointDeletion { add { _volume_list.OnTransferFunctionAbsorptionPointDeletion += value; } remove { _volume_list.OnTransferFunctionAbsorptionPointDeletion -= value; } }

        public event GenericEventHandler<T> OnTransferFunction2F { add { _volume_list.OnTransferFunction2F += value; } remove { _volume_list.OnTransferFunction2F -= value; } }
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobAddition { add { _volume_list.OnTransferFunction2FBlobAddition += value; } remove { _volume_list.OnTransferFunction2FBlobAddition -= value; } }
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobChange { add { _volume_list.OnTransferFunction2FBlobChange += value; } remove { _volume_list.OnTransferFunction2FBlobChange -= value; } }
        public event UintFloatFloatEventHandler<T> OnTransferFunction2FBlobRadiusChange { add { _volume_list.OnTransferFunction2FBlobRadiusChange += value; } remove { _volume_list.OnTransferFunction2FBlobRadiusChange -= value; } }
        public event UintFloatEventHandler<T> OnTransferFunction2FBlobRotationChange { add { _volume_list.OnTransferFunction2FBlobRotationChange += value; } remove { _volume_list.OnTransferFunction2FBlobRotationChange -= value; } }
        public event UintFloatEventHandler<T> OnTransferFunction2FBlobOpacityChange { add { _volume_list.OnTransferFunction2FBlobOpacityChange += value; } remove { _volume_list.OnTransferFunction2FBlobOpacityChange -= value; } }
        public event UintEventHandler<T> OnTransferFunction2FBlobDeletion { add { _volume_list.OnTransferFunction2FBlobDeletion += value; } remove { _volume_list.OnTransferFunction2FBlobDeletion -= value; } }

        public event FloatEventHandler<T> OnTransferFunction2FAlphaChange { add { _volume_list.OnTransferFunction2FAlphaChange += value; } remove { _volume_list.OnTransferFunction2FAlphaChange -= value; } }
        public event EnumEnumEventHandler<T> OnTransferFunction2FComputeHistogram { add { _volume_list.OnTransferFunction2FComputeHistogram += value; } remove { _volume_list.OnTransferFunction2FComputeHistogram -= value; } }
        public event NoParametersEventHandler<T> OnTransferFunction2FMouseLeave { add { _volume_list.OnTransferFunction2FMouseLeave += value; } remove { _volume_list.OnTransferFunction2FMouseLeave -= value; } }
        public event UintUintColorEventHandler<T> OnTransferFunction2FEmissionPointColorChange { add { _volume_list.OnTransferFunction2FEmissionPointColorChange += value; } remove { _volume_list.OnTransferFunction2FEmissionPointColorChange -= value; } }
        public event UintColorsEventHandler<T> OnTransferFunction2FColormapChange { add { _volume_list.OnTransferFunction2FColormapChange += value; } remove { _volume_list.OnTransferFunction2FColormapChange -= value; } }
        public event UintUintEventHandler<T> OnTransferFunction2FEmissionPointDeletion { add { _volume_list.OnTransferFunction2FEmissionPointDeletion += value; } remove { _volume_list.OnTransferFunction2FEmissionPointDeletion -= value; } }
        public event UintIntColorEventHandler<T> OnTransferFunction2FEmissionPointAddition { add { _volume_list.OnTransferFunction2FEmissionPointAddition += value; } remove { _volume_list.OnTransferFunction2FEmissionPointAddition -= value; } }
        public event UintUintIntEventHandler<T> OnTransferFunction2FEmissionPointChange { add { _volume_list.OnTransferFunction2FEmissionPointChange += value; } remove { _volume_list.OnTransferFunction2FEmissionPointChange -= value; } }
        public event UintUintFloatEventHandler<T> OnTransferFunction2FEmissionPointOpacityChange { add { _volume_list.OnTransferFunction2FEmissionPointOpacityChange += value; } remove { _volume_list.OnTransferFunction2FEmissionPointOpacityChange -= value; } }
        #endregion Delegates / Events
        #region Members private/public
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body. The forwarding
        /// events and methods can therefore use it as soon as the object exists; the constructor
        /// later moves its UI into the side panel.
        /// </summary>
        VolumeListWidget.VolumeListWidget<T> _volume_list = new VolumeListWidget.VolumeListWidget<T>();
        /// <summary>
        /// The notification prefab, its scene instance, and that instance's JobNotificationWidget,
        /// which serves PushProgressNotification and PopNotification.
        /// </summary>
        GameObject _notification_widget_prefab;
        GameObject _notification_widget_go;
        JobNotificationWidget _notifier;
        /// <summary>
        /// Duration in seconds of the black screen fade in HideAllMenus.
        /// </summary>
        const float _cross_fade_time = 0.5f;
        const float _black_screen_alpha = 0.95f;
        /// <summary>
        /// The desktop GUI's side panel; the volume list widget's UI is reparented under it.
        /// </summary>
        RectTransform _volume_list_parent;
        /// <summary>
        /// Component on the instantiated desktop GUI that exposes its buttons, toggles, menus and
        /// texts; most UI calls in this class go through it.
        /// </summary>
        Desktop.DesktopGUIInstance _desktop_gui_instance;
        #endregion Members private/public
        #region Constructors
        /// <summary>
        /// The prefabs must exist at these Resources paths: a failed load gives Instantiate nothing
        /// to copy, and every later step depends on the GUI instance.
        /// </summary>
        public ContextInterface()
        {
            {
                // Load Desktop GUI prefab
                GameObject desktop_gui_go = MonoBehaviour.Instantiate(Resources.Load("Diva/Interface/Desktop/DesktopGUI", typeof(GameObject)) as GameObject);
                // GetComponent on a GameObject searches only that object, so DesktopGUIInstance
                // must sit on the prefab's root rather than on a child.
                _desktop_gui_instance = desktop_gui_go.GetComponent(typeof(Desktop.DesktopGUIInstance)) as Desktop.DesktopGUIInstance;
                // Load Logo prefab
                GameObject logo_go = MonoBehaviour.Instantiate(Resources.Load("Diva/Interface/Desktop/Logo", typeof(GameObject)) as GameObject);
                LogoInstance logo_instance = logo_go.GetComponent<LogoInstance>();
                // The logo keeps a reference to the desktop GUI object so its hide button can flip
                // the whole GUI on and off. The logo is a separate object, so it stays visible.
                logo_instance._desktop_gui_go = desktop_gui_go;
                logo_instance._hide_interface_button.onClick.AddListener(() => { logo_instance._desktop_gui_go.SetActive(!logo_instance._desktop_gui_go.activeSelf); });
                logo_go.transform.SetAsLastSibling();
                // Event subsriptions
                _desktop_gui_instance._file_toggle.onValueChanged.AddListener((bool value) => { ToggleIsOn(_desktop_gui_instance._file_menu_toggle, IsVRActive()); });
                _desktop_gui_instance._vr_toggle.onValueChanged.AddListener((bool value) => { ToggleIsOn(_desktop_gui_instance._vr_menu_toggle); });
                _desktop_gui_instance._info_toggle.onValueChanged.AddListener((bool value) => { ToggleIsOn(_desktop_gui_instance._info_menu_toggle); });
                _desktop_gui_instance._stop_watch_toggle.onValueChanged.AddListener((bool value) => { ToggleIsOn(_desktop_gui_instance._stop_watch_widget_toggle); });
                // The record toggle runs the key chord in ActivateGameBar on every change, whether
                // the toggle turns on or off.
                _desktop_gui_instance._record_toggle.onValueChanged.AddListener((bool value) => { ActivateGameBar(); });
                _desktop_gui_instance._close_toggle.onValueChanged.AddListener((bool value) => { ToggleIsOn(_desktop_gui_instance._close_menu_toggle); });
                // Menu toggles flip their menu's active state on any change without reading the
                // new value. Menu and toggle stay matched only while each change of the toggle
                // reaches this listener once; a menu shown or hidden elsewhere falls out of step.
                _desktop_gui_instance._file_menu_toggle.onValueChanged.AddListener((bool value) => { ToggleGameObjectActive(_desktop_gui_instance._file_menu); });
                _desktop_gui_instance._vr_menu_toggle.onValueChanged.AddListener((bool value) => { ToggleGameObjectActive(_desktop_gui_instance._vr_menu); });
                _desktop_gui_instance._info_menu_toggle.onValueChanged.AddListener((bool value) => { ToggleGameObjectActive(_desktop_gui_instance._info_menu); });
                _desktop_gui_instance._stop_watch_widget_toggle.onValueChanged.AddListener((bool value) => { ToggleGameObjectActive(_desktop_gui_instance._stop_watch_widget); });
                _desktop_gui_instance._close_menu_toggle.onValueChanged.AddListener((bool value) => { ToggleGameObjectActive(_desktop_gui_instance._close_menu); });
                // File buttons open native dialogs. Results arrive later through dialog callbacks
                // that raise OnStackOpen, OnSequenceOpen or OnDICOMOpen.
                _desktop_gui_instance._stack_button.onClick.AddListener(() => { OpenNativeFileBrowserImageStack(); });
                _desktop_gui_instance._sequence_button.onClick.AddListener(() => { OpenNativeFileBrowserImageSequence(); });
                _desktop_gui_instance._dicom_button.onClick.AddListener(() => { OpenNativeFileBrowserDICOM(); });
                // The examples button only shows or hides the group of example buttons.
                _desktop_gui_instance._examples_button.onClick.AddListener(() => { ToggleSubMenu(_desktop_gui_instance._examples_group); });
                // Examples
                string confocal_file_path = Application.streamingAssetsPath + "/Examples/confocal/neurons.tif";
                string confocal_TF = Application.streamingAssetsPath + "/Examples/confocal/transfer_function.json";
                string confocal_VP = Application.streamingAssetsPath + "/Examples/confocal/visualization_parameters.json";
                // The 1D transfer function path comes first and the visualization parameters
                // second; both reach OnStackOpen in that order as the JSON path array.
                _desktop_gui_instance._example_1.onClick.AddListener(() => { OpenExampleFile(confocal_file_path, new JSONPath(JSONType.TransferFunction1D, confocal_TF), new JSONPath(JSONType.VisualizationParameters, confocal_VP)); });
                string lightsheet_file_path = Application.streamingAssetsPath + "/Examples/light-sheet/mitosis-chromosomes.tif";
                string lightsheet_TF = Application.streamingAssetsPath + "/Examples/light-sheet/transfer_function.json";
                string lightsheet_VP = Application.streamingAssetsPath + "/Examples/light-sheet/visualization_parameters.json";
                _desktop_gui_instance._example_2.onClick.AddListener(() => { OpenExampleFile(lightsheet_file_path, new JSONPath(JSONType.TransferFunction1D, lightsheet_TF), new JSONPath(JSONType.VisualizationParameters, lightsheet_VP)); });
                string electron_file_path = Application.streamingAssetsPath + "/Examples/electron-microscopy/golgi.tif";
                string electron_TF = Application.streamingAssetsPath + "/Examples/electron-microscopy/transfer_function.json";
                string electron_VP = Application.streamingAssetsPath + "/Examples/electron-microscopy/visualization_parameters.json";
                _desktop_gui_instance._example_3.onClick.AddListener(() => { OpenExampleFile(electron_file_path, new JSONPath(JSONType.TransferFunction1D, electron_TF), new JSONPath(JSONType.VisualizationParameters, electron_VP)); });
                // These buttons only raise events. The enable/disable buttons swap only when the
                // owner calls SteamVREnabled or SteamVRDisabled.
                _desktop_gui_instance._enable_steamvr.onClick.AddListener(() => { TriggerSteamVREnable(); });
                _desktop_gui_instance._disable_steamvr.onClick.AddListener(() => { TriggerSteamVRDisable(); });
                _desktop_gui_instance._toggle_controller.onClick.AddListener(() => { ToggleController(); });
                // Clicking the right-hand button passes LeftHand as master and then flips both
                // buttons' active states, so if exactly one was visible, the other one now is. The
                // left-hand button does the mirror image.
                _desktop_gui_instance._right_hand_master.onClick.AddListener(() => 
                {
                    SetMasterController(SteamVR_Input_Sources.LeftHand);
                    ToggleGameObjectActive(_desktop_gui_instance._right_hand_master.gameObject);
                    ToggleGameObjectActive(_desktop_gui_instance._left_hand_master.gameObject);
                });
                _desktop_gui_instance._left_hand_master.onClick.AddListener(() =>
                {
                    SetMasterController(SteamVR_Input_Sources.RightHand);
                    ToggleGameObjectActive(_desktop_gui_instance._right_hand_master.gameObject);
                    ToggleGameObjectActive(_desktop_gui_instance._left_hand_master.gameObject);
                });
                // Confirming in the close menu only raises OnCloseApplication; shutting down is
                // left to its subscribers.
                _desktop_gui_instance._close_confirm.onClick.AddListener(() => { TriggerCloseConfirmDialog(); });
                // About
                _desktop_gui_instance._version.text = Application.version;
                // Each about-section button toggles its own panel. ToggleSubMenu is called without
                // a second menu, so other open panels stay open.
                _desktop_gui_instance._about_button.onClick.AddListener(() => { ToggleSubMenu(_desktop_gui_instance._about_menu); });
                _desktop_gui_instance._credits_button.onClick.AddListener(() => { ToggleSubMenu(_desktop_gui_instance._credits_menu); });
                _desktop_gui_instance._conditions_button.onClick.AddListener(() => { ToggleSubMenu(_desktop_gui_instance._conditions_menu); });
                _desktop_gui_instance._system_button.onClick.AddListener(() => { ToggleSubMenu(_desktop_gui_instance._system_menu); });
                // Link buttons hand their address to the system's default browser through
                // Application.OpenURL.
                _desktop_gui_instance._website_button.onClick.AddListener(() => { TriggerWebsiteOpen("http://product-site.example/"); });
                _desktop_gui_instance._steam_vr_button.onClick.AddListener(() => { TriggerWebsiteOpen("https://store.steampowered.com/steamvr"); });
                _desktop_gui_instance._libtiff_button.onClick.AddListener(() => { TriggerWebsiteOpen("http://www.simplesystems.org/libtiff/"); });
                _desktop_gui_instance._fodicom_button.onClick.AddListener(() => { TriggerWebsiteOpen("https://github.com/fo-dicom/fo-dicom"); });
                _desktop_gui_instance._standalone_file_browser_button.onClick.AddListener(() => { TriggerWebsiteOpen("https://github.com/gkngkc/UnityStandaloneFileBrowser"); });
                _desktop_gui_instance._unity_button.onClick.AddListener(() => { TriggerWebsiteOpen("https://unity.com/"); });
                // Volume List Handling
                _volume_list_parent = _desktop_gui_instance._volume_side_panel.transform as RectTransform;
                _volume_list.Reparent(_volume_list_parent);
                // The notification widget is instantiated and parented under the desktop GUI root.
                // Hiding the GUI through the logo button therefore also hides the notifications.
                _notification_widget_prefab = Resources.Load("Diva/Interface/JobNotificationWidget/JobNotificationWidget", typeof(GameObject)) as GameObject;
                _notification_widget_go = MonoBehaviour.Instantiate(_notification_widget_prefab);
                _notification_widget_go.transform.SetParent(desktop_gui_go.transform);
                // _notifier must be found here, because PushProgressNotification and
                // PopNotification call it directly.
                _notifier = _notification_widget_go.GetComponent(typeof(JobNotificationWidget)) as JobNotificationWidget;
                // WIdgets
                _desktop_gui_instance._modal_button.onClick.AddListener(() => { _desktop_gui_instance._modal_window.SetActive(false); });
                // Clicking the screen capture preview hides it again; the SetScreenCapturePreview
                // listener at the end of the constructor shows it.
                _desktop_gui_instance._screen_capture_preview.GetComponent<Button>().onClick.AddListener(() => { _desktop_gui_instance._screen_capture_preview.gameObject.SetActive(false); });
                Globals._modal_window = _desktop_gui_instance._modal_window;
                Globals._modal_text = _desktop_gui_instance._modal_text;
                // Yes and No both just hide the yes/no window. Any action tied to the answer needs
                // further listeners on these buttons, which Globals exposes.
                _desktop_gui_instance._yes_yn_button.onClick.AddListener(() => { _desktop_gui_instance._yes_no_window.SetActive(false); });
                _desktop_gui_instance._no_yn_button.onClick.AddListener(() => { _desktop_gui_instance._yes_no_window.SetActive(false); });
                Globals.yes_no_window = _desktop_gui_instance._yes_no_window;
                Globals.yes_no_text = _desktop_gui_instance._yes_no_text;
                Globals.yes_yn_button = _desktop_gui_instance._yes_yn_button;
                Globals.no_yn_button = _desktop_gui_instance._no_yn_button;
                _desktop_gui_instance._yes_ync_button.onClick.AddListener(() => { _desktop_gui_instance._yes_no_cancel_window.SetActive(false); });
                _desktop_gui_instance._no_ync_button.onClick.AddListener(() => { _desktop_gui_instance._yes_no_cancel_window.SetActive(false); });
            }
            Globals.yes_no_cancel_window = _desktop_gui_instance._yes_no_cancel_window;
            Globals.yes_no_cancel_text = _desktop_gui_instance._yes_no_cancel_text;
            Globals.yes_ync_button = _desktop_gui_instance._yes_ync_button;
            Globals.no_ync_button = _desktop_gui_instance._no_ync_button;
            Globals.cancel_ync_button = _desktop_gui_instance._cancel_ync_button;
            // Any code can close all menus and fade out the black screen by invoking
            // SetMenusEvent, which calls HideAllMenus.
            DesktopInterfaceEvents.SetMenusEvent.AddListener(HideAllMenus);
            // The scene's VR switch shows or hides the VR indicator; a screen capture's thumbnail shows its preview.
            DesktopInterfaceEvents.ToggleVRIndicatorEvent += (bool value) => { _desktop_gui_instance._vr_indicator.SetActive(value); };
            DesktopInterfaceEvents.SetScreenCapturePreview.AddListener((Texture2D texture) => { _desktop_gui_instance._screen_capture_preview.texture = texture; _desktop_gui_instance._screen_capture_preview.gameObject.SetActive(true); });
        }
        #endregion Constructors
        #region Methods private/public
        /// <summary>
        /// Adds the volume's entry to the list widget with its display name and channel count; the
        /// same id is what the other per-volume calls pass.
        /// </summary>
        public void AddVolume(T id, string name, uint number_of_channels)
        { _volume_list.AddVolume(id, name, number_of_channels); }
        /// <summary>
        /// Channel icon calls address a channel by its number within the volume given as id.
        /// </summary>
        public void ActivateChannelIcon(T id, uint channel_number)
        { _volume_list.ActivateChannelIcon(id, channel_number); }
        /// <summary>
        /// Writes the given text straight into the desktop GUI's computer identification label.
        /// </summary>
        public void DisplayComputerIdentification(string computer_identification)
        { _desktop_gui_instance._computer_identification.text = computer_identification; }
        public void DeactivateChannelIcon(T id, uint channel_number)
        { _volume_list.DeactivateChannelIcon(id, channel_number); }
        public void DeleteVolume(T id)
        { _volume_list.DeleteVolume(id); }
        public void DeleteOnClose(T id)
        { _volume_list.DeleteOnClose(id); }
        /// <summary>
        /// Named for the average channel colour, but it forwards to SetChannelColor and returns the
        /// widget's int result unchanged.
        /// </summary>
        public int SetChannelAverageColor(T id, uint channel, Color color)
        { return _volume_list.SetChannelColor(id, channel, color); }
        public Color GetChannelAverageColor(T id, uint channel)
        { return _volume_list.GetChannelColor(id, channel); }
        public void SetAbsorptionCurveType(T volume_id, uint channel, AbsorptionCurveType curve_type, bool adjust_toggles = true)
        { _volume_list.SetAbsorptionCurve(volume_id, curve_type, adjust_toggles); }
        public void SetLockToggle(T volume_id, bool status)
        { _volume_list.SetLockToggle(volume_id, status); }
        /// <summary>
        /// Called once SteamVR has started: hides the enable button and shows the disable one, so
        /// the VR menu offers only the opposite action.
        /// </summary>
        public void SteamVREnabled()
        {
            _desktop_gui_instance._enable_steamvr.gameObject.SetActive(false);
            _desktop_gui_instance._disable_steamvr.gameObject.SetActive(true);
        }
        /// <summary>
        /// Mirror of SteamVREnabled, for when SteamVR has stopped.
        /// </summary>
        public void SteamVRDisabled()
        {
            _desktop_gui_instance._enable_steamvr.gameObject.SetActive(true);
            _desktop_gui_instance._disable_steamvr.gameObject.SetActive(false);
        }
        /// <summary>
        /// Passes the text and the native pointer to the notification widget. notification is
        /// passed by ref so the widget can set it; keep that value for PopNotification. The int is
        /// the widget's status.
        /// </summary>
        public int PushProgressNotification(string text, System.IntPtr pointer, ref ID notification)
        { return _notifier.PushProgressNotification(text, pointer, ref notification); }
        /// <summary>
        /// Adds OnSeriesSelection as it stands at call time, which copies its current invocation
        /// list into the component's event. Handlers added to OnSeriesSelection afterwards are not
        /// reached, and nothing is added if it is still null, so subscribe first and then call
        /// this. Export requests go to ExportSeriesSelection.
        /// </summary>
        public void SubscribeSeriesSelectionEvent()
        {
            SeriesSelection ss = _desktop_gui_instance._series_selection_window.GetComponent<SeriesSelection>();
            ss.OnSeriesSelected += this.OnSeriesSelection;
            ss.OnExportSeries += ExportSeriesSelection;
        }
        /// <summary>
        /// Removes the notification whose ID came from PushProgressNotification and returns the
        /// widget's int status.
        /// </summary>
        public int PopNotification(ID notification)
        { return _notifier.PopNotification(notification); }
        public void EditLockSampling(T id, ColorArray _lock_sampling_lines)
        { _volume_list.EditLockSampling(id, _lock_sampling_lines); }
        /// <summary>
        /// The transfer function edit methods pass all arrays and counts through unchanged; the
        /// point counts travel beside the arrays rather than being taken from their lengths.
        /// </summary>
        public void EditVolumeTransferFunction(T id, uint channel, int number_of_emission_points, TransferControlPoint[] emission_control_points, int number_of_absorption_points, TransferControlPoint[] absorption_control_points, ColorArray transfer_colors, float[] absorption_points, float alpha)
        { _volume_list.EditTransferFunction(id, channel, number_of_emission_points, emission_control_points, number_of_absorption_points, absorption_control_points, transfer_colors, absorption_points, alpha); }
        public void EditVolumeTransferFunctionWithHistogram(T id, uint channel, int number_of_emission_points, TransferControlPoint[] emission_control_points, int number_of_absorption_points, TransferControlPoint[] absorption_control_points, ColorArray transfer_colors, float[] absorption_points, float alpha, float[] histogram)
        { _volume_list.EditTransferFunctionWithHistogram(id, channel, number_of_emission_points, emission_control_points, number_of_absorption_points, absorption_control_points, transfer_colors, absorption_points, alpha, histogram); }
        /// <summary>
        /// The 2D variant takes blobs and a 2D histogram in place of emission and absorption
        /// control points.
        /// </summary>
        public void EditTransferFunction2F(T id, Blob[] blobs, float alpha, float[] histogram_2d)
        { _volume_list.EditTransferFunction2F(id, blobs, alpha, histogram_2d); }
        /// <summary>
        /// Clearing interactable greys out the VR toggle, so its menu cannot be opened from the GUI
        /// until EnableVRButton.
        /// </summary>
        public void DisableVRButton()
        { _desktop_gui_instance._vr_toggle.interactable = false; }
        public void EnableVRButton()
        { _desktop_gui_instance._vr_toggle.interactable = true; }
        /// <summary>
        /// SetAllTogglesOff(true) sends the value-change callbacks, so menu toggles that were on
        /// run their ToggleGameObjectActive listeners and hide their menus. The black screen then
        /// fades to alpha 0 over _cross_fade_time seconds, ignoring time scale.
        /// </summary>
        public void HideAllMenus()
        {
            _desktop_gui_instance._menu_toggle_group.SetAllTogglesOff(true);
            _desktop_gui_instance._black_screen.CrossFadeAlpha(0.0f, _cross_fade_time, true);
        }
        /// <summary>
        /// Fills and shows the modal window; the window's own button, wired in the constructor,
        /// hides it again.
        /// </summary>
        public void ShowModalWindow(string message)
        {
            _desktop_gui_instance._modal_text.text = message;
            _desktop_gui_instance._modal_window.SetActive(true);
        }
        /// <summary>
        /// Replaces, rather than appends to, the console label's text and makes the label visible.
        /// </summary>
        public void TextToConsole(string text) 
        {
            _desktop_gui_instance._console_text.text = text;
            _desktop_gui_instance._console_text.gameObject.SetActive(true);
        }
        /// <summary>
        /// Adds a widget icon to the volume's entry, passing along the target object and the
        /// VRFunction instance.
        /// </summary>
        public void AddWidgetIcon(T id, WidgetType widget_type, WidgetMenu widget_menu, GameObject target, VRFunction instance)
        { _volume_list.AddWidgetIcon(id, widget_type, widget_menu, target, instance); }
        /// <summary>
        /// Disabling the GraphicRaycaster stops the desktop GUI from receiving pointer clicks while
        /// leaving it visible; UnfreezeDesktopGUI turns it back on. Both need the raycaster on the
        /// same object as DesktopGUIInstance.
        /// </summary>
        public void FreezeDesktopGUI()
        { _desktop_gui_instance.GetComponent<GraphicRaycaster>().enabled = false; }
        public void UnfreezeDesktopGUI()
        { _desktop_gui_instance.GetComponent<GraphicRaycaster>().enabled = true; }
        public void UpdateWidgetData(T id, WidgetType widget_type, AnnotationData annotation_data)
        { _volume_list.UpdateWidgetData(id, widget_type, annotation_data); }
        public void InitializeWidgetPanel(T id, WidgetType widget_type)
        { _volume_list.InitializeWidgetPanel(id, widget_type); }
        public void SetActiveAnnotationWidget(T id, WidgetType widget_type)
        { _volume_list.SetActiveAnnotationWidget(id, widget_type); }
        public void DeactivateAnnotationWidget(T id, WidgetType widget_type)
        { _volume_list.DeactivateAnnotationWidget(id, widget_type); }

        /* Private ------------------------------------------------------------------------------*/
        private void ToggleSubMenu(GameObject menu_to_toggle, GameObject menu_to_deactivate = null)
        {
            // Flips the given menu. The optional second menu, when given, is hidden regardless of
            // its state, which lets one panel close another.
            menu_to_toggle.SetActive(!menu_to_toggle.activeSelf);
            if (menu_to_deactivate != null)
                menu_to_deactivate.SetActive(false);
        }
        /// <summary>
        /// Simulates Windows+G through InputSimulator. Both keys are released first so neither
        /// counts as already held. Win then goes down before G so the system sees the chord, and
        /// both are released again.
        /// </summary>
        public void ActivateGameBar()
        {
            InputSimulator input_simulator = new InputSimulator();

            input_simulator.Keyboard.KeyUp(VirtualKeyCode.LWIN);
            input_simulator.Keyboard.KeyUp(VirtualKeyCode.VK_G);
            input_simulator.Keyboard.KeyDown(VirtualKeyCode.LWIN);
            input_simulator.Keyboard.KeyDown(VirtualKeyCode.VK_G);
            input_simulator.Keyboard.KeyUp(VirtualKeyCode.LWIN);
            input_simulator.Keyboard.KeyUp(VirtualKeyCode.VK_G);
        }
        private void OpenNativeFileBrowserImageStack()
        {
            // Single-selection dialog limited to .tif and .tiff files.
            var extensions = new[] { new SFB.ExtensionFilter("Image Stack ", "tif", "tiff") };

            SFB.StandaloneFileBrowser.OpenFilePanelAsync("Open TIFF Stack", "", extensions, false, (string[] paths) => {
                // The callback raises OnStackOpen only when a file was chosen and someone listens,
                // passing null for the JSON paths.
                if (paths.Length > 0 && OnStackOpen != null)
                    OnStackOpen(paths, null);
            });
        }
        private void OpenExampleFile(string file_path, params JSONPath[] json_path)
        {            
            // Runs only when file_path is non-empty and both load events have subscribers;
            // otherwise it logs an error. A missing JSON file is logged but does not stop the
            // load, while a missing image file stops it without a message. Example: if the TIFF
            // exists but transfer_function.json does not, one error is logged and OnStackOpen
            // still receives both JSONPath entries.
            if (file_path.Length > 0 && OnLoadTransferFunction != null && OnLoadExampleVisualizationParameters != null)
            {
                foreach (var path in json_path)
                    if (!System.IO.File.Exists(path._path))
                        Debug.LogError(path._path + " not found");

                if (System.IO.File.Exists(file_path))
                { 
                    // Wraps the single file in an array to match the path array shape the dialogs
                    // produce.
                    string[] file_path_array = { file_path };
                    OnStackOpen?.Invoke(file_path_array, json_path);
                }
            }
            else
                Debug.LogError("Error opening example file");
        }
        private void OpenNativeFileBrowserImageSequence()
        {
            // Folder dialog without multiple selection; the returned paths are passed on as they
            // are.
            SFB.StandaloneFileBrowser.OpenFolderPanelAsync("Open TIFF Sequence", "", false, (string[] paths) =>
            {
                if (paths.Length > 0 && OnSequenceOpen != null)
                    OnSequenceOpen(paths, null);
            });
        }
        private void OpenNativeFileBrowserDICOM()
        {
            // The trailing "*" entry lets files with any extension be picked alongside .dcm, .dic
            // and .ima.
            var extensions = new[] { new SFB.ExtensionFilter("DICOM File", "dcm", "dic", "ima", "*") };

            SFB.StandaloneFileBrowser.OpenFilePanelAsync("Open DICOM Files", "", extensions, false, (string[] paths) => 
            {
                if (paths.Length > 0 && OnDICOMOpen != null)
                    OnDICOMOpen(Path.GetDirectoryName(paths[0]));
            });
        }
        public void DisplaySeriesWindow(Dictionary<int, List<string>> series_dictionary, Dictionary<int, string> series_description_dictionary)
        {
            // A single series needs no choice, so the window stays closed. With zero or several
            // series it opens, is cleared and is refilled. Each key of series_dictionary must also
            // be a key of series_description_dictionary, or the indexer throws
            // KeyNotFoundException. Example: keys 3 and 7 produce two entries, each with its file
            // list and description.
            if (series_dictionary.Count == 1)
                return;

            _desktop_gui_instance._series_selection_window.SetActive(true);
            SeriesSelection ss = _desktop_gui_instance._series_selection_window.GetComponent<SeriesSelection>();
            ss.RemoveAllEntries();
            foreach (var entry in series_dictionary)
            {
                ss.AddSeriesEntry(entry.Key, entry.Value, series_description_dictionary[entry.Key]);
            }
        }
        /// <summary>
        /// Copies every selected series file into the first chosen folder, keeping the file name
        /// and overwriting an existing file of that name; an empty paths array copies nothing.
        /// Same-named files from different source folders overwrite one another, and the last copy
        /// wins.
        /// </summary>
        private void ExportSeriesSelection(string[] file_names, string description)
        {
            SFB.StandaloneFileBrowser.OpenFolderPanelAsync(description, "", false, (string[] paths) =>
            {
                for (int i = 0; i < file_names.Length; ++i)
                {
                    if (paths.Length > 0)
                    {
                        string file_name = Path.GetFileName(file_names[i]);
                        string destination_file = Path.Combine(paths[0], file_name);
                        File.Copy(file_names[i], destination_file, true);
                    }
                }
            }
            );
        }
        private bool IsVRActive()
        {
            // Asks the scene through a query event: listeners write into the GetBool, and its
            // value is read afterwards. If no listener writes, whatever GetBool starts with is
            // returned.
            GetBool is_vr_active = new GetBool();
            DesktopInterfaceEvents.IsVRActive.Invoke(is_vr_active);
            return is_vr_active.value;
        }
        private bool IsFileOpen()
        {
            // Same query pattern as IsVRActive, asking whether a file is open.
            GetBool is_file_open = new GetBool();
            DesktopInterfaceEvents.IsFileOpen.Invoke(is_file_open);
            return is_file_open.value;
        }
        private bool IsFileSingleChannel()
        {
            // Same query pattern again, asking whether the open file has a single channel.
            GetBool is_single_channel = new GetBool();
            DesktopInterfaceEvents.IsSingleChannel.Invoke(is_single_channel);
            return is_single_channel.value;
        }
        private void TriggerSteamVREnable()
        {
            OnSteamVREnable?.Invoke();
        }
        private void TriggerSteamVRDisable()
        {
            OnSteamVRDisable?.Invoke();
        }
        private void ToggleController()
        {
            OnToggleController?.Invoke();
        }
        private void ToggleIsOn(Toggle toggle, bool false_condition = false)
        {
            // With false_condition set, both toggle groups are cleared and the given toggle is
            // forced off instead of flipped; the file toggle uses this to keep the file menu
            // closed while VR is active.
            if (false_condition == true)
            {
                _desktop_gui_instance._main_toggle_group.SetAllTogglesOff(true);
                _desktop_gui_instance._menu_toggle_group.SetAllTogglesOff(true);

                toggle.isOn = false;
                return;
            }

            // Setting isOn to a new value fires the toggle's own value-changed listeners, which is
            // how the top-level toggles reach the menu toggles.
            toggle.isOn = !toggle.isOn;
        }
        private void ToggleGameObjectActive(GameObject gameobject)
        {
            // Flips only the object's own active flag; a child of an inactive parent stays hidden
            // even when this turns it on.
            gameobject.SetActive(!gameobject.activeSelf);
        }
        private void SetMasterController(SteamVR_Input_Sources steamvr_input_source)
        {
            OnSetMasterController?.Invoke(steamvr_input_source);
        }
        private void TriggerCloseConfirmDialog()
        {
            OnCloseApplication?.Invoke();
        }
        private void TriggerWebsiteOpen(string web_site)
        {
            Application.OpenURL(web_site);
        }
        private void SaveCSVFeatures()
        {
            // Save dialog with default name "features" and extension csv. OnSaveCSVFeatures is
            // raised, tagged FeatureFormat.CSV, only for a non-empty path with a subscriber.
            SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Features", "", "features", "csv", (string path) =>
            {
                if (OnSaveCSVFeatures != null && path != null && path.Length > 0)
                    OnSaveCSVFeatures(path, FeatureFormat.CSV);
            });
        }
        private void SaveTIFFFeatures()
        {
            // TIFF counterpart of SaveCSVFeatures, using extension tif and FeatureFormat.TIFF.
            SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Features", "", "features", "tif", (string path) =>
            {
                if (OnSaveTIFFFeatures != null && path != null && path.Length > 0)
                    OnSaveTIFFFeatures(path, FeatureFormat.TIFF);
            });
        }
        /// <summary>
        /// An empty temp_path means no path was chosen and yields INVALID_FILE. save_path is
        /// written only on success, so on INVALID_FILE the caller's string stays as it was.
        /// </summary>
        public IOStatus GetSaveFilePath(string title, string default_title, string file_type, ref string save_path)
        {
            string temp_path = "";

            SFB.StandaloneFileBrowser.SaveFilePanelAsync(title, "", default_title, file_type, (string path) =>
            {
                if (path != null && path.Length > 0)
                    temp_path = path;
            });

            if (temp_path == "")
                return IOStatus.INVALID_FILE;

            // An existing file at the chosen path is deleted before returning, so the caller
            // starts with no file at that path.
            if (File.Exists(temp_path))
                File.Delete(temp_path);

            save_path = temp_path;
            return IOStatus.SUCCESS;
        }
        /// <summary>
        /// Same contract as GetSaveFilePath for opening: the first selected path goes into
        /// open_path on success and is left untouched on INVALID_FILE. file_type is passed to the
        /// dialog as the extension.
        /// </summary>
        public IOStatus GetOpenFilePath(string title, string file_type, ref string open_path)
        {
            string temp_path = "";

            SFB.StandaloneFileBrowser.OpenFilePanelAsync(title, "", file_type, false, (string[] paths) =>
            {
                if (paths != null && paths.Length > 0)
                    temp_path = paths[0];
            });

            if (temp_path == "")
                return IOStatus.INVALID_FILE;

            open_path = temp_path;
            return IOStatus.SUCCESS;
        }
        /// <summary>
        /// Uses the blocking folder dialog, so the result is known on return. A null or empty
        /// array, or an empty first entry, yields INVALID_FILE and leaves folder_path unchanged.
        /// </summary>
        public IOStatus GetOpenFolderPath(string title, ref string folder_path)
        {
            string[] paths = SFB.StandaloneFileBrowser.OpenFolderPanel(title, "", false);
            if (paths == null || paths.Length == 0 || paths[0] == "")
                return IOStatus.INVALID_FILE;

            folder_path = paths[0];
            return IOStatus.SUCCESS;
        }

        /// <summary>
        /// The Python exchange events carry no arguments; the actual data transfer is done by their
        /// subscribers.
        /// </summary>
        private void ReceiveFromPython()
        {
            OnReceiveFromPython?.Invoke();
        }
        private void TransmitToPython()
        {
            OnTransmitToPython?.Invoke();
        }
        #endregion Methods private/public


    }
}
