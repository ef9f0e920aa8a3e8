/*
 * Turns SteamVR input from two hand controllers into calls on swappable callback objects. The
 * manager builds one Controller per hand and stores both in a dictionary keyed by input source. It
 * marks the right hand as master by writing its GameObject to Globals and giving it the menu, grip
 * and trackpad listeners, while both hands keep the trigger listeners each Controller adds for
 * itself. Each Controller turns touch-collider, laser-pointer and button events into callback
 * calls that share one CollisionParameters object, so flags written by one handler steer the next.
 * A render-model listener later gives each hand's mesh the highlight material.
 */
using System.Collections.Generic;
using UnityEngine;
using Diva.Volume;
using Valve.VR;

namespace Diva.Scene {
    // Handles SteamVR controller input events
    class ControllerInteractionManager {
        // Left and right controllers
        Dictionary<SteamVR_Input_Sources, Controller> _controllers;

        // SteamVR listener for controller model load
        SteamVR_Events.Action _render_model_loaded_action;

        /// <summary>
        /// Wires both hands and makes the right one master. The left starts with the scaler callback.
        /// </summary>
        public ControllerInteractionManager(
                GameObject left_controller_gameobject,
                GameObject right_controller_gameobject,
                ControllerCallback callback,
                ControllerCallback scaler_callback,
                Events.VolumeMenuCallback volume_menu_callback,
                Events.RenderResourceHandleEventHandler indicator_callback
                ) {
            // One slot per hand.
            _controllers = new Dictionary<SteamVR_Input_Sources, Controller>(2);

            // Listening starts before the dictionary is filled, and the handler indexes the
            // dictionary, so it relies on model-loaded events arriving after both Add calls below.
            _render_model_loaded_action = SteamVR_Events.RenderModelLoadedAction(
                OnRenderModelLoaded);
            // Enabling the action is what subscribes OnRenderModelLoaded to SteamVR's model-loaded
            // event; without this line the body material is never swapped.
            _render_model_loaded_action.enabled = true;

            Controller left_controller = new Controller(
                    left_controller_gameobject, SteamVR_Input_Sources.LeftHand);
            // Both hands feed the same two handlers; the menu event carries the source so
            // receivers can tell hands apart, but the indicator event passes only a render
            // resource handle.
            left_controller.OnVolumeMenu += volume_menu_callback;
            left_controller.OnIndicator += indicator_callback;
            // No menu, grip or trackpad listeners were added yet, so the removals have nothing to
            // drop; the effect that matters is that the widget manager is told it is not master
            // and both materials turn grey.
            left_controller.UnsetControllerEvents();
            // Unlike SetControllerCallback, this only stores the callback and leaves the global
            // state icon alone.
            left_controller.SetScalerControllerCallback(scaler_callback);
            _controllers.Add(SteamVR_Input_Sources.LeftHand, left_controller);

            Controller right_controller = new Controller(
                    right_controller_gameobject, SteamVR_Input_Sources.RightHand );
            right_controller.OnVolumeMenu += volume_menu_callback;
            right_controller.OnIndicator += indicator_callback;
            // Globals._master_controller holds the GameObject of whichever hand has the full
            // listener set; SetMasterController keeps it in step.
            Globals._master_controller = right_controller_gameobject;
            // SetControllerCallback reads _state_icon from the callback, so the callback passed
            // here must not be null.
            right_controller.SetControllerCallback(callback);
            // Adds the menu, grip and trackpad listeners and paints both materials white.
            right_controller.SetControllerEvents();
            _controllers.Add(SteamVR_Input_Sources.RightHand, right_controller);
        }

        /// <summary>
        /// Finds the hand that owns the loaded model and hands its "body" mesh to that Controller.
        /// The success flag is ignored, so a failed load still walks whatever children exist. The
        /// model's parent must carry a SteamVR_Behaviour_Pose whose input source is LeftHand or
        /// RightHand, or the lookup below throws.
        /// </summary>
        void OnRenderModelLoaded(SteamVR_RenderModel render_model, bool success_not_used) {
            // The true argument includes inactive children, so a "body" part that is switched off
            // is still found.
            var models_transform =
                render_model.gameObject.transform.GetComponentsInChildren(
                    typeof(Transform), true);

            // The hand is read from the pose component on the model's parent, not from the model
            // itself.
            SteamVR_Input_Sources steam_vr_input_source =
                render_model.transform.parent.GetComponent<SteamVR_Behaviour_Pose>().inputSource;
            Controller controller =
                _controllers[steam_vr_input_source];

            // Every child named exactly "body" is taken, so if there are several the last one
            // visited wins. Until this runs, _body_mesh_renderer is null and SetBodyColor and the
            // material helpers skip the mesh.
            foreach (Transform mesh_transform in models_transform) {
                string name = mesh_transform.name;
                if (name == "body") {
                    controller._body_go = mesh_transform.gameObject;
                    controller._body_mesh_renderer =
                        controller._body_go.GetComponent<MeshRenderer>();
                    // The model's own material is replaced; SetBodyColor later tints whichever
                    // material is current on this renderer.
                    controller._body_mesh_renderer.material =
                        controller._highlight_material;
                }
            }
        }

        /// <summary>
        /// Moves the master role, meaning the global master GameObject plus the menu, grip and
        /// trackpad listeners, to the given hand. Sources other than LeftHand and RightHand match
        /// no case and change nothing. Callbacks are not moved: each hand keeps its own, so a left
        /// hand made master still runs the scaler callback until SetControllerCallback replaces it.
        /// Listeners are registered per input source, so the order of unset and set within a case
        /// does not change the result.
        /// </summary>
        public void SetMasterController(SteamVR_Input_Sources steam_vr_input_source) {
            switch (steam_vr_input_source) {
                case SteamVR_Input_Sources.LeftHand: {
                    Globals._master_controller = _controllers[SteamVR_Input_Sources.LeftHand]._controller_gameobject;
                    _controllers[SteamVR_Input_Sources.RightHand].UnsetControllerEvents();
                    _controllers[SteamVR_Input_Sources.LeftHand].SetControllerEvents();
                    break;
                }
                case SteamVR_Input_Sources.RightHand: {
                    Globals._master_controller = _controllers[SteamVR_Input_Sources.RightHand]._controller_gameobject;
                    _controllers[SteamVR_Input_Sources.RightHand].SetControllerEvents();
                    _controllers[SteamVR_Input_Sources.LeftHand].UnsetControllerEvents();
                    break;
                }
            }
        }

        /// <summary>
        /// Routes to the hand's SetControllerCallback, which also updates the state icon on the
        /// widget manager returned by Globals, and that need not belong to this hand.
        /// </summary>
        public void SetControllerCallback(
                SteamVR_Input_Sources steam_vr_input_source,
                ControllerCallback controller_callback) {
            _controllers[steam_vr_input_source].SetControllerCallback(controller_callback);
        }

        /// <summary>
        /// Reads _callback_name from the hand's current callback, so the hand must have one set.
        /// </summary>
        public string GetControllerCallbacksName(
                SteamVR_Input_Sources steam_vr_input_source) {
            return _controllers[steam_vr_input_source].GetCallbackName();
        }

