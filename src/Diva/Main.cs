/*
 * Creates the scene, interface, export, communication and compute contexts in Start and joins
 * their events, then Update does the per-frame work: it runs the actions handed over from worker
 * threads, swaps finished uploads, reaps finished compute jobs and completes a close. Opening
 * reads a volume on a worker task in Load, which hands the result back to the main thread through
 * RunOnMainThread. AddVolume then creates the render volume, registers it, fills its panels and
 * sets up its transfer functions and annotations. Deleting a volume renumbers the handles of the
 * later ones so that each index in _volumes stays equal to its handle's _system_id.
 * CloseApplication only sets a flag and starts the deletions, and Update quits once none remain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;
using Dicom;
using LibTiff;
using Valve.VR;
using Diva.Communication;
using Diva.Compute;
using Diva.Events;
using Diva.Export;
using Diva.Interface;
using Diva.Scene;
using Diva.Utilities;
using Diva.Volume;

namespace Diva
{
    /// <summary>
    /// The root script: creates the contexts, joins their events and does the per-frame work. This file holds the
    /// opening, selection and deletion of volumes, VR and closing; the other event groups live in further partial
    /// files of Main and join in through the partial methods below.
    /// </summary>
    public partial class Main : MonoBehaviour
    {
        /// <summary>
        /// This rig is passed to ContextScene when it is created in Start.
        /// </summary>
        public GameObject _camera_rig;

        /// <summary>
        /// All five contexts are created at the start of Start, before any event is subscribed, and
        /// every handler uses them.
        /// </summary>
        internal ContextScene<Volume.Volume> _context_scene;
        ContextInterface<Volume.Volume> _context_interface;
        ContextExport _context_export;
        ContextCommunication _context_communication;
        ContextCompute _context_compute;

        /// <summary>
        /// The open volumes in the scene's order: a volume's index is its handle's _system_id.
        /// </summary>
        internal List<Volume.Volume> _volumes = new List<Volume.Volume>();
        /// <summary>
        /// Filled by AddVolume, read by ApplyVisualizationParameters and SaveMetadata, and cleared
        /// by DeleteVolume.
        /// </summary>
        Dictionary<Volume.Volume, VisualizationParameters> _visualization_parameters = new Dictionary<Volume.Volume, VisualizationParameters>();
        /// <summary>
        /// Read by the mouse-leave handler and the single-channel query, and cleared when the
        /// volume is deleted.
        /// </summary>
        Volume.Volume _selected_volume;
        /// <summary>
        /// OpenCL jobs, polled each frame until complete, then terminated and cleaned up.
        /// </summary>
        List<ComputeJob> _compute_jobs = new List<ComputeJob>();
        /// <summary>
        /// Worker threads fill the queue and Update empties it, each side holding the queue's lock.
        /// </summary>
        Queue<Action> _main_thread_actions = new Queue<Action>();
        /// <summary>
        /// The scene's upload status of this frame. A caller of SetVolumeData sets _uploading to the handle, whose
        /// buffers are swapped once the upload is finished.
        /// </summary>
        VolumeLoadingStatus _volume_loading_status;
        /// <summary>
        /// Update swaps the buffers and clears this once the scene reports Finished, and
        /// DeleteVolume clears it for a deleted volume.
        /// </summary>
        RenderResourceHandle _uploading;
        /// <summary>
        /// Set by CloseApplication and read by Update, which handles it once and then resets it.
        /// </summary>
        bool _closing;

        /// <summary>
        /// Main's other partial files implement these partial void methods, and the compiler drops
        /// the call to any of them that has no implementation.
        /// </summary>
        partial void StartTransferFunctions();
        /// <summary>
        /// A new volume's transfer functions, from the file at path ("" for the volume's saved file).
        /// </summary>
        partial void InitializeVolumeTransferFunction(Volume.Volume volume, string path);
        partial void SaveVolumeTransferFunction(Volume.Volume volume);
        partial void StartAnnotations();
        partial void InitializeVolumeAnnotations(Volume.Volume volume);
        partial void SaveVolumeAnnotations(Volume.Volume volume);
        partial void StartPanels();
        partial void UpdatePanels();
        partial void StartVoxelLearning();
        partial void UpdateVoxelLearning();
        partial void StartTrajectories();
        partial void StartVR();

        void Start()
        {
            // Set first, because AddVolume later places every volume in front of this camera.
            Globals._camera = Camera.main;
            Instantiate(Resources.Load("Diva/Trajectories/Trajectories"));
            _context_scene = new ContextScene<Volume.Volume>(_camera_rig);
            _context_interface = new ContextInterface<Volume.Volume>();
            _context_export = new ContextExport();
            _context_communication = new ContextCommunication();
            _context_compute = new ContextCompute();
            _context_interface.DisplayComputerIdentification(SystemInfo.deviceUniqueIdentifier);

            _context_scene.OnVREnabled += _context_interface.SteamVREnabled;
            _context_scene.OnVRDisabled += _context_interface.SteamVRDisabled;

            // A stack reads from the first path, and json keeps the example's JSON paths, becoming
            // null if the argument is of another type.
            _context_interface.OnStackOpen += (paths, json) => Load(paths[0], percentage => ReadTIFF(paths[0], null, percentage), json as JSONPath[]);
            // A sequence takes every file of the folder whose extension, in any case, is .tif or
            // .tiff, sorted by name with one file per slice.
            _context_interface.OnSequenceOpen += (paths, json) => Load(paths[0], percentage => ReadTIFF(paths[0], Directory.GetFiles(paths[0]).Where(f => new[] { ".tif", ".tiff" }.Contains(Path.GetExtension(f).ToLower())).OrderBy(f => f).ToArray(), percentage));
            _context_interface.OnDICOMOpen += OpenDICOMFolder;
            // Only the file list is used, and the second argument is ignored.
            _context_interface.OnSeriesSelection += (files, objects) => OpenDICOMSeries(files);
            _context_interface.SubscribeSeriesSelectionEvent();
            // Raised nowhere: the examples open through OnStackOpen with their JSON paths once these have subscribers.
            _context_interface.OnLoadTransferFunction += delegate { };
            _context_interface.OnLoadExampleVisualizationParameters += delegate { };

            _context_interface.OnSteamVREnable += _context_scene.EnableVR;
            _context_interface.OnSteamVRDisable += _context_scene.DisableVR;
            _context_interface.OnToggleController += _context_scene.ToggleController;
            _context_interface.OnSetMasterController += _context_scene.SetMasterController;
            _context_interface.OnCloseApplication += CloseApplication;

            _context_interface.OnVolumeSelection += SelectVolume;
            _context_interface.OnVolumeMouseEnter += volume => _context_scene.HoverVolumeBox(volume._render_resource_handle);
            // Leaving a volume's box restores its selected look if it is the selected volume, and
            // its plain look otherwise.
            _context_interface.OnVolumeMouseLeave += volume =>
            {
                if (volume == _selected_volume)
                {
                    _context_scene.SelectVolumeBox(volume._render_resource_handle);
                }
                else
                {
                    _context_scene.ReleaseVolumeBox(volume._render_resource_handle);
                }
            };
            _context_interface.OnVolumeMetadataSave += SaveMetadata;
            _context_interface.OnVolumeMetadataDeletion += volume => _context_export.DeleteMetadata(volume._volume_data);
            // Runs before the transfer-function handler for this event, which subscribes later in
            // StartTransferFunctions.
            _context_interface.OnVolumeDeletion += DeleteVolume;

            // These listeners answer the desktop interface's queries by writing the result into
            // the answer object.
            DesktopInterfaceEvents.IsVRActive.AddListener(answer => answer.value = Globals.IsVREnabled());
            DesktopInterfaceEvents.IsFileOpen.AddListener(answer => answer.value = _volumes.Count > 0);
            DesktopInterfaceEvents.IsSingleChannel.AddListener(answer => answer.value = _selected_volume != null && _context_scene.IsSingleChannel(_selected_volume._render_resource_handle));

            // The partial groups start after the core subscriptions, so on a shared event the core
            // handler runs first.
            StartTransferFunctions();
            StartAnnotations();
            StartPanels();
            StartVoxelLearning();
            StartTrajectories();
            StartVR();
        }

        void Update()
        {
            Action[] actions;
            lock (_main_thread_actions)
            {
                // The queue is copied and emptied under the lock and run outside it, so workers
                // are never held up by an action. An action that enqueues another action runs it
                // on the next frame.
                actions = _main_thread_actions.ToArray();
                _main_thread_actions.Clear();
            }
            foreach (Action action in actions)
            {
                action();
            }

            _volume_loading_status = _context_scene.VolumeLoadingStatus();
            // The buffers are swapped only once the scene reports Finished and an upload is
            // pending, and the handle is cleared so the swap happens just once.
            if (_volume_loading_status == VolumeLoadingStatus.Finished && _uploading != null)
            {
                _context_scene.Swap(_uploading);
                _uploading = null;
            }

            // Walking backwards lets RemoveAt drop a finished job without skipping the job that
            // follows it.
            for (int i = _compute_jobs.Count - 1; i >= 0; i--)
            {
                if (_compute_jobs[i].IsComplete())
                {
                    _compute_jobs[i].Terminate();
                    _compute_jobs[i].Cleanup();
                    _compute_jobs.RemoveAt(i);
                }
            }

            // The close dialog is answered (or none was shown): quit once every volume is closed.
            if (_closing && !Globals.yes_no_cancel_window.activeSelf)
            {
                // The flag is cleared here, so a cancelled or still unfinished close will not quit
                // later without a new request.
                _closing = false;
                if (_volumes.Count == 0)
                {
                    Application.Quit();
                }
            }

            UpdatePanels();
            UpdateVoxelLearning();
        }

        void OnApplicationQuit()
        {
            // The compute context is cleaned up and SteamVR is disposed of as the application
            // quits.
            _context_compute.Cleanup();
            SteamVR.SafeDispose();
        }

        /// <summary>
        /// Runs the action on the main thread, in the next Update; worker threads hand over their results this way.
        /// </summary>
        void RunOnMainThread(Action action)
        {
            lock (_main_thread_actions)
            {
                _main_thread_actions.Enqueue(action);
            }
        }

        /// <summary>
        /// Reads a volume off the main thread under a progress notice, then adds it on the main thread with the
        /// rotation that read gives it and the JSON files that come with it.
        /// </summary>
        void Load(string path, Func<IntPtr, (VolumeData, Quaternion)> read, JSONPath[] json = null)
        {
            // An unmanaged int that the reader raises while the notification displays it. It is
            // freed only on the main thread after the notification is popped, so it outlives the
            // worker's writes.
            IntPtr percentage = Marshal.AllocHGlobal(sizeof(int));
            Marshal.WriteInt32(percentage, 0);
            ID notification = new ID();
            _context_interface.PushProgressNotification("Loading " + Path.GetFileName(path), percentage, ref notification);
            Task.Run(() =>
            {
                (VolumeData data, Quaternion rotation) result = (null, Quaternion.identity);
                try
                {
                    // Any exception is logged and leaves the result null, so the notification is
                    // still removed but no volume is added.
                    result = read(percentage);
                    if (result.data != null)
                    {
                        // The MD5 of the voxel bytes is stored as 32 lowercase hex characters.
                        result.data._md5 = Convert.ToHexString(MD5.HashData(result.data._image_data)).ToLowerInvariant();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(path + ": " + e.Message);
                }
                // AddVolume and the interface calls must run on the main thread, so the result is
                // queued for the next Update.
                RunOnMainThread(() =>
                {
                    _context_interface.PopNotification(notification);
                    Marshal.FreeHGlobal(percentage);
                    if (result.data != null)
                    {
                        AddVolume(result.data, result.rotation, json);
                    }
                });
            });
        }

        /// <summary>
        /// A stack (one file) or a sequence (files, one a slice), every frame one after the other in _image_data.
        /// </summary>
        static (VolumeData, Quaternion) ReadTIFF(string path, string[] files, IntPtr percentage)
        {
            // A sequence takes its metadata from its first file.
            TIFFFile file = Wrapper.TIFFOpen(files == null ? path : files[0], "r");
            TIFF.TIFFMetaData metadata = new TIFF.TIFFMetaData();
            if (file.file == IntPtr.Zero || TIFF.ReadMetadata(file, ref metadata) != TIFF.TIFFStatus.SUCCESS)
            {
                // The file is closed only if it was opened, which covers the case where the
                // metadata could not be read.
                if (file.file != IntPtr.Zero)
                {
                    Wrapper.TIFFClose(file);
                }
                Debug.LogError("Could not read the TIFF file " + path);
                return (null, Quaternion.identity);
            }
            // A stack's depth comes from its slices per channel, and a sequence's depth is its
            // file count.
            uint depth = files == null ? metadata._slices_per_channel : (uint)files.Length;
            // The channel count is whichever is larger, so an RGB file with 3 samples per pixel
            // and a 3-channel hyperstack both give 3 channels.
            uint channels = System.Math.Max(metadata._number_of_channels, metadata._samples_per_pixel);
            // The frame size is scanline × height × depth × (channels / samples per pixel). A
            // 3-channel hyperstack with 1 sample per pixel multiplies by 3, while an RGB file
            // multiplies by 1 because its scanline already holds all three samples.
            int frame_size = metadata._scanline_size * (int)(metadata._height * depth * (channels / metadata._samples_per_pixel));
            VolumeData data = new VolumeData
            {
                _width = metadata._width, _height = metadata._height, _depth = depth, _bits_per_sample = metadata._bits_per_sample,
                _samples_per_pixel = channels, _number_of_frames = metadata._number_of_frames,
                _voxel_size_x = 1, _voxel_size_y = 1, _voxel_size_z = 1, _file_path = path,
                _image_data = new byte[frame_size * metadata._number_of_frames]
            };
            byte[] frame = new byte[frame_size];
            int status = 0;
            // The loop stops at the first frame whose loader returns a nonzero status.
            for (uint f = 0; f < data._number_of_frames && status == 0; f++)
            {
                status = LoadTIFF(file, files, metadata, depth, f, frame, percentage);
                // Frame f lands at offset f × frame_size, so the frames sit one after another.
                Buffer.BlockCopy(frame, 0, data._image_data, (int)f * frame_size, frame_size);
            }
            Wrapper.TIFFClose(file);
            if (status != 0)
            {
                Debug.LogError("Could not read " + path);
            }
            // Any failure discards the whole volume.
            return (status == 0 ? data : null, Quaternion.identity);
        }

        /// <summary>
        /// Samples of a pixel side by side (or one channel) read slice by slice; ImageJ's hyperstacks hold a
        /// directory a channel.
        /// </summary>
        static int LoadTIFF(TIFFFile file, string[] files, TIFF.TIFFMetaData metadata, uint depth, uint frame, byte[] output, IntPtr percentage)
        {
            int scanline = metadata._scanline_size;
            uint height = metadata._height;
            // Interleaved samples and single-channel data go to the generic stack or sequence
            // loaders.
            if (metadata._samples_per_pixel > 1 || metadata._number_of_channels == 1)
            {
                return files == null ? TIFF.LoadStack(file, scanline, height, depth, frame, output, percentage)
                                     : TIFF.LoadSequence(file, files, scanline, height, depth, frame, output, percentage);
            }
            // Hyperstacks are dispatched by channel count, bit depth and stack or sequence. Any
            // other combination, such as three 16-bit channels, is logged and returns −1.
            switch ((metadata._number_of_channels, metadata._bits_per_sample, files == null))
            {
                case (2, 8, true): return TIFF.Load8BitTwoChannelHyperstack(file, scanline, height, depth, frame, output, percentage);
                case (2, 8, false): return TIFF.Load8BitTwoChannelHyperstackSequence(file, files, scanline, height, depth, frame, output, percentage);
                case (3, 8, true): return TIFF.Load8BitThreeChannelHyperstack(file, scanline, height, depth, frame, output, percentage);
                case (3, 8, false): return TIFF.Load8BitThreeChannelHyperstackSequence(file, files, scanline, height, depth, frame, output, percentage);
                case (4, 8, true): return TIFF.Load8BitFourChannelHyperstack(file, scanline, height, depth, frame, output, percentage);
                case (4, 8, false): return TIFF.Load8BitFourChannelHyperstackSequence(file, files, scanline, height, depth, frame, output, percentage);
                case (2, 16, true): return TIFF.Load16BitTwoChannelHyperstack(file, scanline, height, depth, frame, output, percentage);
                case (2, 16, false): return TIFF.Load16BitTwoChannelHyperstackSequence(file, files, scanline, height, depth, frame, output, percentage);
            }
            Debug.LogError(metadata._number_of_channels + " channels of " + metadata._bits_per_sample + " bits are not supported.");
            return -1;
        }

        /// <summary>
        /// The folder's DICOM files by series number, each series in slice (instance number) order: one series
        /// opens, several are offered in the series window.
        /// </summary>
        void OpenDICOMFolder(string folder)
        {
            // The empty extension admits files that have no extension.
            string[] extensions = { ".dcm", ".ima", ".dic", "" };
            Dictionary<int, List<string>> series = new Dictionary<int, List<string>>();
            Dictionary<int, string> descriptions = new Dictionary<int, string>();
            Dictionary<string, int> instances = new Dictionary<string, int>();
            // Files of 10 bytes or fewer are skipped, and each remaining file is parsed in name
            // order.
            foreach (string file in Directory.GetFiles(folder).Where(f => extensions.Contains(Path.GetExtension(f).ToLower()) && new FileInfo(f).Length > 10).OrderBy(f => f))
            {
                DicomDataset dataset = DicomFile.Open(file).Dataset;
                // A missing series or instance number reads as "0", so untagged files gather in
                // series 0.
                int number = int.Parse(dataset.Get<string>(DicomTag.SeriesNumber, "0"), CultureInfo.InvariantCulture);
                instances[file] = int.Parse(dataset.Get<string>(DicomTag.InstanceNumber, "0"), CultureInfo.InvariantCulture);
                if (!series.ContainsKey(number))
                {
                    series[number] = new List<string>();
                    // A series' description comes from the first of its files in name order.
                    descriptions[number] = dataset.Get<string>(DicomTag.SeriesDescription, "-");
                }
                series[number].Add(file);
            }
            // The loop iterates over a copy of the keys, because it reassigns the dictionary's
            // entries.
            foreach (int number in series.Keys.ToList())
            {
                // OrderBy is stable, so files with equal instance numbers keep their name order.
                series[number] = series[number].OrderBy(file => instances[file]).ToList();
            }
            // A single series opens directly, and any other count, zero included, shows the series
            // window instead.
            if (series.Count == 1)
            {
                OpenDICOMSeries(series.Values.Single().ToArray());
            }
            else
            {
                _context_interface.DisplaySeriesWindow(series, descriptions);
            }
        }

        /// <summary>
        /// A series of 16-bit slices, one a file, turned as the first two slices' positions tell.
        /// </summary>
        void OpenDICOMSeries(string[] files)
        {
            // The folder serves as the path, both for the notice and for the volume's file path.
            Load(Path.GetDirectoryName(files[0]), percentage =>
            {
                DICOM.DICOMMetadata first = new DICOM.DICOMMetadata(), second = new DICOM.DICOMMetadata();
                // A one-file series reads its only file twice, since the second index is clamped
                // to 0.
                if (DICOM.ReadDICOMMetadata(DicomFile.Open(files[0]).Dataset, ref first) != 0 || DICOM.ReadDICOMMetadata(DicomFile.Open(files[System.Math.Min(1, files.Length - 1)]).Dataset, ref second) != 0)
                {
                    Debug.LogError("Could not read the DICOM metadata of " + files[0]);
                    return (null, Quaternion.identity);
                }
                float spacing = first._spacing_between_slices;
                // The spacing goes in by ref, so the orientation call can replace the header's
                // value before it becomes the z voxel size.
                ImageOrientation orientation = DICOM.GetImageOrientation(first._image_position_patient, second._image_position_patient, ref spacing);
                VolumeData data = new VolumeData
                {
                    _width = first._width, _height = first._height, _depth = (uint)files.Length, _bits_per_sample = 16, _samples_per_pixel = 1,
                    _number_of_frames = 1, _voxel_size_x = first._pixel_spacing, _voxel_size_y = first._pixel_spacing, _voxel_size_z = spacing,
                    _file_path = Path.GetDirectoryName(files[0]), _file_handles_dicom = files, _dicom_metadata = first, _orientation = orientation,
                    _image_data = new byte[first._width * first._height * files.Length * 2]
                };
                if (DICOM.LoadDICOM(null, files, (int)data._height, (int)data._width, files.Length, 0, data._image_data, 0, percentage) != 0)
                {
                    return (null, Quaternion.identity);
                }
                return (data, DICOM.GetVolumeRotation(orientation));
            });
        }

        /// <summary>
        /// Renders the read volume in front of the camera, lists it with its icons and gives it its visualization
        /// parameters and transfer functions: the example's files, else the volume's saved ones, else defaults.
        /// </summary>
        void AddVolume(VolumeData data, Quaternion rotation, JSONPath[] json)
        {
            // Gives the path of the first JSON file of the type, or "" when json is null or has
            // none.
            string JSON(JSONType type) => json?.FirstOrDefault(path => path._type == type)?._path ?? "";
            Volume.Volume volume = new Volume.Volume { _volume_data = data, _render_resource_handle = new RenderResourceHandle() };
            VisualizationParameters parameters = null;
            if (_context_export.LoadVisualizationParameters(data, ref parameters, JSON(JSONType.VisualizationParameters)) != ExportStatus.SUCCESS)
            {
                // Defaults used when no parameters can be loaded.
                parameters = new VisualizationParameters { _scale_x = 1, _scale_y = 1, _scale_z = 1, _scale_factor = 1, _ambient = 1, _diffuse = 0.5f, _steps = 256 };
            }
            if (_context_scene.CreateRenderVolume(data._width, data._height, data._depth, data._voxel_size_x, data._voxel_size_y, data._voxel_size_z, data._samples_per_pixel,
                                                  data._number_of_frames, data._bits_per_sample, volume, data._image_data, parameters, ref volume._render_resource_handle) != 0)
            {
                // If the render volume cannot be created, the volume is dropped before anything
                // registers it.
                return;
            }
            RenderResourceHandle handle = volume._render_resource_handle;
            _volumes.Add(volume);
            _visualization_parameters[volume] = parameters;
            Transform camera = Globals._camera.transform;
            // The volume is placed VOLUME_DISTANCE_FROM_CAMERA ahead along the camera's forward
            // axis, with the rotation the reader gave it.
            _context_scene.SetRenderResourcePosition(handle, camera.position + Constants.VOLUME_DISTANCE_FROM_CAMERA * camera.forward, rotation);

            _context_interface.AddVolume(volume, Path.GetFileName(data._file_path), data._samples_per_pixel);
            // Each active widget type gets an icon and a panel for the volume.
            foreach (KeyValuePair<WidgetType, WidgetMenu> widget in IconCache._active_widgets)
            {
                _context_interface.AddWidgetIcon(volume, widget.Key, widget.Value, _context_scene.GetVRFunctionRoot(handle, widget.Key), _context_scene.GetVRFunctionInstance(handle, widget.Key));
                _context_interface.InitializeWidgetPanel(volume, widget.Key);
            }
            ApplyVisualizationParameters(volume);
            uint bricks = _context_scene.GetNumberOfBricks(handle);
            // The brick count goes into both arguments.
            _context_interface.SetBricks(volume, bricks, bricks);
            // The transfer functions are set up after the scene volume exists, because they upload
            // to its handle.
            InitializeVolumeTransferFunction(volume, JSON(JSONType.TransferFunction1D));
            InitializeVolumeAnnotations(volume);
        }

        /// <summary>
        /// The volume's visualization parameters, onto the scene and the volume's parameters panel.
        /// </summary>
        void ApplyVisualizationParameters(Volume.Volume volume)
        {
            VisualizationParameters parameters = _visualization_parameters[volume];
            RenderResourceHandle handle = volume._render_resource_handle;
            _context_scene.SetRenderResourceScale(handle, parameters._scale_x, parameters._scale_y, parameters._scale_z, parameters._scale_factor, Vector3.one);
            _context_scene.SetVolumeAmbient(handle, parameters._ambient);
            _context_scene.SetVolumeDiffuse(handle, parameters._diffuse);
            _context_scene.SetVolumeMaxNumberOfSteps(handle, parameters._steps);
            _context_interface.SetXScale(volume, parameters._scale_x);
            _context_interface.SetYScale(volume, parameters._scale_y);
            _context_interface.SetZScale(volume, parameters._scale_z);
            _context_interface.SetGlobalScale(volume, parameters._scale_factor);
            _context_interface.SetBrightness(volume, parameters._ambient);
            _context_interface.SetDiffuse(volume, parameters._diffuse);
            _context_interface.SetQuality(volume, parameters._steps);
        }

        void SelectVolume(Volume.Volume volume, bool selected)
        {
            if (selected)
            {
                _selected_volume = volume;
                _context_scene.SelectVolumeBox(volume._render_resource_handle);
                _context_scene.ActivateMouseBallRotation(volume._render_resource_handle);
            }
            else
            {
                _context_scene.ReleaseVolumeBox(volume._render_resource_handle);
            }
        }

        void SaveMetadata(Volume.Volume volume)
        {
            // Saves the parameters, then the transfer functions, then the annotations.
            _context_export.SaveVisualizationParameters(volume._volume_data, _visualization_parameters[volume]);
            SaveVolumeTransferFunction(volume);
            SaveVolumeAnnotations(volume);
        }

        void DeleteVolume(Volume.Volume volume)
        {
            _context_scene.DestroyRenderVolume(volume._render_resource_handle);
            _context_interface.DeleteVolume(volume);
            // The index is taken before removal, since the renumbering below starts from it.
            int index = _volumes.IndexOf(volume);
            _volumes.RemoveAt(index);
            _visualization_parameters.Remove(volume);
            if (_selected_volume == volume)
            {
                _selected_volume = null;
            }
            if (_uploading == volume._render_resource_handle)
            {
                // Cleared so that Update never swaps buffers for the destroyed volume.
                _uploading = null;
            }
            // The scene's list closes up behind the deleted volume: the later volumes' handles move down by one.
            for (int i = index; i < _volumes.Count; i++)
            {
                // With four volumes, deleting index 1 moves the old indices 2 and 3 to 1 and 2,
                // and each changed handle is handed back to the scene.
                _volumes[i]._render_resource_handle._system_id = i;
                _context_scene.SetDivaRenderResourceHandle(_volumes[i]._render_resource_handle);
            }
        }

        /// <summary>
        /// One question for all volumes: Yes saves each one's metadata, No deletes it, then each volume is
        /// deleted; Update then quits. In VR each volume's question refuses the close, as its delete button does.
        /// </summary>
        void CloseApplication()
        {
            // Update reads this flag and quits once the question is answered and no volume is
            // left.
            _closing = true;
            // A copy, because DeleteVolume removes entries from _volumes while the answers loop
            // over them.
            Volume.Volume[] volumes = _volumes.ToArray();
            // With no volumes, nothing is asked, and Update can quit on the next frame.
            if (volumes.Length == 0 || Globals._vr_enabled)
            {
                foreach (Volume.Volume volume in volumes)
                {
                    _context_interface.DeleteOnClose(volume);
                }
                return;
            }
            // Cancel passes null and deletes nothing, so Update clears the flag and the
            // application stays open.
            Globals.YesNoCancelChoice("Save metadata?",
                () => Array.ForEach(volumes, volume => { SaveMetadata(volume); DeleteVolume(volume); }),
                () => Array.ForEach(volumes, volume => { _context_export.DeleteMetadata(volume._volume_data); DeleteVolume(volume); }),
                null);
        }
    }
}
