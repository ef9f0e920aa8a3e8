/*
 * Desktop mouse control for a volume: left drag rotates it in world space, right drag moves it at
 * a fixed screen depth, a double click resets it and its pivot, and the scroll wheel sets a camera
 * distance. LateUpdate reads the input and eases the camera's local z toward that distance each
 * frame. After a left release, FixedUpdate keeps turning the pivot by the last drag rotation,
 * damping it until it stops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Diva.Scene {
    public class MouseballRotationTest: MonoBehaviour {
        private Quaternion pre_quaternion = Quaternion.identity;
        public float rotation_damp_factor = 0.9f;
        private bool is_released;
        private Vector3 release_angular_velocity;
        private Vector3 rotation_velocity;
        private Vector3 translation_velocity;
        public float scroll_sensitivity = 4.0f;
        public float scroll_damping = 10f;
        public Transform pivot;
        private bool interacting;
        public float speed = 5.0f;
        private int click_count = 0;
        WaitForSeconds double_click_threshold = new WaitForSeconds(0.25f);
        private float camera_distance = 3;
        private Vector3 mouse_offset;
        private float mouse_z_coord;

        private void Start() {
            // The starting zoom is the real camera distance at startup, replacing the field's
            // initial 3.
            camera_distance = Vector3.Distance(Globals._camera.transform.position, transform.position);
        }

        private void LateUpdate() {
            if (UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonDown(1)) {
                interacting = true;
            }

            // The first press starts TickDown, which forgets it after 0.25 s; a second press
            // inside that window reaches 2 and resets. Clicks at 0 s and 0.1 s reset and zero the
            // count, so the pending TickDown finds 0 and does nothing.
            if (UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonDown(1)) {
                click_count++;
                if (click_count != 2) {
                    StartCoroutine(TickDown());
                } else {
                    click_count = 0;
                    transform.localRotation = Quaternion.identity;
                    transform.localPosition = Vector3.zero;
                    pivot.transform.localPosition = Vector3.zero;
                    pivot.transform.localRotation = Quaternion.identity;
                }
            }

            // rotation_velocity is kept from the last drag frame so FixedUpdate can reuse it as
            // release inertia.
            if (UnityEngine.Input.GetMouseButton(0) && interacting) {
                Vector2 r = new Vector2(UnityEngine.Input.GetAxis("Mouse Y"), UnityEngine.Input.GetAxis("Mouse X")) * speed;
                if (Mathf.Abs(r.x) > 0 || Mathf.Abs(r.y) > 0) {
                    rotation_velocity = new Vector3(r.x - Time.deltaTime, -r.y - Time.deltaTime, 0);
                    transform.Rotate(rotation_velocity, Space.World);
                }
            }

            if (UnityEngine.Input.GetMouseButtonUp(0)) {
                transform.parent = null;
                is_released = true;
                interacting = false;
            }

            if (UnityEngine.Input.GetMouseButtonDown(1) && interacting) {
                // Storing the screen depth and the offset from the cursor's world point keeps the
                // grabbed point under the cursor instead of snapping the centre to it.
                mouse_z_coord = Globals._camera.WorldToScreenPoint(transform.position).z;
                mouse_offset = transform.position - GetMouseWorldPos();
            }

            if (UnityEngine.Input.GetMouseButton(1) && interacting) {
                transform.position = GetMouseWorldPos() + mouse_offset;
            }

            //SCROLL ZOOM
            if (UnityEngine.Input.GetAxis("Mouse ScrollWheel") != 0) {
                // Scrolling over UI whose raycast hits an object named Histogram returns from
                // LateUpdate, skipping both the zoom and the camera easing for that frame.
                if (EventSystem.current.IsPointerOverGameObject()) {
                    PointerEventData pointer_event_data = new PointerEventData(EventSystem.current);
                    pointer_event_data.position = UnityEngine.Input.mousePosition;                
                    System.Collections.Generic.List<RaycastResult> result = new System.Collections.Generic.List<RaycastResult>();
                    EventSystem.current.RaycastAll(pointer_event_data, result);

                    for(int i = 0; i < result.Count; i++) {
                        if(result[i].gameObject.name == "Histogram") {
                            return;
                        }
                    }
                }

                float scroll_value = UnityEngine.Input.GetAxis("Mouse ScrollWheel") * scroll_sensitivity;
                // Zoom is proportional to distance: axis 0.1 at distance 3 gives 0.1·4·0.9 = 0.36,
                // so distance becomes 2.64, then is clamped to [0.3, 10].
                scroll_value *= (camera_distance * 0.3f);

                camera_distance += -scroll_value;
                camera_distance = Mathf.Clamp(camera_distance, 0.3f, 10f);
            }
            if (transform.localPosition.z != -camera_distance) {
                // Covers the fraction deltaTime·scroll_damping of the remaining gap each frame.
                Globals._camera.transform.localPosition = new Vector3(0, 0, Mathf.Lerp(Globals._camera.transform.localPosition.z, -camera_distance, Time.deltaTime * scroll_damping));
            }
        }

        private Vector3 GetMouseWorldPos() {
            //Pixel coordinates (x,y)
            Vector3 mouse_point = UnityEngine.Input.mousePosition;
            //z coordinate of game object on screen
            mouse_point.z = mouse_z_coord;
            //Convert pixel coordinates to world coordinates
            return Globals._camera.ScreenToWorldPoint(mouse_point);
        }

        /// <summary>
        /// Waits the double-click window, then forgets one click without going below zero.
        /// </summary>
        private IEnumerator TickDown() {
            yield return double_click_threshold;
            if (click_count > 0) {
                click_count--;
            }
        }

        private void FixedUpdate() {
            if (is_released) {
                pivot.transform.Rotate(rotation_velocity, Space.World);
                // At 0.9 per fixed step a velocity of 1 falls below 0.01 after 44 steps (0.9^44 ≈
                // 0.0097); both x and y must be small before the spin stops.
                rotation_velocity *= rotation_damp_factor;

                if (Mathf.Abs(rotation_velocity.x) < 0.01f && Mathf.Abs(rotation_velocity.y) < 0.01f) {
                    is_released = false;
                }
            }
        }
    }
}