        /// <summary>
        /// Returns whatever the hand last received from SetControllerCallback or
        /// SetScalerControllerCallback, both of which write the same field.
        /// </summary>
        public ControllerCallback GetControllerCallback(
                SteamVR_Input_Sources steam_vr_input_source) {
            return _controllers[steam_vr_input_source].GetControllerCallback();
        }

        /// <summary>
        /// The passive callback is read only in ControllerStay and TrackpadClickDown, and only
        /// while the trigger is held.
        /// </summary>
        public void SetControllerPassiveCallback(
                SteamVR_Input_Sources steam_vr_input_source,
                ControllerCallback controller_callback) {
            _controllers[steam_vr_input_source].SetPassiveControllerCallback(controller_callback);
        }

        /// <summary>
        /// Writes the same field as SetControllerCallback, so whichever of the two is called last
        /// decides the hand's callback.
        /// </summary>
        public void SetControllerScalerCallback(
                SteamVR_Input_Sources steam_vr_input_source,
                ControllerCallback controller_callback) {
            _controllers[steam_vr_input_source].SetScalerControllerCallback(controller_callback);
        }

        /// <summary>
        /// One instance per hand. It owns the two emitter components it adds to the tracked
        /// GameObject, the inside and highlight materials, a widget manager, and one
        /// CollisionParameters instance that every handler reads and writes.
        /// </summary>
        class Controller {
            /// <summary>
            /// All action fields point at the shared actions of one action set; listeners are added
            /// per input source, so two Controller instances can hold the same action without
            /// hearing each other's hand.
            /// </summary>
            SteamVR_Action_Boolean _grab_boolean = SteamVR_Actions.diva.Grab;
            SteamVR_Action_Boolean _grip_boolean =
                SteamVR_Actions.diva.Grip;
            SteamVR_Action_Boolean _trackpad_touch_boolean =
                SteamVR_Actions.diva.TrackPadTouch;
            SteamVR_Action_Boolean _trackpad_touch_north_boolean =
                SteamVR_Actions.diva.TrackPadTouchNorth;
            SteamVR_Action_Boolean _trackpad_touch_south_boolean =
                SteamVR_Actions.diva.TrackPadTouchSouth;
            SteamVR_Action_Boolean _trackpad_touch_east_boolean =
                SteamVR_Actions.diva.TrackPadTouchEast;
            SteamVR_Action_Boolean _trackpad_touch_west_boolean =
                SteamVR_Actions.diva.TrackPadTouchWest;
            SteamVR_Action_Boolean _trackpad_click_boolean =
                SteamVR_Actions.diva.TrackPadClick;
            SteamVR_Action_Boolean _trackpad_click_north_boolean =
                SteamVR_Actions.diva.TrackPadClickNorth;
            SteamVR_Action_Boolean _trackpad_click_south_boolean =
                SteamVR_Actions.diva.TrackPadClickSouth;
            SteamVR_Action_Boolean _trackpad_click_east_boolean =
                SteamVR_Actions.diva.TrackPadClickEast;
            SteamVR_Action_Boolean _trackpad_click_west_boolean =
                SteamVR_Actions.diva.TrackPadClickWest;
            SteamVR_Action_Boolean _menu_boolean =
                SteamVR_Actions.diva.Menu;
            SteamVR_Action_Vector2 _trackpad_vector2 =
                SteamVR_Actions.diva.TrackPadPosition;
            SteamVR_Action_Boolean _proximity_sensor_boolean =
                SteamVR_Actions.diva.HeadsetOnHead;

            /// <summary>
            /// Colour restored by TriggerUp and MenuUp; SetControllerEvents makes it white and
            /// UnsetControllerEvents makes it grey, so it follows the master role.
            /// </summary>
            Color _default_body_color = Color.white;
        
            /// <summary>
            /// The main callback. Most handlers check it and its individual delegates for null
            /// before calling them.
            /// </summary>
            ControllerCallback _controller_callback;
            /// <summary>
            /// Stays null until SetPassiveControllerCallback is called; its icon is shown only
            /// while it acts, and TriggerUp removes it.
            /// </summary>
            ControllerCallback _passive_callback;
            public ControllerStateLabel _controller_state_label;
            SteamVR_Input_Sources _steamvr_input_source;
            public GameObject _controller_gameobject;
            public ControllerWidgetManager _controller_widget_manager;
            /// <summary>
            /// Both body fields are filled by OnRenderModelLoaded and stay null until the model has
            /// loaded.
            /// </summary>
            public GameObject _body_go;
            public MeshRenderer _body_mesh_renderer;
            /// <summary>
            /// Child object that parents the widget manager component.
            /// </summary>
            public GameObject _controller_widgets;
            /// <summary>
            /// Put on the body while the controller sits inside a volume; _highlight_material is
            /// used otherwise.
            /// </summary>
            public Material _inside_material;
            public Material _highlight_material;

            ControllerEventEmitter _controller_event_emitter;
            ControllerLaserPointerEventEmitter _laser_event_emitter;
            /// <summary>
            /// One instance reused for every event. Update re-targets it at a new object, and its
            /// flags carry state from one handler to the next, for example _trigger_down from
            /// TriggerDown into ControllerStay and LaserPointer.
            /// </summary>
            CollisionParameters _collision_parameters;

            /// <summary>
            /// Raised by MenuDown. OnIndicator is raised by OnLaserEnter when the laser reaches a
            /// volume.
            /// </summary>
            public event Events.VolumeMenuCallback OnVolumeMenu;
            public event Events.RenderResourceHandleEventHandler OnIndicator;

