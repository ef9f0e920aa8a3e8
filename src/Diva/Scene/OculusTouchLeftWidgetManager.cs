/*
 * Lays out the controller overlay widgets for the left Oculus Touch controller when the component
 * starts. It follows the same order of steps as the HTC Vive layout, but with its own poses. The
 * button panel, first camera, passive state panel and menu text share a 122.5-degree tilt about x,
 * and the button and passive panels again share one pose. Only one camera object is kept; the
 * second is destroyed. The passive panel is hidden, a trigger capsule is added to the parent when
 * one exists, and the highlight factor is set to 1.75.
 */
using UnityEngine;

namespace Diva.Scene
{
	public class OculusTouchLeftWidgetManager : ControllerWidgetManager
	{

		/// <summary>
		/// Runs once before the first frame update. Every widget object must be set and carry a
		/// RectTransform, or an exception stops the layout partway.
		/// </summary>
		private void Start()
		{
			var rect_transform_button_panel = _button_panel_gameobject.GetComponent<RectTransform>();
			rect_transform_button_panel.sizeDelta = new Vector2(350, 350);
			// Offset 0.011 to the left and tilted 122.5 degrees about x, steeper than the Vive's
			// 85.
			rect_transform_button_panel.localPosition = new Vector3(-0.011f, -0.0003f, -0.04f);
			rect_transform_button_panel.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
			rect_transform_button_panel.localScale = _widget_scale;

			// The centre and the four edge elements keep the same anchors, pivots and 100-unit
			// size as in the Vive layout; only the parent panel's pose differs.
			var rect_transform_centre = _centre_gameobject.GetComponent<RectTransform>();
			rect_transform_centre.sizeDelta = new Vector2(100, 100);
			rect_transform_centre.anchorMin = new Vector2(0.5f, 0.5f);
			rect_transform_centre.anchorMax = new Vector2(0.5f, 0.5f);
			rect_transform_centre.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_east = _east_gameobject.GetComponent<RectTransform>();
			rect_transform_east.sizeDelta = new Vector2(100, 100);
			rect_transform_east.anchorMin = new Vector2(1.0f, 0.5f);
			rect_transform_east.anchorMax = new Vector2(1.0f, 0.5f);
			rect_transform_east.pivot = new Vector2(1.0f, 0.5f);

			var rect_transform_west = _west_gameobject.GetComponent<RectTransform>();
			rect_transform_west.sizeDelta = new Vector2(100, 100);
			rect_transform_west.anchorMin = new Vector2(0.0f, 0.5f);
			rect_transform_west.anchorMax = new Vector2(0.0f, 0.5f);
			rect_transform_west.pivot = new Vector2(0.0f, 0.5f);

			var rect_transform_north = _north_gameobject.GetComponent<RectTransform>();
			rect_transform_north.sizeDelta = new Vector2(100, 100);
			rect_transform_north.anchorMin = new Vector2(0.5f, 1.0f);
			rect_transform_north.anchorMax = new Vector2(0.5f, 1.0f);
			rect_transform_north.pivot = new Vector2(0.5f, 1.0f);

			var rect_transform_south = _south_gameobject.GetComponent<RectTransform>();
			rect_transform_south.sizeDelta = new Vector2(100, 100);
			rect_transform_south.anchorMin = new Vector2(0.5f, 0.0f);
			rect_transform_south.anchorMax = new Vector2(0.5f, 0.0f);
			rect_transform_south.pivot = new Vector2(0.5f, 0.0f);

			var rect_transform_camera_1 = _camera_1_gameobject.GetComponent<RectTransform>();
			// The single camera object is 100 units square rather than the Vive's 80, and it
			// shares the button panel's tilt.
			rect_transform_camera_1.localPosition = new Vector3(0.0095f, -0.007f, -0.0455f);
			rect_transform_camera_1.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
			rect_transform_camera_1.localScale = _widget_scale;
			rect_transform_camera_1.sizeDelta = new Vector2(100, 100);
			rect_transform_camera_1.anchorMax = Vector2.zero;
			rect_transform_camera_1.anchorMin = Vector2.zero;
			rect_transform_camera_1.pivot = new Vector2(0.5f, 0.5f);

			// Object.Destroy removes the second camera object at the end of the current frame.
			// After that, Unity compares the field equal to null, so later code must not expect
			// it.
			Object.Destroy(_camera_2_gameobject);

			var rect_transform_active_state = _active_state_gameobject.GetComponent<RectTransform>();
			// The active state panel is raised 0.015 and tilted 93 degrees, past upright, unlike
			// the Vive's 84.
			rect_transform_active_state.localPosition = new Vector3(-0.004f, 0.015f, -0.1125f);
			rect_transform_active_state.localRotation = Quaternion.Euler(93.0f, 0.0f, 0.0f);
			rect_transform_active_state.localScale = _widget_scale;
			rect_transform_active_state.sizeDelta = new Vector2(250, 250);
			rect_transform_active_state.anchorMax = Vector2.zero;
			rect_transform_active_state.anchorMin = Vector2.zero;
			rect_transform_active_state.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_passive_state = _passive_state_gameobject.GetComponent<RectTransform>();

			// Same local position and rotation as the button panel, so when shown it takes that
			// panel's place.
			rect_transform_passive_state.localPosition = new Vector3(-0.011f, -0.0003f, -0.04f);
			rect_transform_passive_state.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
			rect_transform_passive_state.localScale = _widget_scale;
			rect_transform_passive_state.sizeDelta = new Vector2(250, 250);

			rect_transform_passive_state.anchorMax = Vector2.zero;
			rect_transform_passive_state.anchorMin = Vector2.zero;
			rect_transform_passive_state.pivot = new Vector2(0.5f, 0.5f);

			// this will be displayed for the first time when connection is lost
			_passive_state_gameobject.SetActive(false);

			var rect_transform_menu_text = _menu_gameobject.GetComponent<RectTransform>();
			// Menu text sits slightly behind and to the right of the button panel, with the same
			// 122.5-degree tilt.
			rect_transform_menu_text.localPosition = new Vector3(0.0055f, 0.0f, -0.0565f);
			rect_transform_menu_text.localRotation = Quaternion.Euler(122.5f, 0.0f, 0.0f);
			rect_transform_menu_text.localScale = _widget_scale;
			rect_transform_menu_text.sizeDelta = new Vector2(100, 100);
			rect_transform_menu_text.anchorMax = Vector2.zero;
			rect_transform_menu_text.anchorMin = Vector2.zero;
			rect_transform_menu_text.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_tracker_panel = _tracker_panel_gameobject.GetComponent<RectTransform>();
			// Tracker panel raised 0.065 and set back 0.038, keeping the mirrored 0.00025 scale
			// used in the Vive layout.
			rect_transform_tracker_panel.localPosition = new Vector3(0.0f, 0.065f, -0.038f);
			rect_transform_tracker_panel.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
			rect_transform_tracker_panel.localScale = new Vector3(-0.00025f, 0.00025f, 1f);
			rect_transform_tracker_panel.sizeDelta = new Vector2(250, 50);
			rect_transform_tracker_panel.anchorMax = Vector2.zero;
			rect_transform_tracker_panel.anchorMin = Vector2.zero;
			rect_transform_tracker_panel.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_tracker_position = _tracker_position_gameobject.GetComponent<RectTransform>();
			rect_transform_tracker_position.localPosition = Vector3.zero;
			rect_transform_tracker_position.localRotation = Quaternion.identity;
			// As in the Vive layout, the tracker position object negates x and is centred with
			// identity rotation.
			rect_transform_tracker_position.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			rect_transform_tracker_position.sizeDelta = new Vector2(250, 50);
			rect_transform_tracker_position.anchorMax = new Vector2(0.5f, 0.5f);
			rect_transform_tracker_position.anchorMin = new Vector2(0.5f, 0.5f);
			rect_transform_tracker_position.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_handedness = _handedness_gameobject.GetComponent<RectTransform>();
			rect_transform_handedness.localPosition = new Vector3(0.00975f, -0.00825f, -0.125f);
			// The handedness object turns -80 degrees about y instead of tilting about x, so it
			// faces sideways off the controller.
			rect_transform_handedness.localRotation = Quaternion.Euler(0.0f, -80.0f, 0.0f);
			rect_transform_handedness.localScale = _widget_scale;
			rect_transform_handedness.sizeDelta = new Vector2(100, 100);
			rect_transform_handedness.anchorMax = Vector2.zero;
			rect_transform_handedness.anchorMin = Vector2.zero;
			rect_transform_handedness.pivot = new Vector2(0.5f, 0.5f);

			// Same parent-only trigger capsule as the Vive layout, with its centre moved 0.025
			// down and 0.03 back; radius, height and axis are unchanged.
			if (transform.parent != null)
			{
				_collider = transform.parent.gameObject.AddComponent<CapsuleCollider>();
				_collider.center = new Vector3(0, -0.025f, -0.03f);
				_collider.radius = 0.005f;
				_collider.height = 0.1f;
				_collider.direction = 2; // z axis
				_collider.isTrigger = true;
			}

			// Higher than the Vive layout's 1.5.
			_highlight_factor = 1.75f;
		}
	}
}
