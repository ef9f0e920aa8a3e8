/*
 * Builds and drives the SteamVR side of the scene. SetupVRScene creates the camera rig, or shows
 * it again, wires each hand's pose to connection events, sets up the VR camera and builds the
 * ControllerInteractionManager that the Set/Get controller-callback forwarders later talk to. Many
 * other methods look up a RenderVolume in _render_volumes by the handle's _system_id and pass the
 * call on to one of its view, measure, interact or film instances, or to _view_manager.
 * Volume-menu events open and close _volume_menu for a volume and copy that volume's stored button
 * flags onto it, while the row-button handlers flip those same flags, so a reopened menu shows the
 * last state. Controller collision handlers turn a collider hit into a handle through its
 * IVRInteractable component and then call the handle-based public methods.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;
using Diva.Events;
using Diva.Volume;
using Diva.Scene.View;
using Diva.Scene.View.Clipper;
using Diva.Interface;
using Diva.Scene.IndicatorArrow;

namespace Diva.Scene
{
    public partial class ContextScene<T> where T : Diva.Volume.Volume
    {
        /// <summary>
        /// Works in two modes, chosen by whether the rig object already exists. The first call
        /// instantiates _camera_rig_prefab and does all one-time wiring: pose actions, connection
        /// events, camera, interaction manager and indicator arrow. Later calls only show the
        /// controller children again and reactivate the rig, so the event subscriptions and the
        /// PostRenderTextureSwap component are added once per rig.
        /// </summary>
        private void SetupVRScene()
        {
            if (_steamvr_camera_rig_gameobject != null)
            {
                // In the reuse branch each hand is shown through the Transform overload, which
                // activates every child except "Widgets" whatever the device's connection state
                // is. The pose null checks let a hand with no stored pose be skipped.
                if (_left_steam_vr_behaviour_pose != null)
                {
                    ToggleControllerModel(_left_steam_vr_behaviour_pose.transform);
                }
                if (_right_steam_vr_behaviour_pose != null)
                {
                    ToggleControllerModel(_right_steam_vr_behaviour_pose.transform);
                }
                _steamvr_camera_rig_gameobject.SetActive(true);
            }
            else
            {
                // The as cast gives null if the instantiated object is not a GameObject, and the
                // lines after it dereference the result, so _camera_rig_prefab must be a
                // GameObject prefab.
                _steamvr_camera_rig_gameobject = UnityEngine.Object.Instantiate(_camera_rig_prefab) as GameObject;
                _steamvr_camera_rig_gameobject.transform.position = new Vector3(0.0f, -1.0f, 0.0f);

                // Transform.Find matches the child name exactly and returns null when there is no
                // match, so the prefab must contain children named "Controller (left)" and
                // "Controller (right)".
                _left_controller = _steamvr_camera_rig_gameobject.transform.Find("Controller (left)").gameObject;
                _left_steam_vr_behaviour_pose = _left_controller.GetComponent<SteamVR_Behaviour_Pose>() as SteamVR_Behaviour_Pose;
                // Both hands use the same diva_Pose action; which hand each pose follows comes
                // from the pose component's input source, which this code does not set.
                _left_steam_vr_behaviour_pose.poseAction = SteamVR_Actions.diva_Pose;
                // After this subscription, connection changes go through the three-argument
                // ToggleControllerModel, which leaves "Widgets" alone and switches "Model" along
                // with the rest.
                _left_steam_vr_behaviour_pose.onConnectedChangedEvent += ToggleControllerModel;
                // This first pass differs from that handler: it leaves "Model" as the prefab has
                // it and sets every other child, "Widgets" included, to the current connection
                // state. With no device connected, the widgets therefore start hidden.
                for (int i = 0; i < _left_steam_vr_behaviour_pose.transform.childCount; ++i)
                {
                    if (_left_steam_vr_behaviour_pose.transform.GetChild(i).gameObject.name != "Model")
                    {
                        _left_steam_vr_behaviour_pose.transform.GetChild(i).gameObject.SetActive(_left_steam_vr_behaviour_pose.poseAction.deviceIsConnected);
                    }
                }
                _right_controller = _steamvr_camera_rig_gameobject.transform.Find("Controller (right)").gameObject;
                _right_steam_vr_behaviour_pose = _right_controller.GetComponent<SteamVR_Behaviour_Pose>();
                _right_steam_vr_behaviour_pose.poseAction = SteamVR_Actions.diva_Pose;
                _right_steam_vr_behaviour_pose.onConnectedChangedEvent += ToggleControllerModel;
                for (int i = 0; i < _right_steam_vr_behaviour_pose.transform.childCount; ++i)
                {
                    if (_right_steam_vr_behaviour_pose.transform.GetChild(i).gameObject.name != "Model")
                    {
                        _right_steam_vr_behaviour_pose.transform.GetChild(i).gameObject.SetActive(_right_steam_vr_behaviour_pose.poseAction.deviceIsConnected);
                    }
                }

                Globals._vr_headset_name = GetVRHeadsetName();
                // Camera VR
                Camera _vr_camera = _steamvr_camera_rig_gameobject.GetComponentInChildren(typeof( Camera )) as Camera;
                // GetComponentInChildren returns the first Camera found on the rig or its
                // descendants, and that camera is then shared as Globals._vr_camera.
                _vr_camera.clearFlags = CameraClearFlags.SolidColor;
                _vr_camera.backgroundColor = Color.black; // NOTE: This also effects the way the scene is rendered.
                // 0.1f / 10.0f evaluates to 0.01, so geometry is drawn down to 0.01 units in front
                // of the camera.
                _vr_camera.nearClipPlane = 0.1f / 10.0f;
                // Requesting DepthTextureMode.Depth makes Unity render a camera depth texture that
                // shaders can sample for this camera.
                _vr_camera.depthTextureMode = DepthTextureMode.Depth;
                Globals._vr_camera = _vr_camera;
                PostRenderTextureSwap _vr_cam_post_render_texture_swap = _vr_camera.gameObject.AddComponent(typeof(PostRenderTextureSwap)) as PostRenderTextureSwap;
                // PerformSwap now runs after each render of this camera through the component's
                // OnPostRenderEvent. The handler is attached once because this branch runs once
                // per rig.
                _vr_cam_post_render_texture_swap.OnPostRenderEvent += PerformSwap;

                // Setup the ControllerInteractionManager
                _controller_interaction_manager = new ControllerInteractionManager(_left_controller,
                                                                                   _right_controller,
                                                                                   _default_vr_controller_state,
                                                                                   _scaler_vr_controller_state,
                                                                                   VolumeMenuEvent,
                                                                                   OnIndicatorArrowEvent);

                // Called only after the interaction manager exists, with null as its argument.
                _indicator_arrow.Enable(null);
            }
        }

        /// <summary>
        /// The signature matches SteamVR's onConnectedChangedEvent, so the method can be subscribed
        /// directly. Only the pose's transform and device_connected are read. Every child except
        /// "Widgets" follows device_connected; for example, a disconnect hides "Model" but keeps
        /// "Widgets" as it was.
        /// </summary>
        public void ToggleControllerModel(SteamVR_Behaviour_Pose steamvr_behaviour_pose, SteamVR_Input_Sources steamvr_input_source, bool device_connected)
        {
            for (int i = 0; i < steamvr_behaviour_pose.transform.childCount; ++i)
            {
                // NOTE: Make exception for Widgets
                if (steamvr_behaviour_pose.transform.GetChild(i).gameObject.name != "Widgets")
                {
                    steamvr_behaviour_pose.transform.GetChild(i).gameObject.SetActive(device_connected);
                }
            }
        }

        /// <summary>
        /// Used when an existing rig is shown again. It only ever activates children, every one
        /// except "Widgets", and never hides them.
        /// </summary>
        public void ToggleControllerModel(Transform controller_transform)
        {
            for (int i = 0; i < controller_transform.childCount; ++i)
            {
                // NOTE: Make exception for Widgets
                if (controller_transform.GetChild(i).gameObject.name != "Widgets")
                {
                    controller_transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// These forwarders reach _controller_interaction_manager, which in this code is assigned
        /// only when SetupVRScene builds the rig, so they work after that first call.
        /// </summary>
        public void SetControllerCallback(SteamVR_Input_Sources steam_vr_input_source, ControllerCallback controller_callback)
        {
            _controller_interaction_manager.SetControllerCallback(steam_vr_input_source, controller_callback);
        }

        public void SetControllerPassiveCallback(SteamVR_Input_Sources steam_vr_input_source, ControllerCallback controller_callback)
        {
            _controller_interaction_manager.SetControllerPassiveCallback(steam_vr_input_source, controller_callback);
        }

        public void SetControllerScalerCallback(SteamVR_Input_Sources steam_vr_input_source, ControllerCallback controller_callback)
        {
            _controller_interaction_manager.SetControllerScalerCallback(steam_vr_input_source, controller_callback);
        }

        /// <summary>
        /// OnVRFunctionButtonPressed compares the returned callback with the pressed one to decide
        /// whether a function is being switched off.
        /// </summary>
        public ControllerCallback GetActiveControllerCallback(SteamVR_Input_Sources steam_vr_input_source)
        {
            return _controller_interaction_manager.GetControllerCallback(steam_vr_input_source);
        }

        public string GetControllerCallbacksName(SteamVR_Input_Sources steam_vr_input_source)
        {
            return _controller_interaction_manager.GetControllerCallbacksName(steam_vr_input_source);
        }

        /*** VR FUNCTION API ***/
        public VRFunction GetVRFunctionInstance(RenderResourceHandle render_resource_handle, WidgetType widget_type)
        {
            // The handle's _system_id indexes _render_volumes. A null entry means no render volume
            // is stored for that id, and the caller gets null.
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return null;
            }

            // Only eight widget types map to an instance here. Grids, DesktopClipper, Scaler,
            // OrientationLabel and any other value fall to default and return null, although
            // GetVRFunctionRoot resolves the first four. Counter, Ruler, Spline and Selector go
            // through an as cast, which yields null instead of throwing when the stored instance
            // is not a VRFunction.
            switch (widget_type)
            {
                case WidgetType.BasicClipper:
                    return render_volume._view_instance._clipper_instance;
                case WidgetType.Cropper:
                    return render_volume._interact_instance._cropper_instance;
                case WidgetType.Counter:
                    return render_volume._measure_instance._counter_instance as VRFunction;
                case WidgetType.PointCloudTrajectory:
                    return render_volume._measure_instance._trajectory_selector_instance;
                case WidgetType.Ruler:
                    return render_volume._measure_instance._ruler_instance as VRFunction;
                case WidgetType.Spline:
                    return render_volume._film_instance._spline_instance as VRFunction;
                case WidgetType.Tagger:
                    return render_volume._interact_instance._tagger_instance;
                case WidgetType.Selector:
                    return render_volume._interact_instance._selector_instance as VRFunction;
                default:
                    return null;
            }
        }

        public GameObject GetVRFunctionRoot(RenderResourceHandle render_resource_handle, WidgetType widget_type)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return null;
            }

            // Resolves twelve widget types to the _root_gameobject of the matching instance. The
            // instance itself is dereferenced, so a type whose instance field is null throws a
            // NullReferenceException here instead of returning null.
            switch (widget_type)
            {
                case WidgetType.BasicClipper:
                    return render_volume._view_instance._clipper_instance._root_gameobject;
                case WidgetType.Cropper:
                    return render_volume._interact_instance._cropper_instance._root_gameobject;
                case WidgetType.Counter:
                    return render_volume._measure_instance._counter_instance._root_gameobject;
                case WidgetType.PointCloudTrajectory:
                    return render_volume._measure_instance._trajectory_selector_instance._root_gameobject;
                case WidgetType.Ruler:
                    return render_volume._measure_instance._ruler_instance._root_gameobject;
                case WidgetType.Spline:
                    return render_volume._film_instance._spline_instance._root_gameobject;
                case WidgetType.Tagger:
                    return render_volume._interact_instance._tagger_instance._root_gameobject;
                case WidgetType.Grids:
                    return render_volume._view_instance._grids_instance._root_gameobject;
                case WidgetType.DesktopClipper:
                    return render_volume._view_instance._desktop_clipper_instance._root_gameobject;
                case WidgetType.Selector:
                    return render_volume._interact_instance._selector_instance._root_gameobject;
                case WidgetType.Scaler:
                    return render_volume._view_instance._scaler_instance._root_gameobject;
                case WidgetType.OrientationLabel:
                    return render_volume._view_instance._orientation_label_instance._root_gameobject;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Starting and stopping SteamVR is left entirely to _scene_context; the rig that
        /// SetupVRScene builds is not touched here.
        /// </summary>
        public void EnableVR()
        {
            _scene_context.StartSteamVR();
        }

        public void DisableVR()
        {
            _scene_context.StopSteamVR();
        }

        /// <summary>
        /// Shows or hides the models of both hands as ToggleControllerModel does (every child but "Widgets"), the
        /// opposite of the left hand's model, once the rig exists.
        /// </summary>
        public void ToggleController()
        {
            if (_steamvr_camera_rig_gameobject != null)
            {
                // Only the left controller's "Model" child is read, so the right hand is set to
                // the same value even when its model was in the other state. For example, left
                // shown and right hidden gives shown = false, which hides both. The left
                // controller must have a child named "Model" for Find to succeed.
                bool shown = !_left_controller.transform.Find("Model").gameObject.activeSelf;
                ToggleControllerModel(_left_steam_vr_behaviour_pose, SteamVR_Input_Sources.LeftHand, shown);
                ToggleControllerModel(_right_steam_vr_behaviour_pose, SteamVR_Input_Sources.RightHand, shown);
            }
        }

        /// <summary>
        /// The ControllerInteractionManager constructor receives this reference when SetupVRScene
        /// first builds the rig. Calling this method afterwards changes only the field, not the
        /// value the manager already holds.
        /// </summary>
        public void SetVRControllerDefaultState(ControllerCallback c)
        {
            _default_vr_controller_state = c;
        }

        /// <summary>
        /// Same timing rule as the default state: only a value set before the rig is built reaches
        /// the ControllerInteractionManager constructor.
        /// </summary>
        public void SetVRControllerScalerState(ControllerCallback c)
        {
            _scaler_vr_controller_state = c;
        }

        /// <summary>
        /// Reloads the volume's current frame through SetVolumeData with a null last argument, then
        /// replaces _feature with a zero-filled byte array sized to the frame's voxel data.
        /// </summary>
        public void ResetVolume(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, T volume, object parameters)
        {
            SetVolumeData(volume._render_resource_handle, volume._volume_data.CurrentFrame(), volume._volume_data._current_frame, null);
            // The size is width × height × depth × bits_per_sample, divided by 8 after all the
            // multiplications. For example, 256 × 256 × 100 at 16 bits gives 104,857,600 bits,
            // which is 13,107,200 bytes. When the bit depth is not a multiple of eight, the
            // integer division truncates: 3 voxels at 12 bits give 36 / 8 = 4.
            volume._volume_data._feature = new byte[volume._volume_data._width * volume._volume_data._height * volume._volume_data._depth * volume._volume_data._bits_per_sample / 8];
        }


        /// <summary>
        /// Reloads the current frame the same way but leaves _feature unchanged.
        /// </summary>
        public void ResetVolume(Diva.Volume.Volume volume) {
            SetVolumeData(volume._render_resource_handle, volume._volume_data.CurrentFrame(), volume._volume_data._current_frame, null);
        }

        /// <summary>
        /// Handles the volume-menu action raised through the interaction manager. A null handle
        /// closes the menu, a repeat press on the volume whose menu is open closes it, and every
        /// other case opens the menu for the volume that was hit.
        /// </summary>
        private void VolumeMenuEvent(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, Transform controller_transform)
        {
            if (render_resource_handle == null)
            {
                _volume_menu.Disable();
                return;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return;
            }

            T volume = render_volume._external_id;

            // Casting both sides to object forces a reference comparison and bypasses any ==
            // overload on the volume type. The menu must also be enabled, so a closed menu for the
            // same volume opens again.
            if ((object)_volume_menu.GetCurrentVolume() == (object)volume && _volume_menu.IsEnabled())
            {
                _volume_menu._active_state = false;
                _volume_menu.Disable();
                return;
            }

            // _active_state is set before Enable, just as the close path clears it before Disable.
            _volume_menu._active_state = true;
            // The menu is placed relative to the parent of the volume's surrounding box and to the
            // controller that raised the event.
            _volume_menu.Enable(volume, render_volume._surrounding_box.transform.parent, controller_transform);

            // The flags stored on the render volume's instances are pushed onto the new menu, so a
            // reopened menu matches what the row handlers last toggled. Only the View, Measure and
            // Interact groups are restored here.
            _volume_menu.ImposeParentButtonState("View", render_volume._view_instance._view_button_enabled);
            _volume_menu.ImposeChildButtonState("Clipper", render_volume._view_instance._basic_clipper_enabled);
            _volume_menu.ImposeChildButtonState("Sampler", render_volume._view_instance._basic_sampler_enabled);
            _volume_menu.ImposeChildButtonState("Flashlight", render_volume._view_instance._flashlight_enabled);

            _volume_menu.ImposeParentButtonState("Measure", render_volume._measure_instance._measure_button_enabled);
            _volume_menu.ImposeChildButtonState("Ruler", render_volume._measure_instance._ruler_enabled);
            _volume_menu.ImposeChildButtonState("Counter", render_volume._measure_instance._counter_enabled);
            _volume_menu.ImposeChildButtonState("Trajectory Selector", render_volume._measure_instance._trajectory_selector_enabled);

            _volume_menu.ImposeParentButtonState("Interact", render_volume._interact_instance._interact_button_enabled);
            _volume_menu.ImposeChildButtonState("Selector", render_volume._interact_instance._selector_enabled);
            _volume_menu.ImposeChildButtonState("Tagger", render_volume._interact_instance._tagger_enabled);
        }

        /// <summary>
        /// GetIcon signals success with 0. Any other value means no texture is available: the
        /// failure is logged and no button is added.
        /// </summary>
        public void AddVolumeMenuButton(string icon_name, string label, VolumeMenuWidget<T>.VolumeMenuButtonCallback c, object p)
        {
            Texture2D button_normal_image;

            if (_icon_cache.GetIcon(icon_name, out button_normal_image) != 0)
            {
                Debug.Log("Icon not found");
                return;
            }

            _volume_menu.AddButton(button_normal_image, label, c, p);
        }

        public void AddVolumeMenuTopButton(string icon_name, string label, VolumeMenuWidget<T>.VolumeMenuButtonCallback c, object p)
        {
            Texture2D button_normal_image;

            if (_icon_cache.GetIcon(icon_name, out button_normal_image) != 0)
            {
                Debug.Log("Icon not found");
                return;
            }

            _volume_menu.AddTopButton(button_normal_image, label, c, p);
        }

        public void AddVolumeMenuChildButton(string icon_name, string label, string parent_label, VolumeMenuWidget<T>.VolumeMenuButtonCallback callback, object parameters)
        {
            Texture2D button_normal_image;

            if (_icon_cache.GetIcon(icon_name, out button_normal_image) != 0)
            {
                // Unlike the two methods above, which use Debug.Log, a missing icon for a child
                // button is logged as an error.
                Debug.LogError("Icon not found");
                return;
            }

            _volume_menu.AddChildButton(button_normal_image, label, parent_label, callback, parameters);
        }

        /// <summary>
        /// Each row handler toggles the menu row and also flips the matching flag on the render
        /// volume, so the state that VolumeMenuEvent restores matches what is shown.
        /// </summary>
        private void OnViewButtonPressed(SteamVR_Input_Sources steam_vr_input_source, T volume, object parameters)
        {
            _volume_menu.ToggleRow("View");
            ToggleViewButton(volume._render_resource_handle);
        }

        private void OnMeasureButtonPressed(SteamVR_Input_Sources steam_vr_input_source, T volume, object parameters)
        {
            _volume_menu.ToggleRow("Measure");
            ToggleMeasureButton(volume._render_resource_handle);
        }

        private void OnInteractButtonPressed(SteamVR_Input_Sources steam_vr_input_source, T volume, object parameters)
        {
            _volume_menu.ToggleRow("Interact");
            ToggleInteractButton(volume._render_resource_handle);
        }

        private void OnFilmButtonPressed(SteamVR_Input_Sources steam_vr_input_source, T volume, object parameters)
        {
            _volume_menu.ToggleRow("Film");
            ToggleFilmButton(volume._render_resource_handle);
        }

        private void OnFileButtonPressed(SteamVR_Input_Sources steam_vr_input_source, T volume, object parameters)
        {
            // The File row only toggles its visibility, because VolumeMenuEvent restores no flag
            // for it.
            _volume_menu.ToggleRow("File");
        }

        public void OnVRFunctionButtonPressed(SteamVR_Input_Sources steam_vr_input_source, T volume, object parameters)
        {
            // parameters must hold the ControllerCallback for the function button. A null value is
            // logged and ignored, and any other type makes the cast throw InvalidCastException.
            if (parameters == null)
            {
                Debug.LogError("State passed is null.");

                return;
            }

            ControllerCallback new_controller_callback = (ControllerCallback)parameters;
            ControllerCallback active_controller_callback = GetActiveControllerCallback(steam_vr_input_source);
            // Pressing the button of the function that is already active switches it off: the
            // active callback gets OnStateDisable and the hand returns to
            // _controller_states[ControllerState.Default], with no OnStateEnable call on that
            // default.
            if (active_controller_callback == new_controller_callback)
            {
                active_controller_callback.OnStateDisable(steam_vr_input_source, volume._render_resource_handle, null, active_controller_callback._controller_state);
                SetControllerCallback(steam_vr_input_source, _controller_states[ControllerState.Default]);
            }
            else
            {
                // When switching functions, the old callback is disabled before the new one is
                // enabled, and the new one is installed only after that, so the old state is
                // released before the new one starts.
                active_controller_callback.OnStateDisable(steam_vr_input_source, volume._render_resource_handle, null, active_controller_callback._controller_state);
                new_controller_callback.OnStateEnable(steam_vr_input_source, volume._render_resource_handle, null, new_controller_callback._controller_state);
                SetControllerCallback(steam_vr_input_source, new_controller_callback);
            }
        }
        
        public ViewInstance GetViewInstance(RenderResourceHandle render_resource_handle)
        {
            // Only volume handles are looked up; any other type returns null.
            if (render_resource_handle._type == RenderResourceType.Volume)
            {
                RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
                if (render_volume == null)
                {
                    return null;
                }
                return render_volume._view_instance;
            }
            return null;
        }

        /// <summary>
        /// Flips the View flag that VolumeMenuEvent later applies to the menu's View button. A
        /// missing render volume is logged and nothing changes.
        /// </summary>
        public void ToggleViewButton(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            render_volume._view_instance._view_button_enabled = !render_volume._view_instance._view_button_enabled;
        }

        /// <summary>
        /// Grip handler: takes a screen capture for the gripped volume, raises the save event, then
        /// refreshes the capture list and the widget panel in that order.
        /// </summary>
        private void ControllerGripped(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            // A null collision_parameters, or a grip with nothing hit, short-circuits to a null
            // component and leads to the early return.
            Component component = collision_parameters?._colliding_object?.GetComponent(typeof(IVRInteractable));
            if (component == null)
            {
                Debug.Log("IVRInteractable component not found");
                return;
            }

            RenderResourceHandle render_resource_handle = ((IVRInteractable)component)._render_resource_handle;

            Texture2D screen_capture = null;
            string screen_capture_name = null;
            // Both refs start as null. If SaveScreenCapture finds no render volume it returns
            // without setting them, and OnSaveScreenCaptureToPNG is raised with null values.
            SaveScreenCapture(render_resource_handle, steam_vr_input_source, ref screen_capture, ref screen_capture_name);
            OnSaveScreenCaptureToPNG?.Invoke(render_resource_handle, screen_capture, screen_capture_name);

            Texture2D[] textures = null;
            string[] paths = null;
            // Fetched after the save, so the list used for the panel update is read once the new
            // capture has been handed to the screen-captures instance.
            GetScreenCaptures(render_resource_handle, ref paths, ref textures);
            OnScreenCapturePanelUpdate?.Invoke(render_resource_handle, paths, textures);
            // ?.Invoke raises each event only when it has at least one subscriber.
            OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.ScreenCapture);
        }

        public void SaveScreenCapture(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, ref Texture2D screen_capture, ref string screen_capture_name)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                Debug.Log("Volume not found");
                return;
            }

            // Runs before the capture, so the screenshot is taken with the holder already
            // disabled.
            render_volume._view_instance._screen_captures_instance.DisableScreenshotHolder();

            // The name is built from local time down to the second, in a dash-separated form with
            // an underscore between date and time. Two captures within the same second therefore
            // get the same name.
            screen_capture_name = System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
            // Unity returns a new Texture2D of the current screen. The same texture object is
            // stored by the screen-captures instance and returned to the caller through the ref.
            screen_capture = ScreenCapture.CaptureScreenshotAsTexture();
            render_volume._view_instance._screen_captures_instance.SaveScreenCapture(screen_capture_name, screen_capture);
        }

        public void ScreenCaptureLoad(RenderResourceHandle render_resource_handle, string[] screen_capture_paths)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            render_volume._view_instance._screen_captures_instance.LoadScreenCaptures(screen_capture_paths);
        }

        public void ScreenCaptureRemove(RenderResourceHandle render_resource_handle, string file_path)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            render_volume._view_instance._screen_captures_instance.RemoveScreenCapture(file_path);
        }

        public void GetScreenCaptures(RenderResourceHandle render_resource_handle, ref string[] paths, ref Texture2D[] textures)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            render_volume._view_instance._screen_captures_instance.GetScreenCaptures(ref paths, ref textures);
        }

        public void GetScreenCaptureNames(ref string[] screen_names, RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                Debug.Log("Volume not found");
                return;
            }

            // The array is sized from the current _screen_capture count, so an empty list gives a
            // zero-length array. When the volume is missing, screen_names keeps whatever the
            // caller passed in.
            screen_names = new string[render_volume._view_instance._screen_captures_instance._screen_capture.Count];
            for (int i = 0; i < render_volume._view_instance._screen_captures_instance._screen_capture.Count; ++i)
            {
                screen_names[i] = render_volume._view_instance._screen_captures_instance._screen_capture[i]._file_path;
            }
        }

        /// <summary>
        /// The scaler collision handlers share one pattern: read the IVRInteractable on the
        /// collided object, take its handle, then call the handle-based Scaler method with that
        /// same object.
        /// </summary>
        private void ScalerTriggerDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            Component component = collision_parameters._colliding_object.GetComponent(typeof(IVRInteractable));
            if (component == null)
            {
                Debug.Log("IVRInteractable component not found");
                return;
            }

            RenderResourceHandle render_resource_handle = ((IVRInteractable)component)._render_resource_handle;

            ScalerTriggerClicked(render_resource_handle, collision_parameters._colliding_object);
        }

        private void ScalerTriggerStay(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
        }

        /// <summary>
        /// This private overload and the public ScalerControllerEnter below take different
        /// parameter types, so the call at its end resolves to the handle-based version and does
        /// not recurse. ScalerControllerExit pairs up the same way.
        /// </summary>
        private void ScalerControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            Component component = collision_parameters._colliding_object.GetComponent(typeof(IVRInteractable));
            if (component == null)
            {
                Debug.Log("IVRInteractable component not found");
                return;
            }

            RenderResourceHandle render_resource_handle = ((IVRInteractable)component)._render_resource_handle;

            ScalerControllerEnter(render_resource_handle, collision_parameters._colliding_object);
        }

        private void ScalerControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            Component component = collision_parameters._colliding_object.GetComponent(typeof(IVRInteractable));
            if (component == null)
            {
                Debug.Log("IVRInteractable component not found");
                return;
            }

            RenderResourceHandle render_resource_handle = ((IVRInteractable)component)._render_resource_handle;

            ScalerControllerExit(render_resource_handle, collision_parameters._colliding_object);
        }

        private void ScalerTriggerUp(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            Component component = collision_parameters._colliding_object.GetComponent(typeof(IVRInteractable));
            if (component == null)
            {
                Debug.Log("IVRInteractable component not found");
                return;
            }

            RenderResourceHandle render_resource_handle = ((IVRInteractable)component)._render_resource_handle;

            ScalerTriggerUnclicked(render_resource_handle, collision_parameters._colliding_object);
        }

        public void ScalerTriggerClicked(RenderResourceHandle render_resource_handle, GameObject colliding_go)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

            render_volume._view_instance._scaler_instance.TriggerClicked(colliding_go);
        }

        /// <summary>
        /// Returns the scale reported by the volume's scaler instance. The handle must map to a
        /// stored render volume, because the result is not null-checked.
        /// </summary>
        public float ScalerGetScale(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            return render_volume._view_instance._scaler_instance.GetScale();
        }

        public void ScalerTriggerUnclicked(RenderResourceHandle render_resource_handle, GameObject colliding_go)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

            render_volume._view_instance._scaler_instance.TriggerUnclicked(colliding_go);
        }

        public void ScalerControllerEnter(RenderResourceHandle render_resource_handle, GameObject colliding_go)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

            render_volume._view_instance._scaler_instance.ControllerEnter(colliding_go);
        }

        public void ScalerControllerExit(RenderResourceHandle render_resource_handle, GameObject colliding_go)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

            render_volume._view_instance._scaler_instance.ControllerExit(colliding_go);
        }

        /// <summary>
        /// Called with each collision update, but the freeze toggles only when _trackpad_click_down
        /// is set, whatever the trackpad axis reads.
        /// </summary>
        private void BasicClipperFreeze(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

            if (collision_parameters._trackpad_click_down)
            {
                render_volume._view_instance._basic_clipper_instance.FreezeToggle();
            }
        }

        private void ClipperTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
        {
        }

        public void ClipperFreeze(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
        }

        public int GetClippingPlanes(RenderResourceHandle render_resource_handle, ref List<ClippingPlane> clipping_planes)
        {
            return 0;
        }

        public void LoadClippingPlanes(RenderResourceHandle render_resource_handle, ClippingPlane[] cp_array)
        {
        }

        public void ClipperToggle(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, uint plane_number)
        {
        }

        /// <summary>
        /// Returns -1 when the handle is not a volume or no render volume is stored for it, and 0
        /// after _view_manager.EnableTracker has been called.
        /// </summary>
        public int EnableTracker(RenderResourceHandle render_resource_handle, byte[] image_data) {
            if(render_resource_handle._type != RenderResourceType.Volume) {
                return -1;
            }
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null) {
                return -1;
            }
            _view_manager.EnableTracker(render_volume, image_data);
            return 0;
        }

        public int DisableTracker(RenderResourceHandle volume) {
            if (volume._type != RenderResourceType.Volume) {
                return -1;
            }
            RenderVolume<T> render_volume = _render_volumes[volume._system_id];
            if (render_volume == null) {
                return -1;
            }
            _view_manager.DisableTracker(render_volume);
            return 0;
        }

        /// <summary>
        /// Passes the volume's own _image_data to EnableTracker and discards the return code.
        /// </summary>
        public void TrackerEnable(T volume, object parameters)
        {
            EnableTracker(volume._render_resource_handle, volume._volume_data._image_data);
        }

        private void TrackerDisable(T volume, object parameters)
        {
            DisableTracker(volume._render_resource_handle);
        }

        private void SamplerTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
        {
            RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
            if (render_resource_handle == null)
            {
                Debug.Log("RenderResourceHandle null");
                return;
            }

            // The trackpad direction picks the sampler axis: North toggles Z, East toggles Y and
            // West toggles X. Centre, South and any value not listed do nothing.
            switch (trackpad_position)
            {
                case TrackpadPosition.Centre:
                    break;
                case TrackpadPosition.North:
                    SamplerToggleZ(render_resource_handle, steam_vr_input_source);
                    break;
                case TrackpadPosition.East:
                    SamplerToggleY(render_resource_handle, steam_vr_input_source);
                    break;
                case TrackpadPosition.West:
                    SamplerToggleX(render_resource_handle, steam_vr_input_source);
                    break;
                case TrackpadPosition.South:
                    break;
            }
        }

        /// <summary>
        /// This method and the three SamplerToggle methods pass the call on to _view_manager. A
        /// missing render volume returns silently.
        /// </summary>
        public void ResetSampler(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return;
            }
            _view_manager.ResetSampler(render_volume);
        }

        public void SamplerToggleX(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return;
            }
            _view_manager.SamplerToggleX(render_volume);
        }

        public void SamplerToggleY(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return;
            }
            _view_manager.SamplerToggleY(render_volume);
        }

        public void SamplerToggleZ(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null)
            {
                return;
            }
            _view_manager.SamplerToggleZ(render_volume);
        }

        /// <summary>
        /// A trackpad click is split by which axis dominates. A mostly vertical press toggles
        /// freeze here, while a mostly horizontal press changes contrast in
        /// BasicSamplerAdjustContrast. For example, axis (0.2, -0.9) freezes, (0.7, 0.3) passes 0.7
        /// to AdjustContrast, and an exact diagonal such as (0.5, 0.5) fails both strict
        /// comparisons and does nothing.
        /// </summary>
        private void BasicSamplerFreeze(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

            if (collision_parameters._trackpad_click_down &&
                (Mathf.Abs(collision_parameters._controller_trackpad_axis.y) > Mathf.Abs(collision_parameters._controller_trackpad_axis.x)))
            {
                render_volume._view_instance._basic_sampler_instance.FreezeToggle();
            }
        }

        private void BasicSamplerAdjustContrast(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (collision_parameters._trackpad_click_down &&
                (Mathf.Abs(collision_parameters._controller_trackpad_axis.x) > Mathf.Abs(collision_parameters._controller_trackpad_axis.y)))
            {
                // The raw x value is passed on with its sign, so left and right presses reach
                // AdjustContrast as values of opposite sign.
                render_volume._view_instance._basic_sampler_instance.AdjustContrast(collision_parameters._controller_trackpad_axis.x);
            }
        }

        /// <summary>
        /// Uses the same vertical/horizontal split as the sampler: a vertical-dominant click
        /// toggles the flashlight's freeze, and a horizontal-dominant click goes to
        /// FlashlightAdjustRadius.
        /// </summary>
        private void FlashlightFreeze(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

            if (collision_parameters._trackpad_click_down &&
                (Mathf.Abs(collision_parameters._controller_trackpad_axis.y) > Mathf.Abs(collision_parameters._controller_trackpad_axis.x)))
            {
                render_volume._view_instance._flashlight_instance.FreezeToggle();
            }
        }

        private void FlashlightAdjustRadius(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (collision_parameters._trackpad_click_down && 
                (Mathf.Abs(collision_parameters._controller_trackpad_axis.x) > Mathf.Abs(collision_parameters._controller_trackpad_axis.y)))
            {
                // As with contrast, the signed x value of the press is passed straight to
                // AdjustFlashlightRadius.
                render_volume._view_instance._flashlight_instance.AdjustFlashlightRadius(collision_parameters._controller_trackpad_axis.x);
            }
        }
    }
}