            /// <summary>
            /// Hooks the tracked GameObject's touch and laser emitters to this instance's handlers,
            /// adds the trigger listeners, builds the two materials and the collision parameters,
            /// then picks a widget manager by headset. Globals._vr_headset_name must be one of the
            /// five listed values, or no widget manager is created and the SetIcon call at the end
            /// throws.
            /// </summary>
            public Controller(GameObject tracked_controller, SteamVR_Input_Sources steam_vr_input_source) {
                    
                _controller_gameobject = tracked_controller;

                _steamvr_input_source = steam_vr_input_source;

                // The touch emitter drives ControllerEnter, ControllerStay and ControllerExit.
                _controller_event_emitter =
                    _controller_gameobject.AddComponent<ControllerEventEmitter>();
                _controller_event_emitter.OnControllerEnter += ControllerEnter;
                _controller_event_emitter.OnControllerStay += ControllerStay;
                _controller_event_emitter.OnControllerExit += ControllerExit;

                // The laser emitter reports each hit to LaserPointer, which works out enter, stay
                // and exit itself by comparing the hit with the stored object.
                _laser_event_emitter =
                    _controller_gameobject.AddComponent<ControllerLaserPointerEventEmitter>();
                _laser_event_emitter.OnLaserPointerEvent += LaserPointer;

                // The trigger listeners are added here and not in SetControllerEvents, and
                // UnsetControllerEvents does not remove them, so the non-master hand still reacts
                // to its trigger.
                _grab_boolean.AddOnStateDownListener(
                    TriggerDown, _steamvr_input_source);
                _grab_boolean.AddOnStateUpListener(
                    TriggerUp, _steamvr_input_source);

                // Colour and emission start equal; SetControllerEvents and UnsetControllerEvents
                // later overwrite both with white or grey.
                _inside_material = new Material(Shader.Find("Standard"));
                _inside_material.SetColor(
                    Constants.SHADER_ID_COLOR, Constants.DIVA_WHITE);
                _inside_material.SetColor(
                    Constants.SHADER_ID_EMISSION_COLOR, Constants.DIVA_WHITE);

                // The outline colour stays fixed here; only the main colour is changed later, by
                // the master switch.
                _highlight_material = new Material(
                    Shader.Find("Diva/Highlight"));
                _highlight_material.SetColor(
                    Constants.SHADER_ID_OUTLINE_COLOR, Constants.DIVA_WHITE);

                // The object starts with the Laser source; ControllerEnter and LaserPointer
                // re-target it through Update.
                _collision_parameters =
                    new CollisionParameters(_controller_gameobject, CollisionSource.Laser);

                // The widget child sits at the controller's origin (local position zero), so
                // widget managers position their icons relative to the controller.
                _controller_widgets = new GameObject("Widgets");
                _controller_widgets.transform.SetParent(_controller_gameobject.transform);
                _controller_widgets.transform.localPosition = Vector3.zero;

                // Globals._controller_offset_vector is shared, so each Controller built writes it.
                // Both hands write the same numbers for a given headset, so the last writer
                // changes nothing.
                switch (Globals._vr_headset_name) {
                    case VRHeadsetName.HTCVive:
                    case VRHeadsetName.HTCVivePro:
                    case VRHeadsetName.HTCViveProEye: {
                        // Vive family: no vertical offset, 0.05 along z, and the laser starts at
                        // the controller origin.
                        Globals._controller_offset_vector.y = 0.000f;
                        Globals._controller_offset_vector.z = 0.05f;
                        _laser_event_emitter.SetLaserPositionOffset(Vector3.zero);
                        _controller_widget_manager =
                            _controller_widgets.AddComponent<HTCViveWidgetManager>();

                        break;
                    }

                    case VRHeadsetName.OculusQuest:
                    case VRHeadsetName.OculusRift: {
                        // Oculus: offset of -0.025 on y and 0.0065 on z, and the laser origin is
                        // moved by -0.025 on both y and z.
                        Globals._controller_offset_vector.y = -0.025f;
                        Globals._controller_offset_vector.z = 0.0065f;
                        _laser_event_emitter.SetLaserPositionOffset(new Vector3(0f, -0.025f, -0.025f));

                        // Oculus uses a separate widget manager class for each hand, while the
                        // Vive family shares one class.
                        switch (steam_vr_input_source) {
                            case SteamVR_Input_Sources.LeftHand: {
                                _controller_widget_manager =
                                    _controller_widgets.AddComponent<OculusTouchLeftWidgetManager>();
                                _controller_widget_manager.SetIcon(
                                            ControllerIcon.Hand,
                                            Interface.IconCache.GetIcon("l"),
                                            Color.white);
                                break;
                            }
                            case SteamVR_Input_Sources.RightHand: {
                                _controller_widget_manager =
                                    _controller_widgets.AddComponent<OculusTouchRightWidgetManager>();
                                _controller_widget_manager.SetIcon(
                                            ControllerIcon.Hand,
                                            Interface.IconCache.GetIcon("r"),
                                            Color.white);
                                break;
                            }
                        }
                        break;
                    }
                }

                // Runs for every headset, so Vive controllers also get their hand icon, keyed by
                // input source; on Oculus this repeats the call made just above with the same
                // arguments.
                switch (steam_vr_input_source) {
                    case SteamVR_Input_Sources.LeftHand: {
                        _controller_widget_manager.SetIcon(
                                    ControllerIcon.Hand,
                                    Interface.IconCache.GetIcon("l"),
                                    Color.white);
                        break;
                    }
                    case SteamVR_Input_Sources.RightHand: {
                        _controller_widget_manager.SetIcon(
                                    ControllerIcon.Hand,
                                    Interface.IconCache.GetIcon("r"),
                                    Color.white);
                        break;
                    }
                }
            }

            /// <summary>
            /// Adds the master-only listeners for this hand. Each Add here has a matching Remove in
            /// UnsetControllerEvents with the same method and source; method-group delegates
            /// compare equal by target and method, so the removal finds the entry added here.
            /// </summary>
            public void SetControllerEvents() {
                _menu_boolean.AddOnStateDownListener(
                    MenuDown, _steamvr_input_source);
                _menu_boolean.AddOnStateUpListener(
                    MenuUp, _steamvr_input_source);

                _grip_boolean.AddOnStateDownListener(
                    GripDown, _steamvr_input_source);
                _grip_boolean.AddOnStateUpListener(
                    GripUp, _steamvr_input_source);

                _trackpad_click_boolean.AddOnStateDownListener(
                    TrackpadClickDown, _steamvr_input_source);
                _trackpad_click_boolean.AddOnStateUpListener(
                    TrackpadClickUp, _steamvr_input_source);

                // The four directional click actions only lead somewhere when _trackpad_position,
                // set by TrackpadAxis, points the same way (see TrackpadClickDownNorth).
                _trackpad_click_north_boolean.AddOnStateDownListener(
                    TrackpadClickDownNorth, _steamvr_input_source);
                _trackpad_click_north_boolean.AddOnStateUpListener(
                    TrackpadClickUpNorth, _steamvr_input_source);

                _trackpad_click_south_boolean.AddOnStateDownListener(
                    TrackpadClickDownSouth, _steamvr_input_source);
                _trackpad_click_south_boolean.AddOnStateUpListener(
                    TrackpadClickUpSouth, _steamvr_input_source);

                _trackpad_click_east_boolean.AddOnStateDownListener(
                    TrackpadClickDownEast, _steamvr_input_source);
                _trackpad_click_east_boolean.AddOnStateUpListener(
                    TrackpadClickUpEast, _steamvr_input_source);

                _trackpad_click_west_boolean.AddOnStateDownListener(
                    TrackpadClickDownWest, _steamvr_input_source);
                _trackpad_click_west_boolean.AddOnStateUpListener(
                    TrackpadClickUpWest, _steamvr_input_source);

                _trackpad_touch_boolean.AddOnStateDownListener(
                    TrackpadTouchDown, _steamvr_input_source);
                _trackpad_touch_boolean.AddOnStateUpListener(
                    TrackpadTouchUp, _steamvr_input_source);

                _trackpad_touch_north_boolean.AddOnStateDownListener(
                    TrackpadTouchDownNorth, _steamvr_input_source);
                _trackpad_touch_north_boolean.AddOnStateUpListener(
                    TrackpadTouchUpNorth, _steamvr_input_source);

                _trackpad_touch_south_boolean.AddOnStateDownListener(
                    TrackpadTouchDownSouth, _steamvr_input_source);
                _trackpad_touch_south_boolean.AddOnStateUpListener(
                    TrackpadTouchUpSouth, _steamvr_input_source);

                _trackpad_touch_east_boolean.AddOnStateDownListener(
                    TrackpadTouchDownEast, _steamvr_input_source);
                _trackpad_touch_east_boolean.AddOnStateUpListener(
                    TrackpadTouchUpEast, _steamvr_input_source);

                _trackpad_touch_west_boolean.AddOnStateDownListener(
                    TrackpadTouchDownWest, _steamvr_input_source);
                _trackpad_touch_west_boolean.AddOnStateUpListener(
                    TrackpadTouchUpWest, _steamvr_input_source);

                // TrackpadAxis keeps _trackpad_position current; without it the directional click
                // handlers would always compare against a stale position and never fire.
                _trackpad_vector2.AddOnAxisListener(
                    TrackpadAxis, _steamvr_input_source);

                // ControllerExit asks IsMaster before turning the laser back on after leaving a
                // volume.
                _controller_widget_manager.SetMaster(true);
                // White marks the master hand; the inside and highlight materials are both
                // recoloured so the look stays consistent whichever one is on the body.
                _default_body_color = Constants.DIVA_WHITE;
                _inside_material.SetColor(
                    Constants.SHADER_ID_COLOR, _default_body_color);
                _inside_material.SetColor(
                    Constants.SHADER_ID_EMISSION_COLOR, _default_body_color);
                _highlight_material.SetColor(
                    Constants.SHADER_ID_COLOR, _default_body_color);
            }

