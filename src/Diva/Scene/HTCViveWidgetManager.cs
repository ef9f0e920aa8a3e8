/*
 * Lays out the controller overlay widgets for the HTC Vive when the component starts, working on
 * objects and a scale inherited from ControllerWidgetManager. Start first sizes and tilts the
 * button panel, then uses anchors to place the centre, east, west, north and south elements at its
 * middle and edges. It then gives fixed local poses to the two camera objects, the active and
 * passive state panels, the menu text, the tracker panel and its position object, and the
 * handedness object. The passive panel is hidden at once. Finally, when the object has a parent, a
 * thin trigger capsule is added to that parent, and the highlight factor is set to 1.5.
 */
using UnityEngine;

namespace Diva.Scene
{
	public class HTCViveWidgetManager : ControllerWidgetManager
	{

		/// <summary>
		/// Unity calls Start once before the first frame update. Each
		/// GetComponent&lt;RectTransform&gt; here assumes the object is set and carries a
		/// RectTransform; otherwise an exception stops the layout partway.
		/// </summary>
		private void Start()
		{
			var rect_transform_button_panel = _button_panel_gameobject.GetComponent<RectTransform>();
			// Sized 350 by 350 in canvas units; _widget_scale then sets how large those units
			// appear in the scene.
			rect_transform_button_panel.sizeDelta = new Vector2(350, 350);
			rect_transform_button_panel.localPosition = new Vector3(0.0f, 0.01f, -0.05f);
			// The 85-degree tilt about x lays the panel nearly flat along the controller. The
			// passive state panel below gets this same position and rotation.
			rect_transform_button_panel.localRotation = Quaternion.Euler(85.0f, 0.0f, 0.0f);
			rect_transform_button_panel.localScale = _widget_scale;

			var rect_transform_centre = _centre_gameobject.GetComponent<RectTransform>();
			// Anchors and pivot at (0.5, 0.5) pin the 100-unit centre element to the middle of the
			// panel.
			rect_transform_centre.sizeDelta = new Vector2(100, 100);
			rect_transform_centre.anchorMin = new Vector2(0.5f, 0.5f);
			rect_transform_centre.anchorMax = new Vector2(0.5f, 0.5f);
			rect_transform_centre.pivot = new Vector2(0.5f, 0.5f);

			// Anchor and pivot at (1, 0.5) place the east element against the right edge, centred
			// vertically. West, north and south mirror this with (0, 0.5), (0.5, 1) and (0.5, 0).
			// With a zero anchored position, east spans 250 to 350 across the 350-unit width while
			// the centre spans 125 to 225.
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

			// The two camera objects sit 0.04 apart on x (-0.02 and 0.02) at the same height and
			// depth, with opposite 30-degree tilts about x and an 80-unit square each.
			var rect_transform_camera_1 = _camera_1_gameobject.GetComponent<RectTransform>();
			rect_transform_camera_1.localPosition = new Vector3(-0.02f, -0.0165f, -0.087f);
			rect_transform_camera_1.localRotation = Quaternion.Euler(30.0f, 270.0f, 5.0f);
			rect_transform_camera_1.localScale = _widget_scale;
			rect_transform_camera_1.sizeDelta = new Vector2(80, 80);
			rect_transform_camera_1.anchorMax = Vector2.zero;
			rect_transform_camera_1.anchorMin = Vector2.zero;
			rect_transform_camera_1.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_camera_2 = _camera_2_gameobject.GetComponent<RectTransform>();
			rect_transform_camera_2.localPosition = new Vector3(0.02f, -0.0165f, -0.087f);
			rect_transform_camera_2.localRotation = Quaternion.Euler(-30.0f, 270.0f, 5.0f);
			rect_transform_camera_2.localScale = _widget_scale;
			rect_transform_camera_2.sizeDelta = new Vector2(80, 80);
			rect_transform_camera_2.anchorMax = Vector2.zero;
			rect_transform_camera_2.anchorMin = Vector2.zero;
			rect_transform_camera_2.pivot = new Vector2(0.5f, 0.5f);

			// The active state panel sits behind the button panel at z -0.1125, tilted one degree
			// less at 84.
			var rect_transform_active_state = _active_state_gameobject.GetComponent<RectTransform>();
			rect_transform_active_state.localPosition = new Vector3(0.0f, 0.002f, -0.1125f);
			rect_transform_active_state.localRotation = Quaternion.Euler(84.0f, 0.0f, 0.0f);
			rect_transform_active_state.localScale = _widget_scale;
			rect_transform_active_state.sizeDelta = new Vector2(250, 250);
			rect_transform_active_state.anchorMax = Vector2.zero;
			rect_transform_active_state.anchorMin = Vector2.zero;
			rect_transform_active_state.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_passive_state = _passive_state_gameobject.GetComponent<RectTransform>();

			// Same local position and rotation as the button panel, so when shown it takes that
			// panel's place.
			rect_transform_passive_state.localPosition = new Vector3(0.0f, 0.01f, -0.05f);
			rect_transform_passive_state.localRotation = Quaternion.Euler(85.0f, 0.0f, 0.0f);
			rect_transform_passive_state.localScale = _widget_scale;
			rect_transform_passive_state.sizeDelta = new Vector2(250, 250);

			rect_transform_passive_state.anchorMax = Vector2.zero;
			rect_transform_passive_state.anchorMin = Vector2.zero;
			rect_transform_passive_state.pivot = new Vector2(0.5f, 0.5f);

			// this will be displayed for the first time when connection is lost
			_passive_state_gameobject.SetActive(false);

			var rect_transform_menu_text = _menu_gameobject.GetComponent<RectTransform>();
			rect_transform_menu_text.localPosition = new Vector3(0.0f, 0.01f, -0.02f);
			rect_transform_menu_text.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
			rect_transform_menu_text.localScale = _widget_scale;
			rect_transform_menu_text.sizeDelta = new Vector2(80, 80);
			rect_transform_menu_text.anchorMax = Vector2.zero;
			rect_transform_menu_text.anchorMin = Vector2.zero;
			rect_transform_menu_text.pivot = new Vector2(0.5f, 0.5f);

			// Uses a fixed 0.00025 scale instead of _widget_scale, with x negated to mirror the
			// panel horizontally.
			var rect_transform_tracker_panel = _tracker_panel_gameobject.GetComponent<RectTransform>();
			rect_transform_tracker_panel.localPosition = new Vector3(0.0f, 0.006f, 0.0f);
			rect_transform_tracker_panel.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
			rect_transform_tracker_panel.localScale = new Vector3(-0.00025f, 0.00025f, 1f);
			rect_transform_tracker_panel.sizeDelta = new Vector2(250, 50);
			rect_transform_tracker_panel.anchorMax = Vector2.zero;
			rect_transform_tracker_panel.anchorMin = Vector2.zero;
			rect_transform_tracker_panel.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_tracker_position = _tracker_position_gameobject.GetComponent<RectTransform>();
			rect_transform_tracker_position.localPosition = Vector3.zero;
			rect_transform_tracker_position.localRotation = Quaternion.identity;
			// The tracker position object also negates x. It is centred on its parent with
			// identity rotation and middle anchors and pivot.
			rect_transform_tracker_position.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			rect_transform_tracker_position.sizeDelta = new Vector2(250, 50);
			rect_transform_tracker_position.anchorMax = new Vector2(0.5f, 0.5f);
			rect_transform_tracker_position.anchorMin = new Vector2(0.5f, 0.5f);
			rect_transform_tracker_position.pivot = new Vector2(0.5f, 0.5f);

			var rect_transform_handedness = _handedness_gameobject.GetComponent<RectTransform>();
			// The handedness object is placed furthest back of all these widgets, at z -0.165.
			rect_transform_handedness.localPosition = new Vector3(0.0f, -0.0035f, -0.165f);
			rect_transform_handedness.localRotation = Quaternion.Euler(83.0f, 0.0f, 0.0f);
			rect_transform_handedness.localScale = _widget_scale;
			rect_transform_handedness.sizeDelta = new Vector2(100, 100);
			rect_transform_handedness.anchorMax = Vector2.zero;
			rect_transform_handedness.anchorMin = Vector2.zero;
			rect_transform_handedness.pivot = new Vector2(0.5f, 0.5f);

			// The collider goes on the parent object, not on this one, and only when a parent
			// exists; with no parent, _collider is left unchanged.
			if (transform.parent != null)
			{
				_collider = transform.parent.gameObject.AddComponent<CapsuleCollider>();

				// A capsule along z with height 0.1 and radius 0.005: 0.1 long and 0.01 across,
				// centred 0.005 forward.
				_collider.center = new Vector3(0.0f, 0.0f, 0.005f);
				_collider.radius = 0.005f;
				_collider.height = 0.1f;
				_collider.direction = 2; // z axis
				// As a trigger it reports overlaps without physically pushing other bodies.
				_collider.isTrigger = true;
			}

			// Vive value of the highlight factor; the left Oculus Touch layout uses 1.75.
			_highlight_factor = 1.5f;
		}
	}
}
