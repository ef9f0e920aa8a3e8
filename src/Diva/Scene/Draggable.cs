/*
 * Lets a volume's box be grabbed with a VR controller, by laser or by touch, and carried by
 * reparenting it to the controller transform until release. While a laser grab that began outside
 * the volume is held, the joystick reels the box along the controller's forward axis and spins it
 * about world up. FixedUpdate runs the colour fades requested through SetHighlightColor, glides
 * the box toward a point in front of the camera after ResetFirstTouch, and clamps its position on
 * every step. MenuActivated blocks new grabs until MenuDeactivated releases the box.
 */
using Diva.Events;
using Diva.Volume;
using UnityEngine;

namespace Diva.Scene {
    public class Draggable: MonoBehaviour, IVRInteractable {
        [Range(0, 10)]
        public float _velocity_multiplier = 1.0f;
        [Range(0, 1)]
        public float _velocity_damping = 0.9f;
        [Range(0, 1)]
        public float _angular_velocity_multiplier = 0.5f;
        [Range(0, 1)]
        public float _angular_velocity_damping = 0.95f;
        private RenderResourceHandle _render_resource_handle_internal;
        public RenderResourceHandle _render_resource_handle {
            get {
                return _render_resource_handle_internal;
            }
            set {
                _render_resource_handle_internal = value;
            }
        }
        /// <summary>
        /// Parent captured in Awake; DetachFromParent and ParentVolume put the box back under it
        /// after a controller grab.
        /// </summary>
        private Transform _parent;
        private DivaRenderResourceHandle _diva_render_resource_handle;

        private Rigidbody _rigidbody;
        private Vector3 _release_velocity;
        private Vector3 _release_angular_velocity;
        private Vector3 _previous_position;
        private Quaternion _previous_rotation;
        public bool _enable_physics;
        /// <summary>
        /// Controller that last grabbed the box; both release handlers compare against it so only
        /// that controller can drop it.
        /// </summary>
        private Transform _controller;

        private bool _is_released;
        /// <summary>
        /// While true, FixedUpdate moves the box toward the camera; set by ResetFirstTouch, cleared
        /// by a grab or by MenuActivated.
        /// </summary>
        private bool _first_touch;
        /// <summary>
        /// Makes AttachToParent ignore grabs while a menu is open.
        /// </summary>
        private bool _menu_active;
        /// <summary>
        /// Units moved per call at full joystick deflection.
        /// </summary>
        private float _reel_speed = 0.01f;
        /// <summary>
        /// Degrees turned per call at full joystick deflection.
        /// </summary>
        private float _rotation_delta = 1.0f;

        /// <summary>
        /// _previous_color is the start of every fade and only advances when a fade finishes, so a
        /// fade interrupted by a new colour restarts from the last finished colour.
        /// </summary>
        private Color _previous_color = Constants.DIVA_WHITE;
        private Color _new_color = Constants.DIVA_WHITE;
        public MeshRenderer _mesh_renderer;
        public Material _material;
        /// <summary>
        /// True only after a laser grab that began with the controller outside the volume; it gates
        /// joystick reeling and rotation in both stay handlers.
        /// </summary>
        private bool _laser_trigger_down;
        public BoxCollider _box_collider;
        /// <summary>
        /// Fade progress, run from 0 to 1.
        /// </summary>
        private float _color_timer;
        private bool _color_change;

        /// <summary>
        /// Needs a DivaRenderResourceHandle on the same object with its volume set, and
        /// _mesh_renderer assigned, since SetHighlightColor reads it.
        /// </summary>
        private void Awake() {
            _parent = transform.parent;
            _rigidbody = GetComponent<Rigidbody>();
            _diva_render_resource_handle = transform.GetComponent<DivaRenderResourceHandle>();
            _render_resource_handle = _diva_render_resource_handle._volume._render_resource_handle;
            SetHighlightColor(Constants.DIVA_WHITE);
        }