            /// <summary>
            /// Undoes SetControllerEvents for this hand. The trigger listeners added in the
            /// constructor stay, and so do the touch and laser emitter subscriptions.
            /// </summary>
            public void UnsetControllerEvents() {
                _menu_boolean.RemoveOnStateDownListener(
                    MenuDown, _steamvr_input_source);
                _menu_boolean.RemoveOnStateUpListener(
                    MenuUp, _steamvr_input_source);

                _grip_boolean.RemoveOnStateDownListener(
                    GripDown, _steamvr_input_source);
                _grip_boolean.RemoveOnStateUpListener(
                    GripUp, _steamvr_input_source);

                _trackpad_click_boolean.RemoveOnStateDownListener(
                    TrackpadClickDown, _steamvr_input_source);
                _trackpad_click_boolean.RemoveOnStateUpListener(
                    TrackpadClickUp, _steamvr_input_source);

                _trackpad_click_north_boolean.RemoveOnStateDownListener(
                    TrackpadClickDownNorth, _steamvr_input_source);
                _trackpad_click_north_boolean.RemoveOnStateUpListener(
                    TrackpadClickUpNorth, _steamvr_input_source);

                _trackpad_click_south_boolean.RemoveOnStateDownListener(
                    TrackpadClickDownSouth, _steamvr_input_source);
                _trackpad_click_south_boolean.RemoveOnStateUpListener(
                    TrackpadClickUpSouth, _steamvr_input_source);

                _trackpad_click_east_boolean.RemoveOnStateDownListener(
                    TrackpadClickDownEast, _steamvr_input_source);
                _trackpad_click_east_boolean.RemoveOnStateUpListener(
                    TrackpadClickUpEast, _steamvr_input_source);

                _trackpad_click_west_boolean.RemoveOnStateDownListener(
                    TrackpadClickDownWest, _steamvr_input_source);
                _trackpad_click_west_boolean.RemoveOnStateUpListener(
                    TrackpadClickUpWest, _steamvr_input_source);

                _trackpad_touch_boolean.RemoveOnStateDownListener(
                    TrackpadTouchDown, _steamvr_input_source);
                _trackpad_touch_boolean.RemoveOnStateUpListener(
                    TrackpadTouchUp, _steamvr_input_source);

                _trackpad_touch_north_boolean.RemoveOnStateDownListener(
                    TrackpadTouchDownNorth, _steamvr_input_source);
                _trackpad_touch_north_boolean.RemoveOnStateUpListener(
                    TrackpadTouchUpNorth, _steamvr_input_source);

                _trackpad_touch_south_boolean.RemoveOnStateDownListener(
                    TrackpadTouchDownSouth, _steamvr_input_source);
                _trackpad_touch_south_boolean.RemoveOnStateUpListener(
                    TrackpadTouchUpSouth, _steamvr_input_source);

                _trackpad_touch_east_boolean.RemoveOnStateDownListener(
                    TrackpadTouchDownEast, _steamvr_input_source);
                _trackpad_touch_east_boolean.RemoveOnStateUpListener(
                    TrackpadTouchUpEast, _steamvr_input_source);

                _trackpad_touch_west_boolean.RemoveOnStateDownListener(
                    TrackpadTouchDownWest, _steamvr_input_source);
                _trackpad_touch_west_boolean.RemoveOnStateUpListener(
                    TrackpadTouchUpWest, _steamvr_input_source);

                _trackpad_vector2.RemoveOnAxisListener(TrackpadAxis, _steamvr_input_source);

                // With IsMaster false, leaving a volume leaves this hand's laser switched off.
                _controller_widget_manager.SetMaster(false);
                // Grey marks the non-master hand and is what TriggerUp and MenuUp restore.
                _default_body_color = Constants.DIVA_GREY;
                _inside_material.SetColor(
                    Constants.SHADER_ID_COLOR, _default_body_color);
                _inside_material.SetColor(
                    Constants.SHADER_ID_EMISSION_COLOR, _default_body_color);
                _highlight_material.SetColor(
                    Constants.SHADER_ID_COLOR, _default_body_color);
            }

            /// <summary>
            /// Touch enter. It re-targets the shared parameters at the touched object with the
            /// Controller source, and stops if Update reports failure. When the object is a volume
            /// and the controller's own position lies within the volume's BoxCollider bounds, the
            /// controller counts as inside that volume. The callback's OnCollisionEnter runs for
            /// any object that passed Update, volume or not.
            /// </summary>
            void ControllerEnter(GameObject colliding_object) {
                if (colliding_object == null) {
                    Debug.Log("colliding_object null");
                    return;
                }

                if (!_collision_parameters.Update(colliding_object, CollisionSource.Controller)) {
                    Debug.Log("Component null");
                    return;
                }

                DivaRenderResourceHandle render_resource_handle =
                    colliding_object.GetComponent<DivaRenderResourceHandle>();
                if (render_resource_handle != null) {
                    if (render_resource_handle._type ==
                        RenderResourceType.Volume) {

                        // Volumes must carry a BoxCollider, since GetComponent returns
                        // null otherwise and .bounds throws.
                        Bounds volume_bounds =
                            colliding_object.GetComponent<BoxCollider>().bounds;
                        // Only the tracked point is tested. Example: bounds centred at (0,1,0)
                        // with size 1 reach y = 1.5, so a controller at (0.2,1.3,0) is inside, but
                        // one touching the collider at (0,1.6,0) is not and the inside flag stays
                        // false.
                        if (volume_bounds.Contains(_controller_gameobject.transform.position)) {
                            _collision_parameters._controller_inside_volume = true;
                            _collision_parameters._volume_gameobject = colliding_object;
                            // The laser stays off while the controller is inside a volume;
                            // ControllerExit turns it back on only for the master hand.
                            _laser_event_emitter.DisableLaserPointer();
                            SetInsideMaterial();
                        }
                    }
                }

                // The same parameters, now flagged inside or not, go to the callback.
                if (_controller_callback != null) {
                    if (_controller_callback.OnCollisionEnter != null) {
                        _controller_callback.OnCollisionEnter(
                                _steamvr_input_source, _collision_parameters);
                    }
                }
            }

