/*
 * Lays out the right-hand controller widget once at Start by setting the size, anchors, pivot,
 * pose and scale of each element from the base class. The compass buttons sit inside the 350-unit
 * button panel, anchored to its centre and edge midpoints; the camera, state, menu, tracker and
 * handedness elements get fixed offsets and tilts relative to the controller. The second camera
 * element is destroyed and the passive state starts hidden. When the widget has a parent, a small
 * trigger capsule is added to that parent.
 */
using Diva.Volume;
using UnityEngine;

namespace Diva.Scene {
    public class OculusTouchRightWidgetManager: ControllerWidgetManager {
        private void Start() {
            // Button panel, first camera, passive state and menu all use _widget_scale and the
            // same 122.5° tilt about x, so they lie at one angle.
            RectTransform buttonPanelRectTransform = _button_panel_gameobject.GetComponent<RectTransform>();
            buttonPanelRectTransform.sizeDelta = new Vector2(350.0f, 350.0f);
            buttonPanelRectTransform.localPosition = new Vector3(0.011f, -0.0003f, -0.04f);
            buttonPanelRectTransform.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
            buttonPanelRectTransform.localScale = _widget_scale;
            // Anchor and pivot at the panel midpoint centre this button in the panel.
            RectTransform centreRectTransform = _centre_gameobject.GetComponent<RectTransform>();
            centreRectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            centreRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            centreRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            centreRectTransform.pivot = new Vector2(0.5f, 0.5f);
            // Each compass button uses one point for anchors and pivot, so its outer edge lines up
            // with the matching panel edge: east flush right at mid-height, west flush left, north
            // flush top, south flush bottom.
            RectTransform eastRectTransform = _east_gameobject.GetComponent<RectTransform>();
            eastRectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            eastRectTransform.anchorMin = new Vector2(1.0f, 0.5f);
            eastRectTransform.anchorMax = new Vector2(1.0f, 0.5f);
            eastRectTransform.pivot = new Vector2(1.0f, 0.5f);
            RectTransform westRectTransform = _west_gameobject.GetComponent<RectTransform>();
            westRectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            westRectTransform.anchorMin = new Vector2(0.0f, 0.5f);
            westRectTransform.anchorMax = new Vector2(0.0f, 0.5f);
            westRectTransform.pivot = new Vector2(0.0f, 0.5f);
            RectTransform northRectTransform = _north_gameobject.GetComponent<RectTransform>();
            northRectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            northRectTransform.anchorMin = new Vector2(0.5f, 1.0f);
            northRectTransform.anchorMax = new Vector2(0.5f, 1.0f);
            northRectTransform.pivot = new Vector2(0.5f, 1.0f);
            RectTransform southRectTransform = _south_gameobject.GetComponent<RectTransform>();
            southRectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            southRectTransform.anchorMin = new Vector2(0.5f, 0.0f);
            southRectTransform.anchorMax = new Vector2(0.5f, 0.0f);
            southRectTransform.pivot = new Vector2(0.5f, 0.0f);
            RectTransform camera1RectTransform = _camera_1_gameobject.GetComponent<RectTransform>();
            camera1RectTransform.localPosition = new Vector3(-0.0095f, -0.007f, -0.0455f);
            camera1RectTransform.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
            camera1RectTransform.localScale = _widget_scale;
            camera1RectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            camera1RectTransform.anchorMax = Vector2.zero;
            camera1RectTransform.anchorMin = Vector2.zero;
            camera1RectTransform.pivot = new Vector2(0.5f, 0.5f);
            // This controller keeps a single camera element.
            Destroy(_camera_2_gameobject);
            RectTransform activeStateRectTransform = _active_state_gameobject.GetComponent<RectTransform>();
            activeStateRectTransform.localPosition = new Vector3(0.004f, 0.015f, -0.1125f);
            activeStateRectTransform.localRotation = Quaternion.Euler(93f, 0.0f, 0.0f);
            activeStateRectTransform.localScale = _widget_scale;
            activeStateRectTransform.sizeDelta = new Vector2(250.0f, 250.0f);
            activeStateRectTransform.anchorMax = Vector2.zero;
            activeStateRectTransform.anchorMin = Vector2.zero;
            activeStateRectTransform.pivot = new Vector2(0.5f, 0.5f);
            // The passive state takes the button panel's exact pose and stays hidden until
            // something activates it.
            RectTransform passiveStateRectTransform = _passive_state_gameobject.GetComponent<RectTransform>();
            passiveStateRectTransform.localPosition = new Vector3(0.011f, -0.0003f, -0.04f);
            passiveStateRectTransform.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
            passiveStateRectTransform.localScale = _widget_scale;
            passiveStateRectTransform.sizeDelta = new Vector2(250.0f, 250.0f);
            passiveStateRectTransform.anchorMax = Vector2.zero;
            passiveStateRectTransform.anchorMin = Vector2.zero;
            passiveStateRectTransform.pivot = new Vector2(0.5f, 0.5f);
            _passive_state_gameobject.SetActive(false);
            RectTransform menuRectTransform = _menu_gameobject.GetComponent<RectTransform>();
            menuRectTransform.localPosition = new Vector3(-0.0055f, 0.0f, -0.0565f);
            menuRectTransform.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
            menuRectTransform.localScale = _widget_scale;
            menuRectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            menuRectTransform.anchorMax = Vector2.zero;
            menuRectTransform.anchorMin = Vector2.zero;
            menuRectTransform.pivot = new Vector2(0.5f, 0.5f);
            RectTransform trackerPanelRectTransform = _tracker_panel_gameobject.GetComponent<RectTransform>();
            trackerPanelRectTransform.localPosition = new Vector3(0.0f, 0.065f, -0.038f);
            trackerPanelRectTransform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            // The negative x scale mirrors the tracker panel; the child's x scale of -1 below
            // mirrors it back, so the tracker position element ends with a net x scale of
            // +0.00025.
            trackerPanelRectTransform.localScale = new Vector3(-0.00025f, 0.00025f, 1.0f);
            trackerPanelRectTransform.sizeDelta = new Vector2(250.0f, 50.0f);
            trackerPanelRectTransform.anchorMax = Vector2.zero;
            trackerPanelRectTransform.anchorMin = Vector2.zero;
            trackerPanelRectTransform.pivot = new Vector2(0.5f, 0.5f);
            RectTransform trackerPositionRectTransform = _tracker_position_gameobject.GetComponent<RectTransform>();
            trackerPositionRectTransform.localPosition = Vector3.zero;
            trackerPositionRectTransform.localRotation = Quaternion.identity;
            trackerPositionRectTransform.localScale = new Vector3(-1, 1, 1);
            trackerPositionRectTransform.sizeDelta = new Vector2(250.0f, 50.0f);
            trackerPositionRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            trackerPositionRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            trackerPositionRectTransform.pivot = new Vector2(0.5f, 0.5f);
            RectTransform handednessRectTransform = _handedness_gameobject.GetComponent<RectTransform>();
            handednessRectTransform.localPosition = new Vector3(-0.00975f, -0.00825f, -0.125f);
            // Turned 80° about y, unlike the other elements, which are tilted about x.
            handednessRectTransform.localRotation = Quaternion.Euler(0.0f, 80.0f, 0.0f);
            handednessRectTransform.localScale = _widget_scale;
            handednessRectTransform.sizeDelta = new Vector2(100.0f, 100.0f);
            handednessRectTransform.anchorMax = Vector2.zero;
            handednessRectTransform.anchorMin = Vector2.zero;
            handednessRectTransform.pivot = new Vector2(0.5f, 0.5f);
            if (transform.parent != null) {
                // The capsule goes on the parent object rather than the widget; direction 2 lays
                // its 0.1-long axis along local z, with its centre 0.025 down and 0.03 back.
                _collider = transform.parent.gameObject.AddComponent<CapsuleCollider>();
                _collider.center = new Vector3(0.0f, -0.025f, -0.03f);
                _collider.radius = 0.005f;
                _collider.height = 0.1f;
                _collider.direction = 2;
                _collider.isTrigger = true;
            }
            _highlight_factor = 1.75f;
        }
    }
}
