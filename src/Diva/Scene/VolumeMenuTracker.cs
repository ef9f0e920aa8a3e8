/*
 * Shows and hides a camera-attached menu for a volume while sliding the volume into view and back.
 * Start fixes the menu to the camera and records the volume's parent. ActivateMenu and
 * DeactivateMenu set a target and a flag, and LateUpdate runs the slide together with the menu's
 * grow or shrink over about half a second. On deactivation the volume returns to its saved spot,
 * and the menu is disabled once it has shrunk.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene {
    public class VolumeMenuTracker : MonoBehaviour {

        GameObject _volume_menu_gameobject;
        Transform _volume_menu_transform;
        Vector3 _volume_menu_scale = 0.75f * Vector3.one;
        Vector3 _volume_menu_position = new Vector3(0.0f, 0.25f, 1.25f);
        public Transform _controller_transform;

        public Transform _volume_transform;
        public Transform _volume_parent;
        Draggable _draggable;
        ControllerLaserPointerEventEmitter _laser_event_emitter;

        Vector3 _previous_position;
        Vector3 _new_position;
        bool _activate_lerping, _deactivate_lerping;
        float _timer;

        void Start() {
            _volume_menu_gameobject = gameObject;
            _volume_menu_transform = transform;
            _volume_menu_transform.SetParent(Globals._camera.transform);
            _volume_menu_transform.localScale = _volume_menu_scale;
            // The 180 degree turn about y makes the menu face back toward the camera it is
            // parented to.
            _volume_menu_transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
            // Placed 1.25 units ahead of and 0.25 above the camera, in camera space.
            _volume_menu_transform.localPosition = _volume_menu_position;
            _draggable = _volume_transform.GetComponent<Draggable>();
            // Overwrites any _volume_parent set in the inspector; both menu calls reattach the
            // volume to it.
            _volume_parent = _volume_transform.parent;
        }

        public void ActivateMenu() {
            if (_volume_menu_gameobject != null) {
                _volume_menu_gameobject.SetActive(true);
            }

            if (_volume_transform != null) {
                _draggable = _volume_transform.GetComponent<Draggable>();
                _volume_transform.SetParent(_volume_parent);

                // The current spot is saved so DeactivateMenu can slide the volume back to it.
                _previous_position = _volume_transform.position;
                // The camera's forward is flattened but not normalised, so a downward gaze
                // shortens the offset: forward (0, -0.6, 0.8) gives (0, 0, 1.2), which is 1.2
                // units instead of 1.5.
                Vector3 horizontal_look_vector = 1.5f * new Vector3(Globals._vr_camera.transform.forward.x, 0.0f, Globals._vr_camera.transform.forward.z);
                _new_position = _controller_transform.position + horizontal_look_vector;
                _timer = 0.0f;
                _activate_lerping = true;
                _volume_transform.GetComponent<Draggable>().SetMenuActivated();
            }

            if (_draggable != null) {
                _draggable.MenuActivated();

                // The laser is turned on only when a Draggable was found and the controller
                // carries an emitter.
                _laser_event_emitter = _controller_transform.GetComponent<ControllerLaserPointerEventEmitter>();
                if (_laser_event_emitter != null) {
                    _laser_event_emitter.EnableLaserPointer();
                }
            }
        }

        public void DeactivateMenu() {
            if (_volume_transform != null) {
                _draggable = _volume_transform.GetComponent<Draggable>();
                _volume_transform.SetParent(_volume_parent);

                _timer = 0.0f;
                _deactivate_lerping = true;
                // Clearing the activate flag stops a slide in progress; the reverse slide starts
                // from _new_position, not from where the volume currently is.
                _activate_lerping = false;
                _volume_transform?.GetComponent<Draggable>().SetBoxUnselected();
            }

            if (_draggable != null) {
                _draggable.MenuDeactivated();
            }
        }

        void LateUpdate() {
            if (_volume_transform != null) {
                // Each flag clears the other, so if both are set the activate slide wins this
                // frame.
                if (_activate_lerping) {
                    _deactivate_lerping = false;
                    if (_timer <= 1.0f) {
                        _volume_transform.position = Vector3.Lerp(_previous_position, _new_position, _timer);
                        // The menu grows from 1% of its scale to full size while the volume
                        // slides.
                        _volume_menu_transform.localScale = Vector3.Lerp(0.01f * _volume_menu_scale, _volume_menu_scale, _timer);
                        // Timer runs at 2 per second, about 0.5 s per slide.
                        _timer += 2.0f * Time.deltaTime;
                    } else {
                        // Once the timer passes 1 the ends are snapped exactly, since the last
                        // Lerp step may fall short.
                        _volume_transform.position = _new_position;
                        _volume_menu_transform.localScale = _volume_menu_scale;
                        _activate_lerping = false;
                    }
                }

                if (_deactivate_lerping) {
                    _activate_lerping = false;
                    if (_timer <= 1.0f) {
                        _volume_transform.position = Vector3.Lerp(_new_position, _previous_position, _timer);
                        _volume_menu_transform.localScale = Vector3.Lerp(_volume_menu_scale, 0.01f * _volume_menu_scale, _timer);
                        _timer += 2.0f * Time.deltaTime;
                    } else {
                        _volume_transform.position = _previous_position;
                        // The menu is left at 1% scale before being disabled, so the next
                        // activation grows it from there.
                        _volume_menu_transform.localScale = 0.01f * _volume_menu_scale;
                        _deactivate_lerping = false;
                        if (_volume_menu_gameobject != null) {
                            _volume_menu_gameobject.SetActive(false);
                        }
                    }
                }
            }
        }

    }
}