            /// <summary>
            /// Touch stay. It does not call Update, so it works with whatever object Enter or the
            /// laser stored last, and it requires the touched object to carry an IVRInteractable.
            /// While the trigger is held, the object is told first, then the main callback, then
            /// the passive callback.
            /// </summary>
            void ControllerStay(GameObject colliding_object) {
                if (colliding_object == null) { return; }

                Component component = colliding_object.GetComponent(typeof(IVRInteractable));
                
                if (component == null) {
                    return;
                }

                // _trigger_down is set by TriggerDown and cleared by TriggerUp, so the object only
                // sees stay events during a trigger hold.
                if (_collision_parameters._trigger_down) {
                    ((IVRInteractable)component).TriggerStayAndCollision(
                            _collision_parameters);
                }

                if (_controller_callback != null) {
                    if (_controller_callback.OnCollisionStay != null) {
                        _controller_callback.OnCollisionStay(
                                _steamvr_input_source,
                                _collision_parameters);
                    }
                }

                // The passive icon is set on each stay event while the trigger is held; TriggerUp
                // removes it with UnsetPassiveCallback.
                if (_passive_callback != null) {
                    if (_passive_callback.OnTriggerStayAndCollision != null &&
                        _collision_parameters._trigger_down) {

                        _controller_widget_manager.SetPassiveCallback(
                                _passive_callback._state_icon,
                                Color.white);
                        _passive_callback.OnTriggerStayAndCollision(
                                    _steamvr_input_source,
                                    _collision_parameters);
                    }
                }
            }

            /// <summary>
            /// Touch exit. Leaving a volume restores the highlight material and clears the
            /// inside flag.
            /// </summary>
            void ControllerExit(GameObject colliding_object) {
                if (colliding_object == null) {
                    return;
                }

                // Re-targets the parameters at the object being left, with the Laser source. A
                // later laser hit on a different object therefore sees a mismatch in LaserPointer
                // and sends LaserExit to this object first.
                if (!_collision_parameters.Update(colliding_object, CollisionSource.Laser)) {
                    Debug.Log("Component null");
                    return;
                }

                DivaRenderResourceHandle render_resource_handle =
                    colliding_object.GetComponent<DivaRenderResourceHandle>();
                if (render_resource_handle != null) {
                    if (render_resource_handle._type ==
                        RenderResourceType.Volume) {
                        SetHighlightMaterial();
                        // Only the master hand gets its laser back; a non-master hand leaves the
                        // volume with the laser still off.
                        if (_controller_widget_manager.IsMaster()) {
                            _laser_event_emitter.EnableLaserPointer();
                        }
                        _collision_parameters._controller_inside_volume =
                            false;
                    }
                }

                // Runs for every object that passed Update, whether or not it was a volume.
                if (_controller_callback != null) {
                    if (_controller_callback.OnCollisionExit != null) {
                        _controller_callback.OnCollisionExit(
                                _steamvr_input_source, _collision_parameters);
                    }
                }
            }

            /// <summary>
            /// Builds enter, stay and exit from a stream of single laser hits. A null hit changes
            /// nothing. A hit without IVRInteractable only sets _laser_pointed_outside and keeps
            /// the stored object. Example hits A, A, B, then a wall: A enters, A stays, A exits and
            /// B enters, then the wall sets the outside flag while B stays stored.
            /// </summary>
            void LaserPointer(GameObject colliding_object) {
                if (colliding_object == null) { return; }
                
                Component component = colliding_object.GetComponent(typeof(IVRInteractable));

                if (component == null) {
                    // MenuDown reads this flag to open the menu without a volume, and TriggerDown
                    // and TriggerUp read it to choose between the laser and collision paths.
                    _collision_parameters._laser_pointed_outside = true;
                    return;
                }
                _collision_parameters._laser_pointed_outside = false;

               // When Empty() reports true, the hit can only be an enter.
               if (_collision_parameters.Empty()) {

                    if (_collision_parameters.Update(
                                colliding_object,
                                CollisionSource.Laser)) {
                        OnLaserEnter(colliding_object);
                    }
                    return;
                } else if (_collision_parameters._colliding_object != colliding_object) {
                    // Exit must run before Update overwrites _colliding_object, because
                    // OnLaserExit is given the old object and reads the shared parameters.
                    OnLaserExit(_collision_parameters._colliding_object);

                    if (_collision_parameters.Update(
                                colliding_object,
                                CollisionSource.Laser)) {
                        OnLaserEnter(colliding_object);
                    }
                    return;
                }

                // After the two branches above return, this test always holds; a held trigger
                // turns the stay into a trigger stay instead of a plain stay.
                if (_collision_parameters._colliding_object == colliding_object) {
                    if (_collision_parameters._trigger_down) {
                        OnLaserTriggerStay();
                        return;
                    }
                    OnLaserStay(_collision_parameters);
                    return;
                }
            }

            /// <summary>
            /// Called only after LaserPointer has confirmed the object carries IVRInteractable, so
            /// the unchecked cast holds. Buttons are notified and return early, so the main
            /// callback's OnLaserEnter is not called for them. Volumes become the stored volume and
            /// raise OnIndicator.
            /// </summary>
            void OnLaserEnter(
                    GameObject colliding_object) {
                Component component = colliding_object.GetComponent(typeof(IVRInteractable));
                IVRInteractable VRInteractable = (IVRInteractable)component;
                VRInteractable.LaserEnter(_collision_parameters);
                Diva.Scene.ButtonTrigger button_trigger =
                    colliding_object.GetComponent<Diva.Scene.ButtonTrigger>();
                if (button_trigger != null) {
                    SetBodyColor(Constants.DIVA_WHITE);
                    button_trigger.OnLaserPointerEnter(
                        _controller_gameobject.transform);
                    return;
                } else {
                    DivaRenderResourceHandle render_resource_handle =
                        colliding_object.GetComponent<DivaRenderResourceHandle>();
                    if (render_resource_handle != null) {
                        if (render_resource_handle._type ==
                            RenderResourceType.Volume) {
                            SetBodyColor(Constants.DIVA_WHITE);
                            // This is also where _volume_gameobject can be set without touching,
                            // which lets TriggerUp reach a volume that was only pointed at.
                            _collision_parameters._volume_gameobject = colliding_object;
                            // Invoked without a null check; the manager's constructor subscribes
                            // both hands before any laser event can arrive.
                            OnIndicator(
                                render_resource_handle._volume._render_resource_handle);
                        }
                    }
                }

                if (_controller_callback != null) {
                    if (_controller_callback.OnLaserEnter != null) {
                        _controller_callback.OnLaserEnter(
                                _steamvr_input_source, _collision_parameters);
                    }
                }
            }

