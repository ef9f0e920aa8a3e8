/*
 * Connects the scene, the interface and the export context for a volume's annotations. Scene panel
 * updates arrive in StartAnnotations as untyped data; they are cast to the matching AnnotationData
 * and stored per volume and widget type by Annotate, while OnUpdateWidgetPanelData pushes a stored
 * value to the panel. Save, open, export and delete requests from the panels go through
 * SaveAnnotation, OpenAnnotation, ExportAnnotation and DeleteAnnotation. These read or change the
 * scene through the volume's render handle, and open and delete finish with ShowAnnotation, which
 * re-reads the scene into the dictionary and the panel. File dialogs are shared through SaveFile,
 * and SaveSummary waits for a histogram computation before writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Diva.Events;
using Diva.Export;
using Diva.Interface;
using Diva.Scene.Film.Spline;
using Diva.Scene.Interact.Cropper;
using Diva.Scene.Interact.Selector;
using Diva.Scene.Measure.Counter;
using Diva.Scene.Measure.Ruler;
using Diva.Scene.Measure.Volumetry;
using Diva.Scene.View.Clipper;
using Diva.Utilities;
using Diva.Volume;

namespace Diva
{
    /// <summary>
    /// The annotations: the scene's measures reach the volume's panels, the annotation icons save, open, export and
    /// delete their JSON, the tagger and selector panels save masks and crop, the information panel shows what the
    /// loader read, and the static hubs reset the selected volume or write its HTML summary.
    /// </summary>
    public partial class Main
    {
        /// <summary>
        /// The annotations saved with a volume's metadata.
        /// </summary>
        static readonly WidgetType[] ANNOTATIONS = { WidgetType.Ruler, WidgetType.Counter, WidgetType.Volumetry, WidgetType.Selector, WidgetType.Tagger,
                                                     WidgetType.Spline, WidgetType.Cropper, WidgetType.Clipper, WidgetType.ScreenCapture };

        /// <summary>
        /// Subscribes every handler once for this Main. The two static hub listeners are never
        /// removed, which is why they check this for destruction.
        /// </summary>
        partial void StartAnnotations()
        {
            // The scene delivers each panel update as an object, and it is cast to the array type
            // of that widget. A payload of another type throws InvalidCastException. Annotate only
            // stores the value; it reaches the panel when OnUpdateWidgetPanelData fires for that
            // type.
            _context_scene.OnCounterPanelUpdate += (handle, data) => Annotate(handle, WidgetType.Counter, new CounterData { _counts = (Vector3[][])data });
            _context_scene.OnRulerPanelUpdate += (handle, data) => Annotate(handle, WidgetType.Ruler, new RulerData { _rulers = (Vector3[][])data });
            _context_scene.OnVolumetryPanelUpdate += (handle, data) => Annotate(handle, WidgetType.Volumetry, new VolumetryData { _volumetries = (Vector4[][])data });
            _context_scene.OnSelectorPanelUpdate += (handle, data) => Annotate(handle, WidgetType.Selector, new SelectorData { _volume_positions = (Vector3[][])data });
            _context_scene.OnTaggerPanelUpdate += (handle, data) => Annotate(handle, WidgetType.Tagger, new TaggerData { _volume_positions = (Vector3Int[][])data });
            _context_scene.OnPointCloudTrajectoryPanelUpdate += (handle, data) => Annotate(handle, WidgetType.PointCloudTrajectory, new PointCloudTrajectoryData { _trajectory_id_list = (List<float>)data });
            _context_scene.OnSplinePanelUpdate += (handle, positions, rotations) => Annotate(handle, WidgetType.Spline, new SplineData { _volume_positions = (Vector3[])positions, _local_rotations = (Quaternion[])rotations });
            // Both indexers throw: _volumes for an unknown system id, and the annotation
            // dictionary when nothing has been stored yet for that type.
            _context_scene.OnUpdateWidgetPanelData += (handle, type) =>
            {
                Volume.Volume volume = _volumes[handle._system_id];
                _context_interface.UpdateWidgetData(volume, (WidgetType)type, volume._annotation_data_dictionary[(WidgetType)type]);
            };

            // The parameters argument is ignored. The information is rebuilt from the volume data
            // each time.
            _context_interface.OnInformationPanel += (volume, parameters) => ShowInformation(volume);
            _context_interface.OnJSONSave += (volume, type) => SaveAnnotation(volume, (WidgetType)type);
            _context_interface.OnJSONOpen += OpenAnnotation;
            _context_interface.OnJSONExport += ExportAnnotation;
            _context_interface.OnJSONDelete += DeleteAnnotation;
            // Panel deletions name a volume, and the scene is addressed by that volume's render
            // handle.
            _context_interface.OnCounterDelete += (volume, label, position) => _context_scene.CounterDelete(volume._render_resource_handle, label, position);
            _context_interface.OnRulerDelete += (volume, position) => _context_scene.RulerDelete(volume._render_resource_handle, position);
            _context_interface.OnVolumetryDelete += (volume, label, position) => _context_scene.VolumetryDelete(volume._render_resource_handle, label, position);
            // SaveFile asks for the path first, so the scene writes the mask only after the user
            // has answered with a path. A cancelled dialog writes nothing.
            _context_interface.OnTaggerSaveMask += (volume, label) => SaveFile("Save Mask", "mask", "tif", path => _context_scene.TaggerSaveMask(volume._render_resource_handle, label, path));
            _context_interface.OnSelectorSaveMask += (volume, label) => SaveFile("Save Mask", "mask", "tif", path => _context_scene.SelectorSaveMask(volume._render_resource_handle, label, path));
            // Crop and erase saves act on the volume's current frame only.
            _context_interface.OnSelectorSaveCrop += (volume, label) => SaveFile("Save Crop", "crop", "tif", path => _context_scene.SelectorSaveCrop(volume._render_resource_handle, volume._volume_data.CurrentFrame(), label, path));
            _context_interface.OnSelectorSaveErase += (volume, label) => SaveFile("Save Erase", "erase", "tif", path => _context_scene.SelectorSaveErase(volume._render_resource_handle, volume._volume_data.CurrentFrame(), label, path));
            // The cropped or erased bricks are written to the hidden buffer: the swap shows them.
            _context_interface.OnSelectorCrop += (volume, label) =>
            {
                _context_scene.SelectorCrop(volume._render_resource_handle, volume._volume_data.CurrentFrame(), label);
                _context_scene.Swap(volume._render_resource_handle);
            };
            _context_interface.OnSelectorErase += (volume, label) =>
            {
                _context_scene.SelectorErase(volume._render_resource_handle, volume._volume_data.CurrentFrame(), label);
                _context_scene.Swap(volume._render_resource_handle);
            };

            // The hubs are static: a root of an earlier scene stays subscribed, but is destroyed.
            DesktopInterfaceEvents.ResetVolumeEvent.AddListener(() =>
            {
                // Unity's == reports a destroyed component as null, so a listener left over from a
                // destroyed Main returns here instead of touching its fields.
                if (this == null || _selected_volume == null)
                {
                    return;
                }
                _context_scene.ResetVolume(_selected_volume);
                _uploading = _selected_volume._render_resource_handle;
            });
            DesktopInterfaceEvents.LaunchSummaryEvent.AddListener(() =>
            {
                if (this != null && _selected_volume != null)
                {
                    SaveSummary(_selected_volume);
                }
            });
        }

        /// <summary>
        /// Runs per volume. The information panel is filled at once from the loader's data.
        /// </summary>
        partial void InitializeVolumeAnnotations(Volume.Volume volume)
        {
            ShowInformation(volume);
            // The selector panel has no icon that initializes it, and its rows call their buttons' handlers unchecked.
            _context_interface.InitializeWidgetPanel(volume, WidgetType.Selector);
        }

        /// <summary>
        /// Writes each type in ANNOTATIONS in order. Channels, parameters and point cloud
        /// trajectories are not in that list, so they are not saved here.
        /// </summary>
        partial void SaveVolumeAnnotations(Volume.Volume volume)
        {
            foreach (WidgetType type in ANNOTATIONS)
            {
                SaveAnnotation(volume, type);
            }
        }

        /// <summary>
        /// Replaces any earlier value for this type. This throws if the handle's system id has no
        /// volume in _volumes.
        /// </summary>
        void Annotate(RenderResourceHandle handle, WidgetType type, AnnotationData data)
        {
            _volumes[handle._system_id]._annotation_data_dictionary[type] = data;
        }

        /// <summary>
        /// The scene's annotations of this type onto the volume's panel.
        /// </summary>
        void ShowAnnotation(Volume.Volume volume, WidgetType type)
        {
            // Rebuilds the panel data from the scene's current state. Types without a case here,
            // such as Spline, Cropper, Clipper, the channels and Parameters, return before
            // anything is stored or shown, so their panels keep what they had.
            RenderResourceHandle handle = volume._render_resource_handle;
            AnnotationData data;
            switch (type)
            {
                case WidgetType.Counter: data = new CounterData { _counts = _context_scene.GetCounterArray(handle) }; break;
                case WidgetType.Ruler: data = new RulerData { _rulers = _context_scene.GetRulerArray(handle) }; break;
                case WidgetType.Volumetry: data = new VolumetryData { _volumetries = _context_scene.GetVolumetryArray(handle) }; break;
                case WidgetType.Selector: data = new SelectorData { _volume_positions = _context_scene.GetSelectorPositions(handle) }; break;
                case WidgetType.Tagger: data = new TaggerData { _volume_positions = _context_scene.GetTaggerArray(handle) }; break;
                case WidgetType.ScreenCapture:
                    string[] paths = null;
                    Texture2D[] textures = null;
                    // Both arrays start as null and are filled by the scene through ref.
                    _context_scene.GetScreenCaptures(handle, ref paths, ref textures);
                    data = new ScreenCaptureData { _file_paths = paths, _capture_textures = textures };
                    break;
                default: return;
            }
            volume._annotation_data_dictionary[type] = data;
            _context_interface.UpdateWidgetData(volume, type, data);
        }

        /// <summary>
        /// What the volume's loader read, one line a fact (the DICOM tags for a series).
        /// </summary>
        void ShowInformation(Volume.Volume volume)
        {
            VolumeData data = volume._volume_data;
            // Invariant culture keeps '.' as the decimal mark. For example, sizes 0.5, 0.5 and 2
            // with " um" format as "0.5 x 0.5 x 2 um".
            string Sizes(float x, float y, float z, string units) => string.Format(CultureInfo.InvariantCulture, "{0} x {1} x {2}{3}", x, y, z, units);
            // The presence of DICOM file handles decides the unit: a DICOM series is shown in mm,
            // and anything else in um.
            string units = data._file_handles_dicom == null ? " um" : " mm";
            // The physical size is each pixel count times its voxel size. For example, a width of
            // 512 with a voxel size of 0.5 gives 256.
            InformationData information = new InformationData
            {
                _file_name = Path.GetFileName(data._file_path), _directory = Path.GetDirectoryName(data._file_path),
                _dimensions = Sizes(data._width, data._height, data._depth, ""), _bit_depth = data._bits_per_sample.ToString(),
                _channels = data._samples_per_pixel.ToString(), _frames = data._number_of_frames.ToString(),
                _pixel_dimensions = Sizes(data._voxel_size_x, data._voxel_size_y, data._voxel_size_z, units),
                _physical_dimensions = Sizes(data._width * data._voxel_size_x, data._height * data._voxel_size_y, data._depth * data._voxel_size_z, units)
            };
            // The patient and acquisition fields are filled only for a DICOM series. For other
            // files they keep the defaults of InformationData.
            if (data._file_handles_dicom != null)
            {
                DICOM.DICOMMetadata d = data._dicom_metadata;
                (information._patient_id, information._patient_name, information._patient_age, information._patient_sex) = (d._patient_id, d._patient_name, d._patient_age, d._patient_sex);
                (information._patient_height, information._patient_weight, information._date, information._study_description) = (d._patient_height, d._patient_weight, d._study_date, d._study_description);
                (information._institution, information._modality, information._manufacturer, information._field_strength) = (d._institution_name, d._modality, d._manufacturer, d._magnetic_field_strength);
                (information._protocol, information._sequence_name, information._contrast_agent, information._patient_position) = (d._protocol_name, d._sequence_name, d._contrast_agent, d._patient_position);
                (information._body_part_examined, information._heart_rate, information._series_description, information._series_number) = (d._body_part_examined, d._heart_rate, d._series_description, d._series_number);
                (information._scanning_sequence, information._scan_options, information._sequence_variant, information._acquisition_number) = (d._scanning_sequence, d._scan_options, d._sequence_variant, d._acquisition_number);
                (information._repetition_time, information._echo_time, information._flip_angle) = (d._repetition_time, d._echo_time, d._flip_angle);
            }
            // The information is stored in the dictionary first and then shown, so later
            // OnUpdateWidgetPanelData calls for Information find it.
            volume._annotation_data_dictionary[WidgetType.Information] = information;
            _context_interface.UpdateWidgetData(volume, WidgetType.Information, information);
        }

        /// <summary>
        /// The annotation of this type into the volume's export folder; the channels save the transfer functions.
        /// </summary>
        void SaveAnnotation(Volume.Volume volume, WidgetType type)
        {
            // Most cases fetch from the scene through ref and write only when the getter returns
            // 0. Any other return writes nothing and reports nothing. Types without a case are
            // ignored.
            VolumeData data = volume._volume_data;
            RenderResourceHandle handle = volume._render_resource_handle;
            switch (type)
            {
                case WidgetType.Ruler:
                    RulerSegment[] rulers = null;
                    if (_context_scene.GetRulers(handle, ref rulers) == 0)
                    {
                        _context_export.SaveRuler(data, rulers);
                    }
                    break;
                case WidgetType.Counter:
                    Count[] counts = null;
                    if (_context_scene.GetCount(handle, ref counts) == 0)
                    {
                        _context_export.SaveCounter(data, counts);
                    }
                    break;
                case WidgetType.Volumetry:
                    Volumetry[] volumetries = null;
                    if (_context_scene.GetVolumetry(handle, ref volumetries) == 0)
                    {
                        _context_export.SaveVolumetry(data, volumetries);
                    }
                    break;
                case WidgetType.Selector:
                    Selection[] selections = null;
                    if (_context_scene.GetSelector(handle, ref selections) == 0)
                    {
                        _context_export.SaveSelector(data, selections);
                    }
                    break;
                case WidgetType.Tagger:
                    Vector3Int[][] tags = null;
                    if (_context_scene.GetTags(handle, ref tags) == 0)
                    {
                        _context_export.SaveTagger(data, tags);
                    }
                    break;
                case WidgetType.Spline:
                    SplineSegment spline = null;
                    // A spline is read only once the scene reports it as loaded. Without a spline
                    // nothing is written.
                    if (_context_scene.SplineLoaded(handle) && _context_scene.GetSpline(handle, ref spline) == 0)
                    {
                        _context_export.SaveSpline(data, spline);
                    }
                    break;
                case WidgetType.Cropper:
                    ConvexHullData[] hulls = null;
                    if (_context_scene.GetConvexHull(handle, ref hulls) == 0)
                    {
                        _context_export.SaveConvexHulls(data, hulls);
                    }
                    break;
                case WidgetType.Clipper:
                    // Clipper and screen-capture saves do not check the scene's result, so they
                    // write whatever the list or array holds, which may be empty or null.
                    List<ClippingPlane> planes = new List<ClippingPlane>();
                    _context_scene.GetClippingPlanes(handle, ref planes);
                    _context_export.SaveClipper(data, planes);
                    break;
                case WidgetType.ScreenCapture:
                    string[] names = null;
                    _context_scene.GetScreenCaptureNames(ref names, handle);
                    _context_export.SaveScreenCaptures(data, names);
                    break;
                // Every channel type saves the whole volume's transfer functions, whichever
                // channel was asked for.
                case WidgetType.Channel1: case WidgetType.Channel2: case WidgetType.Channel3: case WidgetType.Channel4:
                    SaveVolumeTransferFunction(volume);
                    break;
                case WidgetType.Parameters:
                    // The indexer throws if no parameters have been recorded for this volume.
                    _context_export.SaveVisualizationParameters(data, _visualization_parameters[volume]);
                    break;
            }
        }

        /// <summary>
        /// The annotation of this type from the JSON file answered (screen captures: the volume's own) onto the scene
        /// and its panel.
        /// </summary>
        void OpenAnnotation(Volume.Volume volume, Enum widget_type)
        {
            // Loads a file into the scene, and on success re-reads the scene into the panel
            // through ShowAnnotation.
            WidgetType type = (WidgetType)widget_type;
            string path = "";
            // Screen captures skip the dialog and load from the volume's own data. For the other
            // types, a cancelled or failed dialog returns without logging.
            if (type != WidgetType.ScreenCapture && _context_interface.GetOpenFilePath("Open " + type, "json", ref path) != IOStatus.SUCCESS)
            {
                return;
            }
            VolumeData data = volume._volume_data;
            RenderResourceHandle handle = volume._render_resource_handle;
            // Status starts as SUCCESS, so the channel cases and types without a case reach
            // ShowAnnotation without any load having reported success.
            ExportStatus status = ExportStatus.SUCCESS;
            switch (type)
            {
                case WidgetType.Ruler:
                    Vector3[][] rulers = null;
                    if ((status = _context_export.LoadRuler(data, ref rulers, path)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.RulerLoad(handle, rulers);
                    }
                    break;
                case WidgetType.Counter:
                    Vector3[][] counts = null;
                    if ((status = _context_export.LoadCounter(data, ref counts, path)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.CounterLoad(handle, counts);
                    }
                    break;
                case WidgetType.Volumetry:
                    Vector4[][] volumetries = null;
                    if ((status = _context_export.LoadVolumetry(data, ref volumetries, path)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.VolumetryLoad(handle, volumetries);
                    }
                    break;
                case WidgetType.Selector:
                    Vector3[][] selections = null;
                    uint[][] sizes = null;
                    if ((status = _context_export.LoadSelector(data, ref selections, ref sizes, path)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.SelectorLoad(handle, selections, sizes);
                    }
                    break;
                case WidgetType.Tagger:
                    Vector3Int[][] tags = null;
                    if ((status = _context_export.LoadTagger(data, ref tags, path)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.TaggerLoad(handle, tags);
                    }
                    break;
                case WidgetType.Spline:
                    Vector3[] positions = null;
                    Quaternion[] rotations = null;
                    if ((status = _context_export.LoadSpline(data, ref positions, ref rotations, path)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.SplineLoad(handle, positions, rotations);
                    }
                    break;
                case WidgetType.Cropper:
                    Vector3[][] hulls = null;
                    if ((status = _context_export.LoadConvexHull(data, ref hulls, path)) == ExportStatus.SUCCESS)
                    {
                        // The outer index of hulls becomes the label. For example, two loaded
                        // hulls add their points under labels 0 and 1, one point per call.
                        for (uint label = 0; label < hulls.Length; label++)
                        {
                            foreach (Vector3 point in hulls[label])
                            {
                                _context_scene.ConvexHullAddPoint(handle, point, label);
                            }
                        }
                    }
                    break;
                case WidgetType.Clipper:
                    ClippingPlane[] planes = null;
                    if ((status = _context_export.LoadClipper(data, ref planes, path)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.LoadClippingPlanes(handle, planes);
                    }
                    break;
                case WidgetType.ScreenCapture:
                    string[] names = null;
                    if ((status = _context_export.LoadScreenCaptures(data, ref names)) == ExportStatus.SUCCESS)
                    {
                        _context_scene.ScreenCaptureLoad(handle, names);
                    }
                    break;
                case WidgetType.Channel1: case WidgetType.Channel2: case WidgetType.Channel3: case WidgetType.Channel4:
                    // The channels load through InitializeVolumeTransferFunction, whose result
                    // does not set status.
                    InitializeVolumeTransferFunction(volume, path);
                    break;
                case WidgetType.Parameters:
                    VisualizationParameters parameters = null;
                    if ((status = _context_export.LoadVisualizationParameters(data, ref parameters, path)) == ExportStatus.SUCCESS)
                    {
                        // The loaded parameters replace the stored ones before they are applied,
                        // so ApplyVisualizationParameters sees the new values.
                        _visualization_parameters[volume] = parameters;
                        ApplyVisualizationParameters(volume);
                    }
                    break;
            }
            // ShowAnnotation does nothing for types it has no case for, so a successful open of
            // Spline, Cropper, Clipper, a channel or Parameters leaves their panels as they were.
            if (status == ExportStatus.SUCCESS)
            {
                ShowAnnotation(volume, type);
            }
            else
            {
                // For screen captures the path is still "", so the message names no file.
                Debug.LogError("Could not open " + path + ": " + status);
            }
        }

        /// <summary>
        /// The annotation of this type as CSV, where ContextExport has an exporter for it, at the path answered.
        /// </summary>
        void ExportAnnotation(Volume.Volume volume, Enum widget_type)
        {
            // The scene data is fetched before the dialog opens. Each lambda captures its fetched
            // array, so the export writes that snapshot.
            WidgetType type = (WidgetType)widget_type;
            VolumeData data = volume._volume_data;
            RenderResourceHandle handle = volume._render_resource_handle;
            // This stays null for types without an exporter here, or when the scene getter fails.
            // The request then ends with no dialog and no message.
            Func<string, ExportStatus> export = null;
            switch (type)
            {
                case WidgetType.Ruler:
                    RulerSegment[] rulers = null;
                    if (_context_scene.GetRulers(handle, ref rulers) == 0)
                    {
                        export = path => _context_export.ExportRuler(data, rulers, path);
                    }
                    break;
                case WidgetType.Counter:
                    Count[] counts = null;
                    if (_context_scene.GetCount(handle, ref counts) == 0)
                    {
                        export = path => _context_export.ExportCounter(data, counts, path);
                    }
                    break;
                case WidgetType.Volumetry:
                    Volumetry[] volumetries = null;
                    if (_context_scene.GetVolumetry(handle, ref volumetries) == 0)
                    {
                        export = path => _context_export.ExportVolumetry(data, volumetries, path);
                    }
                    break;
                case WidgetType.Selector:
                    Selection[] selections = null;
                    if (_context_scene.GetSelector(handle, ref selections) == 0)
                    {
                        export = path => _context_export.ExportSelector(data, selections, path);
                    }
                    break;
                case WidgetType.Tagger:
                    Vector3Int[][] tags = null;
                    if (_context_scene.GetTags(handle, ref tags) == 0)
                    {
                        export = path => _context_export.ExportTagger(data, tags, path);
                    }
                    break;
                case WidgetType.Spline:
                    SplineSegment spline = null;
                    if (_context_scene.SplineLoaded(handle) && _context_scene.GetSpline(handle, ref spline) == 0)
                    {
                        export = path => _context_export.ExportSpline(data, spline, path);
                    }
                    break;
            }
            if (export != null)
            {
                // The suggested file name is the type in lower case, for example "ruler" for
                // Ruler, with the csv extension.
                SaveFile("Export " + type, type.ToString().ToLowerInvariant(), "csv", export);
            }
        }

        void DeleteAnnotation(Volume.Volume volume, Enum widget_type)
        {
            // Removes the saved file, clears the scene state of that type, and then refreshes the
            // panel.
            WidgetType type = (WidgetType)widget_type;
            RenderResourceHandle handle = volume._render_resource_handle;
            // Nothing was saved where the volume's folder is missing.
            if (Directory.Exists(_context_export.GetExportPath(volume._volume_data)))
            {
                // This runs whatever the type. Types without a scene reset below, such as Clipper
                // and ScreenCapture, only lose their saved file.
                _context_export.DeleteAnnotation(volume._volume_data, type);
            }
            switch (type)
            {
                case WidgetType.Ruler: _context_scene.ResetRuler(handle); break;
                case WidgetType.Counter: _context_scene.ResetCounter(handle); break;
                case WidgetType.Volumetry: _context_scene.ResetVolumetry(handle); break;
                case WidgetType.Selector: _context_scene.ResetSelector(handle); break;
                case WidgetType.PointCloudTrajectory: _context_scene.ResetTrajectorySelector(handle); break;
                case WidgetType.Tagger: _context_scene.ResetTagger(handle); break;
                case WidgetType.Spline: _context_scene.ResetSpline(handle); break;
                case WidgetType.Cropper: _context_scene.ResetCropper(handle); break;
            }
            // This re-reads the now reset scene, so the panel empties for the types that
            // ShowAnnotation handles.
            ShowAnnotation(volume, type);
        }

        /// <summary>
        /// Asks where to write, then writes there with save.
        /// </summary>
        void SaveFile(string title, string name, string extension, Func<string, ExportStatus> save)
        {
            string path = "";
            // The && means save runs only after a path is answered. Cancelling writes and logs
            // nothing, and only a failed write is logged.
            if (_context_interface.GetSaveFilePath(title, name, extension, ref path) == IOStatus.SUCCESS && save(path) != ExportStatus.SUCCESS)
            {
                Debug.LogError("Could not write " + path);
            }
        }

        /// <summary>
        /// results.html in the volume's export folder, once the volume's histogram is known.
        /// </summary>
        void SaveSummary(Volume.Volume volume)
        {
            RenderResourceHandle handle = volume._render_resource_handle;
            // Without a histogram, a compute job is queued whose callback ignores its argument and
            // calls SaveSummary again. That call writes only if the histogram is set by then;
            // otherwise it queues another job.
            if (volume._volume_data._normalized_log_histograms == null)
            {
                _compute_jobs.Add(_context_compute.ComputeHistogram(volume._volume_data, data => SaveSummary(volume)));
            }
            else
            {
                // CreateDirectory creates the export folder if it is missing and leaves an
                // existing one as it is, so the HTML write has a folder to go into.
                Directory.CreateDirectory(_context_export.GetExportPath(volume._volume_data));
                _context_export.SaveHTMLResults(volume._volume_data, _context_scene.GetViewInstance(handle), _context_scene.GetMeasureInstance(handle));
            }
        }
    }
}