        private void FixedUpdate() {
            if (_color_change == true) {
                // Inside FixedUpdate Time.deltaTime is the fixed step, so at 5 per second a fade
                // lasts about 0.2 s; with a 0.02 s step the timer rises 0.1 per step and reaches
                // the target after 10 steps, and Lerp clamps t past 1.
                _color_timer += 5.0f * Time.deltaTime;
                _material.SetColor(Constants.SHADER_ID_COLOR, Color.Lerp(_previous_color, _new_color, _color_timer));
                if (_color_timer >= 1.0f) {
                    _previous_color = _new_color;
                    _color_change = false;
                }
            }

            if (_first_touch == true) {
                // Moves at most 0.015 units per fixed step toward the point
                // VOLUME_DISTANCE_FROM_CAMERA ahead of the camera, so the target follows the
                // camera as it moves.
                transform.position = Vector3.MoveTowards(transform.position, Globals._camera.transform.position + Constants.VOLUME_DISTANCE_FROM_CAMERA * Globals._camera.transform.forward, 0.015f);
            }
            // Runs every step, even while the box is held, so neither carrying nor reeling can
            // take it outside x and z in [-5, 5] and y in [-1.25, 5].
            transform.position = new Vector3(Mathf.Clamp(transform.position.x, -5.0f, 5.0f), Mathf.Clamp(transform.position.y, -1.25f, 5.0f), Mathf.Clamp(transform.position.z, -5.0f, 5.0f));
        }

        private void SetHighlightColor(Color color) {
            // A request is dropped unless the renderer is enabled and has a material; otherwise
            // the timer restarts so the new fade begins at _previous_color.
            if (_mesh_renderer.enabled == true && _mesh_renderer.material != null) {
                _color_change = true;
                _color_timer = 0.0f;
                _new_color = color;
            }
        }

        public void ResetFirstTouch() {
            _first_touch = true;
        }

        /// <summary>
        /// Parenting to the controller makes the box follow it rigidly, and clearing _first_touch
        /// stops the camera glide from pulling against the grab.
        /// </summary>
        public void AttachToParent(Transform controller) {
            if (!_menu_active) {
                transform.parent = controller;
                _first_touch = false;
            }
        }

        public void DetachFromParent() {
            _is_released = true;
            // The parent setter keeps the world pose, so the box stays where it was released.
            transform.parent = _parent;
        }

        public void ParentVolume() {
            transform.parent = _parent;
        }

        public void MenuActivated() {
            // Blocks new grabs; a box already held stays attached until MenuDeactivated detaches
            // it.
            _first_touch = false;
            _menu_active = true;
        }

        public void MenuDeactivated() {
            DetachFromParent();
            _menu_active = false;
        }

        public void SetBoxSelected() {
            if (_mesh_renderer != null) {
                SetHighlightColor(Constants.DIVA_ORANGE);
            }
        }

        public void SetBoxUnselected() {
            if (_mesh_renderer != null) {
                SetHighlightColor(Constants.DIVA_WHITE);
            }
        }

        public void SetBoxHover() {
            if (_mesh_renderer != null) {
                SetHighlightColor(Constants.DIVA_WHITE);
            }
        }

        public void SetMenuActivated() {
            if (_mesh_renderer != null) {
                SetHighlightColor(Constants.DIVA_BLUE);
            }
        }

        void IVRInteractable.LaserEnter(CollisionParameters collision_parameters) {
            SetHighlightColor(Constants.DIVA_WHITE);
        }

        void IVRInteractable.LaserExit(CollisionParameters collision_parameters) {
            SetHighlightColor(Constants.DIVA_WHITE);
        }

        void IVRInteractable.LaserStay(CollisionParameters collision_parameters) {

        }

        void IVRInteractable.TriggerDownAndLaser(CollisionParameters collision_parameters) {
            // The grabbing controller is stored before attaching so the release and reel handlers
            // can use it.
            _controller = collision_parameters._controller.transform;
            _previous_position = transform.position;
            _previous_rotation = _controller.rotation;
            AttachToParent(_controller);
            InterfaceEvents<Diva.Volume.Volume>.SelectVolumeUIEvent(_diva_render_resource_handle._volume);
            // Grabs made with the controller already inside the volume leave reeling off.
            if (collision_parameters._controller_inside_volume == false) {
                _laser_trigger_down = true;
            }
            SetHighlightColor(Constants.DIVA_ORANGE);
        }