            /// <summary>
            /// The parameter is the same shared instance, passed through as is.
            /// </summary>
            void OnLaserStay(CollisionParameters collision_parameters) {
                if (_controller_callback != null) {
                    if (_controller_callback.OnLaserStay !=  null) {
                        _controller_callback.OnLaserStay(
                                _steamvr_input_source,
                                collision_parameters);
                     }
                }
            }

            /// <summary>
            /// Mirrors OnLaserEnter for the previously stored object, which must still carry
            /// IVRInteractable because the cast is unchecked. Buttons return early, skipping the
            /// callback's OnLaserExit.
            /// </summary>
            void OnLaserExit(GameObject colliding_object) {
                Component component = colliding_object.GetComponent(typeof(IVRInteractable));
                IVRInteractable VRInteractable = (IVRInteractable)component;
                VRInteractable.LaserExit(_collision_parameters);
                Diva.Scene.ButtonTrigger button_trigger =
                    colliding_object.GetComponent<Diva.Scene.ButtonTrigger>();
                if (button_trigger != null) {
                    button_trigger.OnLaserPointerExit(
                        _controller_gameobject.transform);
                    return;
                } else {
                    DivaRenderResourceHandle render_resource_handle =
                        colliding_object.GetComponent<DivaRenderResourceHandle>();
                    if (render_resource_handle != null) {
                        if (render_resource_handle._type ==
                            RenderResourceType.Volume) {
                            SetBodyColor(Constants.DIVA_WHITE);
                        }
                    }
                }

                if (_controller_callback != null) {
                    if (_controller_callback.OnLaserExit != null) {
                        _controller_callback.OnLaserExit(
                                _steamvr_input_source, _collision_parameters);
                    }
                }
            }

            /// <summary>
            /// Sets the trigger flag and turns the laser and body orange, then picks a path. The
            /// laser path runs when the last hit was interactable, the controller is not inside a
            /// volume, and the callback defines OnTriggerDownAndLaser. Otherwise, inside a volume,
            /// the volume's own handler runs and then the callback's collision handler. Example:
            /// pointing at a volume with no OnTriggerDownAndLaser set falls into the else branch,
            /// and since the controller is not inside, nothing else happens.
            /// </summary>
            void TriggerDown(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {

                _collision_parameters._trigger_down = true;
                SetBodyColor(Constants.DIVA_ORANGE);

                if (!_collision_parameters._laser_pointed_outside &&
                        !_collision_parameters._controller_inside_volume &&
                        _controller_callback?.OnTriggerDownAndLaser != null) {
                    _controller_callback.OnTriggerDownAndLaser(
                                source, _collision_parameters);
                } else {
                    if (_collision_parameters._controller_inside_volume &&
                            _collision_parameters._volume_gameobject != null) {
                            Component component =
                                _collision_parameters._volume_gameobject.GetComponent(typeof(IVRInteractable));
                            // A stored volume without IVRInteractable ends the press here, before
                            // the callback's OnTriggerDownAndCollision.
                            if (component == null) {
                                return;
                            }
                            ((IVRInteractable)component).TriggerDownAndCollision(
                                    _collision_parameters);
                    }
                    if (_collision_parameters._controller_inside_volume &&
                        _controller_callback?.OnTriggerDownAndCollision != null) {
                        _controller_callback.OnTriggerDownAndCollision(
                                source, _collision_parameters);
                    }
                }
            }

            /// <summary>
            /// Trigger stay from the laser is not reported while the controller is inside a volume,
            /// where touch events carry the interaction.
            /// </summary>
            void OnLaserTriggerStay() {
                if (!_collision_parameters._controller_inside_volume) {
                    if (_controller_callback != null) {
                        _controller_callback.OnTriggerStayAndLaser?.Invoke(
                                _steamvr_input_source,
                                _collision_parameters);
                    }
                }
            }

            /// <summary>
            /// Clears the trigger flag, restores the role colour and drops the passive icon, then
            /// uses the same laser test as TriggerDown. On the collision path the stored volume is
            /// told about the release even when the controller is no longer inside it, because only
            /// _volume_gameobject is checked. No code here clears _volume_gameobject, so it names
            /// the last volume touched from inside or entered by the laser.
            /// </summary>
            void TriggerUp(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                _collision_parameters._trigger_down = false;
                SetBodyColor(_default_body_color);
                _controller_widget_manager.UnsetPassiveCallback();

                if (!_collision_parameters._laser_pointed_outside &&
                        !_collision_parameters._controller_inside_volume &&
                        _controller_callback?.OnTriggerUpAndLaser != null) {
                    _controller_callback.OnTriggerUpAndLaser(
                            source, _collision_parameters);
                } else {
                    if (_collision_parameters._volume_gameobject != null) {
                        Component component =
                            _collision_parameters._volume_gameobject.GetComponent(typeof(IVRInteractable));
                        if (component == null) {
                            return;
                        }
                        ((IVRInteractable)component).TriggerUpAndCollision(
                                _collision_parameters);
                    }
                    // The callback still requires the inside flag, so releasing after leaving the
                    // volume reaches the volume but not the callback.
                    if (_collision_parameters._controller_inside_volume &&
                            _controller_callback?.OnTriggerUpAndCollision != null) {
                         _controller_callback.OnTriggerUpAndCollision(
                                source, _collision_parameters);
                        return;
                    }
                }
            }

            /// <summary>
            /// Click-down is not reported while the trigger is held, so trackpad clicks during a
            /// trigger hold do not reach the callback.
            /// </summary>
            void HandleTrackpadClickDown(
                    TrackpadPosition trackpad_position) {
                if (_controller_callback != null) {
                    if (_controller_callback.OnTrackpadClickDown != null &&
                            !_collision_parameters._trigger_down) {
                        _controller_callback.OnTrackpadClickDown(
                            _steamvr_input_source,
                            _collision_parameters, trackpad_position);
                    }
                }
            }

            /// <summary>
            /// Click release reaches the callback from TrackpadTouchUp instead.
            /// </summary>
            void HandleTrackpadClickUp(
                    TrackpadPosition trackpad_position) { }

            /// <summary>
            /// Sets the click flag, which only TrackpadTouchUp clears and which TrackpadAxis reads.
            /// Only inside a volume with the trigger held does it run the passive callback's
            /// OnTriggerDownAndCollision; the main callback's click event comes from the
            /// directional handlers.
            /// </summary>
            void TrackpadClickDown(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                _collision_parameters._trackpad_click_down = true;
                if (_collision_parameters._controller_inside_volume) {
                    if (_passive_callback != null) {
                        if (_passive_callback.OnTriggerDownAndCollision != null &&
                            _collision_parameters._trigger_down) {

                            _controller_widget_manager.SetPassiveCallback(
                                    _passive_callback._state_icon,
                                    Color.white);
                            _passive_callback.OnTriggerDownAndCollision(
                                source,
                                _collision_parameters);
                        }
                    }
                }
            }


            /// <summary>
            /// Splits the pad along the diagonals y = x and y = -x. Examples: (0.5,0.2) gives East,
            /// (0.1,0.8) North, (-0.6,0.1) West and (0.3,-0.7) South. Exactly zero, or a point on a
            /// diagonal such as (0.4,0.4) where no strict test passes, gives Centre.
            /// </summary>
            TrackpadPosition GetControllerTrackpadPosition(Vector2 axes) {
                if (axes == Vector2.zero) {
                    return TrackpadPosition.Centre;
                } else if (axes.y < axes.x && axes.y > -axes.x) {
                    return TrackpadPosition.East;
                } else if (axes.y > axes.x && axes.y < -axes.x) {
                    return TrackpadPosition.West;
                } else if (axes.y > axes.x && axes.y > -axes.x) {
                    return TrackpadPosition.North;
                } else if (axes.y < axes.x && axes.y < -axes.x) {
                    return TrackpadPosition.South;
                } else {
                    return TrackpadPosition.Centre;
                }
            }

            /// <summary>
            /// Zeroes the axis and delta but leaves the click flag and position; TrackpadTouchUp
            /// resets those when the finger lifts.
            /// </summary>
            void TrackpadClickUp(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                _collision_parameters._controller_trackpad_axis = Vector2.zero;
                _collision_parameters._controller_trackpad_axis_delta = Vector2.zero;
            }

            /// <summary>
            /// Each directional click only counts when the position last derived from the axis
            /// points the same way, so the direction action and the quadrant must agree.
            /// </summary>
            void TrackpadClickDownNorth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                if (_collision_parameters._trackpad_position == TrackpadPosition.North) {
                    HandleTrackpadClickDown(TrackpadPosition.North);
                }
            }

