/*
 * Connects the interface's panel events and the scene's player buttons to the scene, compute and
 * communication contexts, each handler acting on the volume it is given. Frame changes only record
 * the new frame and queue the volume in _frames_to_upload; UpdatePanels starts one queued upload
 * at a time, and only while _uploading is null and no volume is loading. Voxel learning first runs
 * one compute job per feature and collects a byte per voxel from each. For training it sends those
 * bytes with the tagger's labels. For inference it sends one slice per packet, with
 * UpdateVoxelLearning pacing the later slices, and ShowInferredClasses turns the answers into the
 * volume's data on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Diva.Communication;
using Diva.Export;
using Diva.Interface;
using Diva.Volume;

namespace Diva
{
    /// <summary>
    /// The volume's panels: visualization parameters, the volume toggles, the film player, splines, filters,
    /// point-cloud trajectories and voxel learning.
    /// </summary>
    public partial class Main
    {
        /// <summary>
        /// The features that voxel learning trains and infers on: the voxel's value and its 3x3x3 filters.
        /// </summary>
        static readonly FeatureType[] VOXEL_LEARNING_FEATURES = Enum.GetValues<FeatureType>().Where(feature => feature == FeatureType.PIXEL_VALUE || feature.ToString().EndsWith("_3x3x3")).ToArray();

        /// <summary>
        /// Volumes whose current frame waits for its upload: one upload at a time, once the last one is swapped.
        /// </summary>
        HashSet<Volume.Volume> _frames_to_upload = new HashSet<Volume.Volume>();
        /// <summary>
        /// The inference under way: its volume, connection and features, a packet a slice, and the classes answered.
        /// </summary>
        Volume.Volume _inferred_volume;
        Connection _inference_connection;
        List<byte[]> _inference_features;
        List<byte[]> _received_classes = new List<byte[]>();
        /// <summary>
        /// Holds a byte per voxel, with slices laid out in order of arrival; each answered slice is
        /// copied in at offset width * height * _received_packets.
        /// </summary>
        byte[] _inferred_classes;
        /// <summary>
        /// Both counters run up to the volume's depth; _sent_packets also picks the next slice's
        /// start, so it must be reset before the first packet.
        /// </summary>
        int _sent_packets, _received_packets;

        partial void StartPanels()
        {
            // The parameter object is changed in place and then every parameter is reapplied; the
            // brick count below goes straight to the scene and is not stored.
            _context_interface.OnXScaleChange += (volume, value) => ChangeVisualizationParameters(volume, parameters => parameters._scale_x = value);
            _context_interface.OnYScaleChange += (volume, value) => ChangeVisualizationParameters(volume, parameters => parameters._scale_y = value);
            _context_interface.OnZScaleChange += (volume, value) => ChangeVisualizationParameters(volume, parameters => parameters._scale_z = value);
            _context_interface.OnGlobalScaleChange += (volume, value) => ChangeVisualizationParameters(volume, parameters => parameters._scale_factor = value);
            _context_interface.OnBrightnessChange += (volume, value) => ChangeVisualizationParameters(volume, parameters => parameters._ambient = value);
            _context_interface.OnDiffuseChange += (volume, value) => ChangeVisualizationParameters(volume, parameters => parameters._diffuse = value);
            _context_interface.OnQualityChange += (volume, value) => ChangeVisualizationParameters(volume, parameters => parameters._steps = value);
            _context_interface.OnBricksChange += (volume, value) => _context_scene.SetNumberOfBricks(volume._render_resource_handle, value);

            _context_interface.OnVolumeToggleBox += (volume, active) => _context_scene.SetVolumeBox(volume._render_resource_handle, active);
            _context_interface.OnVolumeToggleGrids += (volume, active) => _context_scene.GetVRFunctionRoot(volume._render_resource_handle, WidgetType.Grids).SetActive(active);
            _context_interface.OnVolumeToggleScaler += (volume, active) => _context_scene.GetVRFunctionRoot(volume._render_resource_handle, WidgetType.Scaler).SetActive(active);
            _context_interface.OnVolumeToggleOrientationLabel += (volume, active) => _context_scene.GetVRFunctionRoot(volume._render_resource_handle, WidgetType.OrientationLabel).SetActive(active);

            _context_interface.OnPlayerPlay += volume => _context_scene.PlayerPlay(volume._render_resource_handle);
            _context_interface.OnPlayerPause += volume => _context_scene.PlayerPause(volume._render_resource_handle);
            _context_interface.OnPlayerNext += volume => StepFrame(volume, 1);
            _context_interface.OnPlayerPrevious += volume => StepFrame(volume, -1);
            _context_interface.OnPlayerFrame += SetFrame;
            // The scene reports a render handle, and its _system_id is used to look the volume up
            // in _volumes.
            _context_scene.OnPlayerNext += handle => StepFrame(_volumes[handle._system_id], 1);
            _context_scene.OnPlayerPrevious += handle => StepFrame(_volumes[handle._system_id], -1);

            _context_interface.OnSplinePlay += volume => _context_scene.SplinePlay(volume._render_resource_handle);
            _context_interface.OnSplineStop += volume => _context_scene.SplinePause(volume._render_resource_handle);
            _context_interface.OnSplineDurationChange += (volume, duration) => _context_scene.SplineSetDuration(volume._render_resource_handle, duration);
            _context_interface.OnSplineSpeedChange += (volume, speed) => _context_scene.SplineSetSpeed(volume._render_resource_handle, speed);
            _context_interface.OnSplineLoopToggle += (volume, loop) => _context_scene.SplineToggleLoop(volume._render_resource_handle, loop);
            _context_interface.OnSplineCameraLinkToggle += (volume, link) => _context_scene.SplineToggleLinkCamera(volume._render_resource_handle, link);

            // The filter's number is taken as a FeatureType. The job passes its data straight to
            // the host callback, which pushes the filtered current frame to the scene.
            _context_interface.OnFilterApply += (volume, filter) => _compute_jobs.Add(_context_compute.ComputeFeature(volume._volume_data, (FeatureType)filter, (data, feature, host_callback) => host_callback(data), data =>
            {
                // Setting _uploading makes UpdatePanels hold back frame uploads while this data
                // goes up.
                _uploading = volume._render_resource_handle;
                _context_scene.SetVolumeData(volume._render_resource_handle, data._feature, data._current_frame, null);
                _context_scene.SetFilterApplied(volume._render_resource_handle, true);
            }));
            _context_interface.OnFilterReset += volume =>
            {
                _uploading = volume._render_resource_handle;
                _context_scene.ResetVolume(volume);
                _context_scene.SetFilterApplied(volume._render_resource_handle, false);
            };
        }

        void ChangeVisualizationParameters(Volume.Volume volume, Action<VisualizationParameters> change)
        {
            // The volume must already have an entry in _visualization_parameters.
            change(_visualization_parameters[volume]);
            ApplyVisualizationParameters(volume);
        }

        /// <summary>
        /// The frame becomes the volume's current one (wrapping around); its data follows in UpdatePanels.
        /// </summary>
        void SetFrame(Volume.Volume volume, uint frame)
        {
            // Needs at least one frame for the modulo; with 10 frames, frame 12 becomes 2. A
            // HashSet holds each volume once, so several steps before an upload queue only the
            // latest frame.
            volume._volume_data._current_frame = frame % volume._volume_data._number_of_frames;
            _frames_to_upload.Add(volume);
        }

        /// <summary>
        /// Adding the frame count keeps the sum non-negative before the uint cast: from frame 0 of
        /// 10, stepping back gives 0 + 10 - 1 = 9, and 9 % 10 = 9; from frame 9, stepping forward
        /// gives 20 % 10 = 0.
        /// </summary>
        void StepFrame(Volume.Volume volume, int step) => SetFrame(volume, (uint)(volume._volume_data._current_frame + volume._volume_data._number_of_frames + step));

        /// <summary>
        /// Playing volumes move on a frame once the last one is on its way; a frame's data (ResetVolume reloads the
        /// current frame) goes into the volume's hidden buffer, which Update swaps in once uploaded. The player
        /// panels show the current frames.
        /// </summary>
        partial void UpdatePanels()
        {
            // Drops queued volumes that are no longer open.
            _frames_to_upload.IntersectWith(_volumes);
            foreach (Volume.Volume volume in _volumes)
            {
                // A playing volume advances only once its last frame has left the queue, so
                // playback runs no faster than uploads start.
                if (_context_scene.PlayerPlaying(volume._render_resource_handle) && !_frames_to_upload.Contains(volume))
                {
                    StepFrame(volume, 1);
                }
                _context_interface.UpdateWidgetData(volume, WidgetType.Player, new PlayerData { _number_of_frames = volume._volume_data._number_of_frames, _current_frame = volume._volume_data._current_frame });
            }
            // A HashSet has no set order, so which queued volume goes next is arbitrary.
            Volume.Volume next = _frames_to_upload.FirstOrDefault();
            // If the check fails, the volume stays queued and is tried again on the next update.
            if (next == null || _uploading != null || _volume_loading_status != VolumeLoadingStatus.Idle)
            {
                return;
            }
            // It leaves the queue before uploading, so a playing volume can queue its next frame
            // on the next update.
            _frames_to_upload.Remove(next);
            _uploading = next._render_resource_handle;
            _context_scene.ResetVolume(next);
            _context_scene.FilmSetCurrentFrame(next._render_resource_handle, next._volume_data._current_frame);
        }

        partial void StartTrajectories()
        {
            _context_interface.OnOpenTrajectory += volume =>
            {
                // Filled in by the dialog; if the dialog does not report success, nothing is
                // loaded.
                string path = "";
                if (_context_interface.GetOpenFilePath("Open Trajectories", "csv", ref path) != IOStatus.SUCCESS)
                {
                    return;
                }
                _context_scene.GetRenderResourceGameObject(volume._render_resource_handle, out GameObject parent);
                CloudTrajectoryLoader.instance.LoadFromFile(path, parent, volume);
                // The points lie in the box's unit cube: the cloud's root takes the box's place and size in the volume.
                Transform box = _context_scene.GetGo(volume._render_resource_handle).transform, root = TrajectoriesManager.instance.data.transform.parent;
                root.localPosition = box.localPosition;
                root.localScale = box.localScale;
                // Kept so that exporting can read from the file that was opened.
                _context_scene._open_path_trajectory = path;
                // The time-step range ends at the upper frame limit in the loaded cloud's
                // metadata.
                _context_interface.SetMaxTimeStep(volume, (uint)TrajectoriesManager.instance.data.globalMetaData.upperframeLimit);
            };
            _context_interface.OnExportTrajectory += volume =>
            {
                string path = "";
                if (_context_interface.GetSaveFilePath("Export Trajectories", "trajectories", "csv", ref path) == IOStatus.SUCCESS)
                {
                    _context_export.ExportTrajectory(volume, _context_scene._open_path_trajectory, path);
                }
            };
            // The volume is ignored: the single TrajectoriesManager instance applies these to
            // whichever cloud it holds.
            _context_interface.OnTimeStepChange += (volume, lower, upper) => TrajectoriesManager.instance.SetTimeStep(lower, upper);
            _context_interface.OnPointSizeChange += (volume, size) => TrajectoriesManager.instance.SetPointSize(size);
            TrajectoriesManager.instance.OnTrajectorySelection += _context_scene.TrajectoryUpdate;
        }

        /// <summary>
        /// The panel's payload: server, port (0 in local mode: a free one is picked), then for training the existing
        /// and new classifier and the strength, for inference the classifier. The labels are the tagger's: its
        /// label i is class i + 1, 0 an untagged voxel.
        /// </summary>
        partial void StartVoxelLearning()
        {
            _context_interface.OnVoxelLearningTrain += (volume, payload) =>
            {
                string[] settings = (string[])payload;
                _context_communication._training_existing_classifier_path = settings[2];
                _context_communication._training_new_classifier_path = settings[3];
                // int.Parse throws if the strength or port text is not a number.
                _context_communication._training_classification_strength = int.Parse(settings[4]);
                Connection connection = Connect(settings);
                VolumeData data = volume._volume_data;
                // One byte per voxel, all 0 (untagged) until the tags are written in.
                byte[] labels = new byte[data._width * data._height * data._depth];
                // With no tagger array, every label stays 0.
                Vector3Int[][] tags = _context_scene.GetTaggerArray(volume._render_resource_handle) ?? new Vector3Int[0][];
                for (int label = 0; label < tags.Length; label++)
                {
                    foreach (Vector3Int voxel in tags[label])
                    {
                        // x varies fastest, then y, then z: in a 4x5x6 volume, voxel (1,2,3) lands
                        // at (3*5+2)*4+1 = 69. A voxel tagged under several labels keeps the last
                        // one.
                        labels[(voxel.z * data._height + voxel.y) * data._width + voxel.x] = (byte)(label + 1);
                    }
                }
                // Holds one flag per FeatureType in enum order, true only for the voxel-learning
                // features.
                bool[] enabled = Enum.GetValues<FeatureType>().Select(feature => VOXEL_LEARNING_FEATURES.Contains(feature)).ToArray();
                // The labels go first, followed by the features in VOXEL_LEARNING_FEATURES order.
                ComputeVoxelLearningFeatures(data, features => _context_communication.SendFeaturesForTraining(connection, enabled, features.Prepend(labels).ToList()));
            };
            _context_interface.OnVoxelLearningInfer += (volume, payload) =>
            {
                string[] settings = (string[])payload;
                _context_communication._inference_classifier_path = settings[2];
                Connection connection = Connect(settings);
                ComputeVoxelLearningFeatures(volume._volume_data, features =>
                {
                    (_inferred_volume, _inference_connection, _inference_features) = (volume, connection, features);
                    // The first feature has one byte per voxel, so its length is the voxel count.
                    _inferred_classes = new byte[features[0].Length];
                    _sent_packets = _received_packets = 0;
                    // Only the first slice is sent from here; UpdateVoxelLearning sends the rest.
                    SendInferencePacket();
                });
            };
        }

        static Connection Connect(string[] settings)
        {
            // Port 0 binds a loopback listener to port 0 so the system assigns a free port, reads
            // that port, and closes the listener. The port is free only at that moment.
            int port = int.Parse(settings[1]);
            if (port == 0)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            return new Connection(settings[0], port);
        }

        /// <summary>
        /// The features of the current frame, one byte a voxel (the first channel's, its top byte), in the order of
        /// VOXEL_LEARNING_FEATURES.
        /// </summary>
        void ComputeVoxelLearningFeatures(VolumeData data, Action<List<byte[]>> done)
        {
            byte[][] features = new byte[VOXEL_LEARNING_FEATURES.Length][];
            // step is the width of one voxel across all channels: two 16-bit channels give 2 * 2 =
            // 4 bytes.
            int computed = 0, voxels = (int)(data._width * data._height * data._depth), bytes = (int)data._bits_per_sample / 8, step = (int)data._samples_per_pixel * bytes;
            for (int i = 0; i < features.Length; i++)
            {
                // The loop variable is copied so each callback stores its feature in its own slot,
                // whatever order the jobs finish in.
                int index = i;
                _compute_jobs.Add(_context_compute.ComputeFeature(data, VOXEL_LEARNING_FEATURES[i], (volume_data, feature, host_callback) =>
                {
                    // Takes byte voxel * step + bytes - 1: with the 4-byte step above, voxel 3
                    // reads byte 13, the first channel's last byte.
                    features[index] = Enumerable.Range(0, voxels).Select(voxel => volume_data._feature[voxel * step + bytes - 1]).ToArray();
                    // done runs once, when the last of the jobs has reported.
                    if (++computed == features.Length)
                    {
                        done(features.ToList());
                    }
                }, null));
            }
        }

        /// <summary>
        /// The next slice's features; the answer (on the communication's thread) is copied before the next one.
        /// </summary>
        void SendInferencePacket()
        {
            VolumeData data = _inferred_volume._volume_data;
            // Slice n starts at n * width * height: slice 2 of a 64x64 volume starts at 8192.
            int size = (int)(data._width * data._height), start = size * _sent_packets;
            List<KeyValuePair<FeatureType, byte[]>> packet = VOXEL_LEARNING_FEATURES.Select((feature, i) => new KeyValuePair<FeatureType, byte[]>(feature, _inference_features[i][start..(start + size)])).ToList();
            // The flag is true only for the first slice; the post-increment then counts it as
            // sent. The depth tells the receiver how many slices to expect.
            _context_communication.SendFeaturePacketsForInference(_inference_connection, data, packet, ref _received_classes, data._depth, _sent_packets++ == 0, volume_data =>
            {
                // The answer in _received_classes[0] is copied into the next free slice. This
                // relies on answers arriving in the order the slices were sent.
                Buffer.BlockCopy(_received_classes[0], 0, _inferred_classes, size * _received_packets, size);
                if (++_received_packets == volume_data._depth)
                {
                    // The callback runs on the communication thread, so the scene is updated on
                    // the main thread.
                    RunOnMainThread(ShowInferredClasses);
                }
            });
        }

        partial void UpdateVoxelLearning()
        {
            // Sends the next slice only while an inference is under way, slices remain, and the
            // communication is waiting for the next packet.
            if (_inferred_volume != null && _sent_packets < _inferred_volume._volume_data._depth && _context_communication.ClassificationCommunicationStatus() == CommunicationStatus.WAITING)
            {
                SendInferencePacket();
            }
        }

        /// <summary>
        /// The classes become the volume's shown data, spread over the value range (class 4 at the top), in every
        /// channel.
        /// </summary>
        void ShowInferredClasses()
        {
            Volume.Volume volume = _inferred_volume;
            // Cleared first so UpdateVoxelLearning stops sending; a volume closed in the meantime
            // drops the result.
            _inferred_volume = null;
            if (!_volumes.Contains(volume))
            {
                return;
            }
            VolumeData data = volume._volume_data;
            int channels = (int)data._samples_per_pixel, bytes = (int)data._bits_per_sample / 8;
            // The buffer is fresh and zeroed, so only each sample's last byte is set below.
            data._feature = new byte[_inferred_classes.Length * channels * bytes];
            for (int i = 0; i < data._feature.Length; i += bytes)
            {
                // i / bytes / channels gives the voxel index. With four label colors, class 2
                // gives 2 * 255 / 4 = 127.
                data._feature[i + bytes - 1] = (byte)(_inferred_classes[i / bytes / channels] * 255 / Constants.LABEL_COLORS.Length);
            }
            // Marks an upload under way, so queued frame uploads wait behind it.
            _uploading = volume._render_resource_handle;
            _context_scene.SetVolumeData(volume._render_resource_handle, data._feature, data._current_frame, null);
        }
    }
}