        void IVRInteractable.TriggerStayAndLaser(CollisionParameters collision_parameters) {
            if (_laser_trigger_down == true) {
                float joystick_input_y = collision_parameters._controller_trackpad_axis.y;
                float joystick_input_magnitude_y = Mathf.Abs(collision_parameters._controller_trackpad_axis.y);
                float joystick_input_x = collision_parameters._controller_trackpad_axis.x;
                float joystick_input_magnitude_x = Mathf.Abs(collision_parameters._controller_trackpad_axis.x);
                // Dead zone of ±0.01. Pulling back only moves the box while it is still in front
                // of the controller (positive dot with forward), so it can't be drawn past the
                // hand; at y = -0.5 each call moves 0.005 units.
                if (joystick_input_y < -0.01f) {
                    if (Vector3.Dot(transform.position - _controller.position, _controller.forward) > 0.0f) {
                        transform.position -= _controller.forward.normalized * _reel_speed * joystick_input_magnitude_y;
                    }
                } else if (joystick_input_y > 0.01f) {
                    transform.position += _controller.forward.normalized * _reel_speed * joystick_input_magnitude_y;
                }

                // Spins about world up through the box's own centre: negative x gives a positive
                // angle and positive x a negative one, 1 degree per call at full deflection.
                if (joystick_input_x < -0.01f) {
                    transform.RotateAround(transform.position, Vector3.up, _rotation_delta * joystick_input_magnitude_x);
                } else if (joystick_input_x > 0.01f) {
                    transform.RotateAround(transform.position, Vector3.up, -_rotation_delta * joystick_input_magnitude_x);
                }
            }
        }

        void IVRInteractable.TriggerUpAndLaser(CollisionParameters collision_parameters) {
            // A trigger release on the other controller leaves the box held; the laser flag and
            // colour are reset either way.
            if (_controller == collision_parameters._controller.transform) {
                DetachFromParent();
            }
            _laser_trigger_down = false;
            SetHighlightColor(Constants.DIVA_WHITE);
        }

        void IVRInteractable.OnLaserPointerMenuClicked(CollisionParameters collision_parameters) {

        }

        void IVRInteractable.OnControllerEnter(CollisionParameters collision_parameters) {

        }

        /// <summary>
        /// Repeats the laser reel and rotate handling under the same _laser_trigger_down gate, so a
        /// laser grab keeps answering the joystick once the controller is inside the volume.
        /// </summary>
        void IVRInteractable.OnControllerStay(CollisionParameters collision_parameters) {
            if (_laser_trigger_down == true) {
                float joystick_input_y = collision_parameters._controller_trackpad_axis.y;
                float joystick_input_magnitude_y = Mathf.Abs(collision_parameters._controller_trackpad_axis.y);
                float joystick_input_x = collision_parameters._controller_trackpad_axis.x;
                float joystick_input_magnitude_x = Mathf.Abs(collision_parameters._controller_trackpad_axis.x);
                if (joystick_input_y < -0.01f) {
                    if (Vector3.Dot(transform.position - _controller.position, _controller.forward) > 0.0f) {
                        transform.position -= _controller.forward.normalized * _reel_speed * joystick_input_magnitude_y;
                    }
                } else if (joystick_input_y > 0.01f) {
                    transform.position += _controller.forward.normalized * _reel_speed * joystick_input_magnitude_y;
                }

                if (joystick_input_x < -0.01f) {
                    transform.RotateAround(transform.position, Vector3.up, _rotation_delta * joystick_input_magnitude_x);
                } else if (joystick_input_x > 0.01f) {
                    transform.RotateAround(transform.position, Vector3.up, -_rotation_delta * joystick_input_magnitude_x);
                }
            }
        }

        void IVRInteractable.OnControllerExit(CollisionParameters collision_parameters) {

        }

        /// <summary>
        /// Touch grab: attaches and selects but leaves _laser_trigger_down false, so the joystick
        /// doesn't reel, and sets no colour.
        /// </summary>
        void IVRInteractable.TriggerDownAndCollision(CollisionParameters collision_parameters) {
            _controller = collision_parameters._controller.transform;
            AttachToParent(_controller);
            InterfaceEvents<Diva.Volume.Volume>.SelectVolumeUIEvent(_diva_render_resource_handle._volume);
        }

        void IVRInteractable.TriggerStayAndCollision(CollisionParameters collision_parameters) {

        }

        /// <summary>
        /// Same owner check as the laser release, without a colour reset.
        /// </summary>
        void IVRInteractable.TriggerUpAndCollision(CollisionParameters collision_parameters) {
            if (_controller == collision_parameters._controller.transform) {
                DetachFromParent();
            }
            _laser_trigger_down = false;
        }
    }
}