            void TrackpadClickUpNorth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                if (_collision_parameters._trackpad_position == TrackpadPosition.North) {
                    HandleTrackpadClickUp(TrackpadPosition.North);
                }
            }

            void TrackpadClickDownSouth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                if (_collision_parameters._trackpad_position == TrackpadPosition.South) {
                    HandleTrackpadClickDown(TrackpadPosition.South);
                }
            }

            void TrackpadClickUpSouth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                if (_collision_parameters._trackpad_position == TrackpadPosition.South) {
                    HandleTrackpadClickUp(TrackpadPosition.South);
                }
            }

            void TrackpadClickDownEast(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                if (_collision_parameters._trackpad_position == TrackpadPosition.East) {
                    HandleTrackpadClickDown(TrackpadPosition.East);
                }
            }

            void TrackpadClickUpEast(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {

                if (_collision_parameters._trackpad_position == TrackpadPosition.East) {
                    HandleTrackpadClickUp(TrackpadPosition.East);
                }
            }

            void TrackpadClickDownWest(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                if (_collision_parameters._trackpad_position == TrackpadPosition.West) {
                    HandleTrackpadClickDown(TrackpadPosition.West);
                }
            }

            void TrackpadClickUpWest(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                if (_collision_parameters._trackpad_position == TrackpadPosition.West) {
                    HandleTrackpadClickUp(TrackpadPosition.West);
                }
            }

            /// <summary>
            /// Touch-down, unlike click-down, is reported even while the trigger is held. The icon
            /// starts as North, which covers Centre, but the four directional handlers only ever
            /// pass their own direction.
            /// </summary>
            void HandleTrackpadTouchDown(
                    TrackpadPosition trackpad_position) {

                ControllerIcon controller_icon = ControllerIcon.North;
                switch(trackpad_position) {
                    case TrackpadPosition.North: {
                        controller_icon = ControllerIcon.North;
                        break;
                    }
                    case TrackpadPosition.South: {
                        controller_icon = ControllerIcon.South;
                        break;
                    }
                    case TrackpadPosition.East: {
                        controller_icon = ControllerIcon.East;
                        break;
                    }
                    case TrackpadPosition.West: {
                        controller_icon = ControllerIcon.West;
                        break;
                    }
                }
                _controller_widget_manager.HighlightIcon(controller_icon);

                if (_controller_callback != null) {
                    if (_controller_callback.OnTrackpadTouchDown != null) {
                        _controller_callback.OnTrackpadTouchDown(
                            _steamvr_input_source,
                            _collision_parameters, trackpad_position);
                    }
                }
            }

            /// <summary>
            /// The position argument is not used; one unhighlight call covers every direction.
            /// </summary>
            void HandleTrackpadTouchUp(TrackpadPosition trackpad_position) {
                _controller_widget_manager.UnhighlightIcon();
            }

            /// <summary>
            /// The general touch-down does nothing; the directional touch actions call
            /// HandleTrackpadTouchDown.
            /// </summary>
            void TrackpadTouchDown(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) { }

            /// <summary>
            /// Lifting the finger resets all trackpad state in the shared parameters and is where
            /// click-up reaches the callback, reported as Centre. Releasing a click while still
            /// touching is therefore not reported until the finger lifts, and the click-up is
            /// skipped entirely while the trigger is held.
            /// </summary>
            void TrackpadTouchUp(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                _collision_parameters._trackpad_click_down = false;
                _collision_parameters._trackpad_position = TrackpadPosition.Centre;
                _collision_parameters._controller_trackpad_axis = Vector2.zero;
                _collision_parameters._controller_trackpad_axis_delta = Vector2.zero;

                if (_controller_callback != null) {
                    if (_controller_callback.OnTrackpadClickUp != null &&
                            !_collision_parameters._trigger_down) {
                        _controller_callback.OnTrackpadClickUp(
                                _steamvr_input_source,
                                _collision_parameters,
                                TrackpadPosition.Centre);
                    }
                    if (_controller_callback.OnTrackpadTouchUp != null) {
                        _controller_callback.OnTrackpadTouchUp(
                                _steamvr_input_source,
                                _collision_parameters,
                                TrackpadPosition.Centre);
                    }
                }
            }

            /// <summary>
            /// The directional touch handlers do not check _trackpad_position, unlike the click
            /// ones; the SteamVR action alone decides the direction.
            /// </summary>
            void TrackpadTouchDownNorth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchDown(TrackpadPosition.North);
            }

            void TrackpadTouchUpNorth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchUp(TrackpadPosition.North);
            }

            void TrackpadTouchDownSouth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchDown(TrackpadPosition.South);
            }

            void TrackpadTouchUpSouth(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchUp(TrackpadPosition.South);
            }

            void TrackpadTouchDownEast(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchDown(TrackpadPosition.East);
            }

            void TrackpadTouchUpEast(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchUp(TrackpadPosition.East);
            }

            void TrackpadTouchDownWest(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchDown(TrackpadPosition.West);
            }

            void TrackpadTouchUpWest(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                HandleTrackpadTouchUp(TrackpadPosition.West);
            }

            /// <summary>
            /// Stores the raw axis and delta and recomputes the quadrant on each axis event. On the
            /// Vive family, while the trigger is held and the laser is on an interactable, touching
            /// without clicking zeroes the stored motion. Example: finger at (0.3,0.6) with no
            /// click stores axis (0,0) but still sets the position to North.
            /// </summary>
            void TrackpadAxis(
                    SteamVR_Action_Vector2 action,
                    SteamVR_Input_Sources source,
                    Vector2 axis,
                    Vector2 delta) {
                _collision_parameters._controller_trackpad_axis = axis;
                _collision_parameters._controller_trackpad_axis_delta = delta;
                _collision_parameters._trackpad_position = GetControllerTrackpadPosition(axis);
                switch (Globals._vr_headset_name) {
                    case VRHeadsetName.HTCVive:
                    case VRHeadsetName.HTCVivePro:
                    case VRHeadsetName.HTCViveProEye: {
                        if (_collision_parameters._trigger_down &&
                            !_collision_parameters._laser_pointed_outside) {
                            if (!_collision_parameters._trackpad_click_down) {
                                _collision_parameters._controller_trackpad_axis = Vector2.zero;
                                _collision_parameters._controller_trackpad_axis_delta = Vector2.zero;
                            }
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// Highlights the menu icon and turns blue, then decides what the press means. If the
            /// last laser hit was not interactable and the controller is outside any volume, the
            /// volume menu opens with a null handle. Otherwise a stored button gets the press.
            /// Failing that, a stored object with a render resource handle opens the menu for that
            /// handle's volume.
            /// </summary>
            void MenuDown(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                _controller_widget_manager.HighlightIcon(ControllerIcon.Menu);

                SetBodyColor(Constants.DIVA_BLUE);
                if (_collision_parameters._laser_pointed_outside &&
                    !_collision_parameters._controller_inside_volume) {
                    OnVolumeMenu?.Invoke(null, source,
                             _controller_gameobject.transform);
                    // Clearing the flag means a second press, without a new laser hit, falls
                    // through to the button and volume branches.
                    _collision_parameters._laser_pointed_outside = false;
                    return;
                } else {
                    if (_collision_parameters._colliding_object != null) {
                        Diva.Scene.ButtonTrigger button_trigger =
                            _collision_parameters._colliding_object.GetComponent<Diva.Scene.ButtonTrigger>();
                        if (button_trigger != null) {
                            button_trigger.OnLaserPointerMenuDown(
                                _controller_gameobject.transform);
                            return;
                        }
                    }
                }
                // Reached when no button took the press; a non-empty stored object is needed
                // before its components are read.
                if (!_collision_parameters.Empty()) {
                    if (!_collision_parameters._laser_pointed_outside ||
                            _collision_parameters._controller_inside_volume) {
                        DivaRenderResourceHandle render_resource_handle =
                            _collision_parameters._colliding_object.GetComponent<DivaRenderResourceHandle>();
                        if (render_resource_handle != null) {
                            OnVolumeMenu?.Invoke(
                                render_resource_handle._volume._render_resource_handle,
                                source,
                                _controller_gameobject.transform);
                            // Clears the inside flag even though the controller may still be in
                            // the volume; the next ControllerEnter sets it again.
                            _collision_parameters._controller_inside_volume = false;
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// Restores the role colour rather than white, so a non-master hand goes back to grey.
            /// </summary>
            void MenuUp(
                SteamVR_Action_Boolean action,
                SteamVR_Input_Sources source) {
                _controller_widget_manager.UnhighlightIcon();

                SetBodyColor(_default_body_color);
            }

            /// <summary>
            /// Only the master hand hears grip. The current callback must have OnGripped set,
            /// because it is invoked here without a check.
            /// </summary>
            void GripDown(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                _controller_widget_manager.HighlightIcon(ControllerIcon.Grip);

                _controller_callback.OnGripped(source, _collision_parameters);
            }

            /// <summary>
            /// Grip release only clears the icon; the callback is not told.
            /// </summary>
            void GripUp(
                    SteamVR_Action_Boolean action,
                    SteamVR_Input_Sources source) {
                _controller_widget_manager.UnhighlightIcon();
            }

            /// <summary>
            /// The state icon goes to the widget manager returned by Globals, which may belong to
            /// the other hand; if that returns null, the icon step is skipped. The callback must be
            /// non-null because _state_icon is read from it.
            /// </summary>
            public void SetControllerCallback(
                    ControllerCallback controller_callback) {
                _controller_callback = controller_callback;
                Globals.GetControllerWidgetManager()?.SetIcon(
                        ControllerIcon.State,
                        _controller_callback._state_icon,
                        Color.white);
            }

            /// <summary>
            /// Only stored here; ControllerStay and TrackpadClickDown show its icon when they call
            /// it.
            /// </summary>
            public void SetPassiveControllerCallback(
                    ControllerCallback controller_callback) {
                _passive_callback = controller_callback;
            }

            /// <summary>
            /// The non-master hand's callback: it has no state icon, and only its trigger and
            /// touch handlers are heard.
            /// </summary>
            public void SetScalerControllerCallback(
                    ControllerCallback controller_callback) {
                _controller_callback = controller_callback;
            }

            /// <summary>
            /// Throws if no callback has been set.
            /// </summary>
            public string GetCallbackName() {
                return _controller_callback._callback_name;
            }

            /// <summary>
            /// Null until SetPassiveControllerCallback runs, so this throws before then.
            /// </summary>
            public string GetPassiveCallbackName() {
                return _passive_callback._callback_name;
            }

            public ControllerCallback GetControllerCallback() {
                return _controller_callback;
            }

            public ControllerCallback GetControllerPassiveCallback() {
                return _passive_callback;
            }

            /// <summary>
            /// The laser is always recoloured; the body is tinted only after the render model has
            /// loaded, and the tint goes to whichever material is current, inside or highlight.
            /// </summary>
            void SetBodyColor(Color color) {
                _laser_event_emitter.SetLaserPointerColor(color);
                if (_body_mesh_renderer != null) {
                    _controller_event_emitter.SetHighlightColor(
                            _body_mesh_renderer.material, color);
                }
            }

            /// <summary>
            /// The two material helpers are the only places in this class that change the widget
            /// sorting order: 0 while inside a volume, 2 otherwise.
            /// </summary>
            void SetInsideMaterial() {
                if (_body_mesh_renderer != null) {
                    _body_mesh_renderer.material = _inside_material;
                }
                _controller_widget_manager.SetSortingOrder(0);
            }

            /// <summary>
            /// Called from ControllerExit when leaving a volume, reversing SetInsideMaterial.
            /// </summary>
            void SetHighlightMaterial() {
                if (_body_mesh_renderer != null) {
                    _body_mesh_renderer.material = _highlight_material;
                }
                _controller_widget_manager.SetSortingOrder(2);
            }
        }
    }
}
