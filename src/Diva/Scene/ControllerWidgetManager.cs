/*
 * Builds and drives the world-space UI attached to a controller: a button panel with a centre text
 * and four directional icons, plus separate canvases for two camera icons, active and passive
 * state icons, a menu icon, tracker text and a handedness icon. Awake creates every object and
 * component in code, then gathers all canvases under this object so their sorting order can later
 * be changed together. Callers fill icons and text through SetIcon, ClearIcons and the text
 * setters, and toggle visibility through SetMaster and the passive-callback pair. HighlightIcon
 * and UnhighlightIcon enlarge one directional icon at a time, sharing a stored original size and a
 * highlight flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene
{
	public class ControllerWidgetManager : MonoBehaviour
	{
		/// <summary>
		/// Public and serialized, but Awake replaces whatever is assigned here with a newly built
		/// panel, as it also does for _tracker_panel_gameobject.
		/// </summary>
		[Header("Button Panel")]
		public GameObject _button_panel_gameobject;
		/// <summary>
		/// Children of the button panel, so activating or hiding the panel shows or hides the
		/// centre text and all four directional icons together.
		/// </summary>
		protected GameObject _centre_gameobject;
		protected GameObject _east_gameobject;
		protected GameObject _west_gameobject;
		protected GameObject _north_gameobject;
		protected GameObject _south_gameobject;

		/// <summary>
		/// Components kept from Awake so the setters write to them directly instead of searching
		/// the hierarchy.
		/// </summary>
		private Text _centre_text;
		private RawImage _east_icon;
		private RawImage _west_icon;
		private RawImage _north_icon;
		private RawImage _south_icon;

		protected Vector3 _widget_scale = new Vector3(0.0001f, 0.0001f, 1.0f);
		/// <summary>
		/// Multiplier used by HighlightIcon: a 100 by 60 icon becomes 175 by 105.
		/// </summary>
		protected float _highlight_factor = 1.75f;

		[Header("Active State Icon")]
		protected GameObject _active_state_gameobject;
		/// <summary>
		/// Public, but Awake overwrites it with the RawImage it creates; the same holds for
		/// _passive_state_icon and _menu_icon.
		/// </summary>
		public RawImage _active_state_icon;

		[Header("Passive State Icon")]
		protected GameObject _passive_state_gameobject;
		public RawImage _passive_state_icon;

		[Header("Menu Icon")]
		protected GameObject _menu_gameobject;
		public RawImage _menu_icon;

		[Header("Camera Icon")]
		protected GameObject _camera_1_gameobject;
		protected GameObject _camera_2_gameobject;
		private RawImage _camera_1_icon;
		private RawImage _camera_2_icon;

		[Header("Handedness Icon")]
		protected GameObject _handedness_gameobject;
		/// <summary>
		/// Created without a texture; only SetIcon with ControllerIcon.Hand gives it one, and
		/// ClearIcons leaves it unchanged.
		/// </summary>
		private RawImage _handedness_icon;

		[Header("Tracker Panel")]
		public GameObject _tracker_panel_gameobject;
		protected GameObject _tracker_position_gameobject;
		protected GameObject _tracker_intensity_gameobject;

		/// <summary>
		/// Written only by SetTrackerText; SetMaster hides this text's object, not the whole
		/// tracker panel.
		/// </summary>
		protected Text _tracker_position_text;

		[Header("Collider")]
		public CapsuleCollider _collider;

		/// <summary>
		/// Snapshot of the canvases under this object taken at the end of Awake; a canvas added
		/// later is not reached by SetSortingOrder.
		/// </summary>
		private Canvas[] _canvases;

		/// <summary>
		/// Recorded by HighlightIcon from the icon being enlarged, then restored to all four
		/// directional icons by UnhighlightIcon.
		/// </summary>
		private Vector2 _original_button_icon_size;
		private Vector2 _original_camera_icon_size;
		private Vector2 _original_menu_icon_size;

		/// <summary>
		/// True while a directional icon is enlarged; it blocks a second highlight so the stored
		/// original size is not overwritten with an already enlarged size.
		/// </summary>
		private bool _icon_highlighted = false;
		/// <summary>
		/// Holds the last SetMaster argument for IsMaster; false until SetMaster(true) is called.
		/// </summary>
		private bool _is_master = false;

		private void Awake()
		{
			// Fill in game objects when ControllerWidgetManager is awaken.

			// Button Panel
			_button_panel_gameobject = new GameObject("Button Panel");
			_button_panel_gameobject.transform.SetParent(transform);
			// Each widget group gets its own world-space canvas so it sits in 3D space on the
			// controller and can be shown or hidden on its own; the GraphicRaycaster lets the
			// canvas receive UI raycasts.
			Canvas _button_panel_canvas = _button_panel_gameobject.AddComponent<Canvas>();
			_button_panel_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _button_panel_scaler = _button_panel_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _button_panel_raycaster = _button_panel_gameobject.AddComponent<GraphicRaycaster>();

			// Centre.
			_centre_gameobject = new GameObject("Centre");
			_centre_gameobject.transform.SetParent(_button_panel_gameobject.transform);
			// Starts empty at size 70 with best fit on, the same values SetCentreText restores on
			// every call.
			_centre_text = _centre_gameobject.AddComponent<Text>();
			_centre_text.text = "";
			_centre_text.fontSize = 70;
			_centre_text.resizeTextForBestFit = true;
			_centre_text.fontStyle = FontStyle.Bold;
			_centre_text.alignment = TextAnchor.MiddleCenter;
			// Loads Unity's built-in Arial font, so no font asset has to be assigned.
			_centre_text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;

			// East.
			_east_gameobject = new GameObject("East");
			_east_gameobject.transform.SetParent(_button_panel_gameobject.transform);
			_east_icon = _east_gameobject.AddComponent<RawImage>();
			// Directional icons start with the "empty" icon from the cache until a caller sets
			// them.
			_east_icon.texture = Interface.IconCache.GetIcon("empty");
			// West.
			_west_gameobject = new GameObject("West");
			_west_gameobject.transform.SetParent(_button_panel_gameobject.transform);
			_west_icon = _west_gameobject.AddComponent<RawImage>();
			_west_icon.texture = Interface.IconCache.GetIcon("empty");
			// North.
			_north_gameobject = new GameObject("North");
			_north_gameobject.transform.SetParent(_button_panel_gameobject.transform);
			_north_icon = _north_gameobject.AddComponent<RawImage>();
			_north_icon.texture = Interface.IconCache.GetIcon("empty");
			// South.
			_south_gameobject = new GameObject("South");
			_south_gameobject.transform.SetParent(_button_panel_gameobject.transform);
			_south_icon = _south_gameobject.AddComponent<RawImage>();
			_south_icon.texture = Interface.IconCache.GetIcon("empty");

			// Camera Icon.
			_camera_1_gameobject = new GameObject("Camera 1");
			_camera_1_gameobject.transform.SetParent(transform);
			Canvas _camera_1_canvas = _camera_1_gameobject.AddComponent<Canvas>();
			_camera_1_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _camera_1_scaler = _camera_1_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _camera_1_raycaster = _camera_1_gameobject.AddComponent<GraphicRaycaster>();
			_camera_1_icon = _camera_1_gameobject.AddComponent<RawImage>();
			_camera_1_icon.texture = Interface.IconCache.GetIcon("camera");

			_camera_2_gameobject = new GameObject("Camera 2");
			_camera_2_gameobject.transform.SetParent(transform);
			Canvas _camera_2_canvas = _camera_2_gameobject.AddComponent<Canvas>();
			_camera_2_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _camera_2_scaler = _camera_2_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _camera_2_raycaster = _camera_2_gameobject.AddComponent<GraphicRaycaster>();
			_camera_2_icon = _camera_2_gameobject.AddComponent<RawImage>();
			_camera_2_icon.texture = Interface.IconCache.GetIcon("camera");

			//Current State
			_active_state_gameobject = new GameObject("Active State");
			_active_state_gameobject.transform.SetParent(transform);
			Canvas _active_state_canvas = _active_state_gameobject.AddComponent<Canvas>();
			_active_state_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _active_state_scaler = _active_state_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _active_state_raycaster = _active_state_gameobject.AddComponent<GraphicRaycaster>();
			// Assigned here, so any RawImage set on the public field beforehand is discarded.
			_active_state_icon = _active_state_gameobject.AddComponent<RawImage>();
			_active_state_icon.texture = Interface.IconCache.GetIcon("empty");

			//Passive State
			_passive_state_gameobject = new GameObject("Passive State");
			_passive_state_gameobject.transform.SetParent(transform);
			Canvas _passive_state_canvas = _passive_state_gameobject.AddComponent<Canvas>();
			_passive_state_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _passive_state_scaler = _passive_state_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _passive_state_raycaster = _passive_state_gameobject.AddComponent<GraphicRaycaster>();
			_passive_state_icon = _passive_state_gameobject.AddComponent<RawImage>();
			// Awake leaves this object active; within this class only SetPassiveCallback and
			// UnsetPassiveCallback change whether it is shown.
			_passive_state_icon.texture = Interface.IconCache.GetIcon("empty");

			// Menu Icon.
			_menu_gameobject = new GameObject("Menu");
			_menu_gameobject.transform.SetParent(transform);
			Canvas _menu_canvas = _menu_gameobject.AddComponent<Canvas>();
			_menu_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _menu_scaler = _menu_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _menu_raycaster = _menu_gameobject.AddComponent<GraphicRaycaster>();
			_menu_icon = _menu_gameobject.AddComponent<RawImage>();
			_menu_icon.texture = Interface.IconCache.GetIcon("summary");

			// Tracker Panel
			_tracker_panel_gameobject = new GameObject("Tracker");
			_tracker_panel_gameobject.transform.SetParent(transform);
			Canvas _tracker_panel_canvas = _tracker_panel_gameobject.AddComponent<Canvas>();
			_tracker_panel_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _tracker_panel_scaler = _tracker_panel_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _tracker_panel_raycaster = _tracker_panel_gameobject.AddComponent<GraphicRaycaster>();

			// The text sits on its own child, so SetMaster can hide it while the tracker canvas
			// itself stays active.
			_tracker_position_gameobject = new GameObject("Position");
			_tracker_position_gameobject.transform.SetParent(_tracker_panel_gameobject.transform);
			_tracker_position_text = _tracker_position_gameobject.AddComponent<Text>();
			_tracker_position_text.text = "";
			_tracker_position_text.fontSize = 30;
			_tracker_position_text.fontStyle = FontStyle.Bold;
			_tracker_position_text.alignment = TextAnchor.MiddleCenter;
			_tracker_position_text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;

			// Right Hand Icon.
			_handedness_gameobject = new GameObject("Hand");
			_handedness_gameobject.transform.SetParent(transform);
			Canvas _handedness_canvas = _handedness_gameobject.AddComponent<Canvas>();
			_handedness_canvas.renderMode = RenderMode.WorldSpace;
			CanvasScaler _handedness_scaler = _handedness_gameobject.AddComponent<CanvasScaler>();
			GraphicRaycaster _handedness_raycaster = _handedness_gameobject.AddComponent<GraphicRaycaster>();
			_handedness_icon = _handedness_gameobject.AddComponent<RawImage>();

			// Set canvas layer default at 2, sorting order is either static or local.
			_canvases = GetComponentsInChildren<Canvas>();

			// Sorting order 2 goes to every canvas found, the button panel's and each icon's
			// alike; SetSortingOrder later changes them all at once.
			for (int i = 0; i < _canvases.Length; i++)
			{
				_canvases[i].sortingOrder = 2;
			}
		}

		// Used by SampleRuler and ViewManipulator, to set respective icons on controller.
		// Check EventManager description on what happens when hand is close to head.
		public void SetIcon(ControllerIcon controller_icon, Texture2D icon, Color color)
		{
			// A value without a case below leaves every icon unchanged and only writes the log
			// message.
			switch (controller_icon)
			{
				case ControllerIcon.East:
					_east_icon.texture = icon;
					_east_icon.color = color;
					break;
				case ControllerIcon.West:
					_west_icon.texture = icon;
					_west_icon.color = color;
					break;
				case ControllerIcon.North:
					_north_icon.texture = icon;
					_north_icon.color = color;
					break;
				case ControllerIcon.South:
					_south_icon.texture = icon;
					_south_icon.color = color;
					break;
				case ControllerIcon.State:
					_active_state_icon.texture = icon;
					_active_state_icon.color = color;
					break;
				case ControllerIcon.Hand: // Unused by ViewManipulator and SampleRuler.
					_handedness_icon.texture = icon;
					_handedness_icon.color = color;
					break;
				default:
					Debug.Log("ControllerIcon cannot be changed");
					break;
			}
		}

		// Used by SampleRuler and ViewManipulator, clears all icons and centre text on ControllerWidgetManager's canvases.
		public void ClearIcons()
		{
			// Color.clear makes each icon fully transparent as well as blank.
			SetIcon(ControllerIcon.East, Interface.IconCache.GetIcon("empty"), Color.clear);
			SetIcon(ControllerIcon.West, Interface.IconCache.GetIcon("empty"), Color.clear);
			SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("empty"), Color.clear);
			SetIcon(ControllerIcon.South, Interface.IconCache.GetIcon("empty"), Color.clear);
			SetIcon(ControllerIcon.State, Interface.IconCache.GetIcon("empty"), Color.clear);
			// SetCentreText also restores font size 70 and best fit.
			SetCentreText("");
		}

		// Used by EventManager, SampleRuler and ViewManipulator, sets text on tracker.
		public void SetTrackerText(string tracker_text)
		{
			_tracker_position_text.text = tracker_text;
		}

		// Used by EventManager, sets large text on centre.
		public void SetCentreText(string centre_text)
		{
			// Size and best fit are reset on every call, so SetCentreSize or
			// SetResizeTextForBestFit must be called after this, not before, for their values to
			// stick.
			_centre_text.text = centre_text;
			_centre_text.fontSize = 70;
			_centre_text.resizeTextForBestFit = true;
		}

		// Sets size of text on text component, ResizeTextForBestFit used occasionally to adjust accordingly.
		public void SetCentreSize(int size)
		{
			// With best fit on, Text picks its own size and ignores fontSize, so this shows only
			// after SetResizeTextForBestFit(false).
			_centre_text.fontSize = size;
		}

		// Sets rendering for best fit.
		public void SetResizeTextForBestFit(bool status)
		{
			_centre_text.resizeTextForBestFit = status;
		}

		// Static sorting order (penetration) can be changed.
		public void SetSortingOrder(int layer)
		{
			for (int i = 0; i < _canvases.Length; i++)
			{
				// Skips canvases destroyed since Awake, which Unity's overloaded null comparison
				// reports as null.
				if (_canvases[i] != null)
				{
					_canvases[i].sortingOrder = layer;
				}
			}
		}

		// Used by EventManager.
		// When hand is away from view, controller will no longer be the master. Interface states are changed accordingly and interaction is disabled.
		// When hand is close to head, controller will be called by other components like ViewManipulator to set the interface states accordingly.
		// Canvases are unused but disabled too.
		public void SetMaster(bool active)
		{
			// Only the flag and visibility change; icon textures and text are kept, so
			// reactivating shows the last values set.
			_is_master = active;
			_button_panel_gameobject.SetActive(active);
			_menu_gameobject.SetActive(active);
			_camera_1_gameobject.SetActive(active);
			// Checked for null before use, unlike the other objects toggled here.
			if (_camera_2_gameobject != null)
				_camera_2_gameobject.SetActive(active);

			// Hides the tracker text rather than its panel; the passive-state and handedness
			// objects are not touched here.
			_tracker_position_gameobject.SetActive(active);
			_active_state_gameobject.SetActive(active);
		}

		// Used  by other components.
		// Gets whether controller is master/has focus.
		public bool IsMaster()
		{
			return _is_master;
		}

		// Used by VDT_ProjectionManager.
		// Used when past state needs to be accounted for.
		public void SetPassiveCallback(Texture2D icon, Color color)
		{
			// Swaps the button panel and active icon for the passive icon, whatever the master
			// flag holds.
			_button_panel_gameobject.SetActive(false);
			_active_state_gameobject.SetActive(false);
			_passive_state_gameobject.SetActive(true);

			_passive_state_icon.texture = icon;
			_passive_state_icon.color = color;
		}

		// Used by VDT_ProjectionManager.
		// Used when to reverse previous past state, now back to present.
		public void UnsetPassiveCallback()
		{
			// Shows the panel and active icon again even if SetMaster(false) had hidden them.
			_button_panel_gameobject.SetActive(true);
			_active_state_gameobject.SetActive(true);
			_passive_state_gameobject.SetActive(false);

			// Clears the texture; the color from the last SetPassiveCallback stays on the
			// component.
			_passive_state_icon.texture = null as Texture2D;
		}

		// Enlarges the given button icon, unless one is already highlighted.
		public void HighlightIcon(ControllerIcon controller_icon)
		{
			// State is excluded here, and any value other than the four directions matches no case
			// below, so nothing is enlarged and the flag stays false.
			if (_icon_highlighted == false && controller_icon != ControllerIcon.State)
			{
				switch (controller_icon)
				{
					case ControllerIcon.North:
						// Stores this icon's current size before scaling it, e.g. 100 by 100
						// becomes 175 by 175.
						_original_button_icon_size = _north_gameobject.GetComponent<RectTransform>().sizeDelta;
						_north_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size * _highlight_factor;
						_icon_highlighted = true;
						break;
					case ControllerIcon.South:
						_original_button_icon_size = _south_gameobject.GetComponent<RectTransform>().sizeDelta;
						_south_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size * _highlight_factor;
						_icon_highlighted = true;
						break;
					case ControllerIcon.East:
						_original_button_icon_size = _east_gameobject.GetComponent<RectTransform>().sizeDelta;
						_east_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size * _highlight_factor;
						_icon_highlighted = true;
						break;
					case ControllerIcon.West:
						_original_button_icon_size = _west_gameobject.GetComponent<RectTransform>().sizeDelta;
						_west_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size * _highlight_factor;
						_icon_highlighted = true;
						break;
				}
			}
		}

		// Used by EventManager to unhighlight centre.
		public void UnhighlightIcon()
		{
			_icon_highlighted = false;

			// All four icons get the one stored size, so they are assumed to share a size; before
			// any highlight the stored value is (0, 0).
			_north_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size;
			_south_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size;
			_east_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size;
			_west_gameobject.GetComponent<RectTransform>().sizeDelta = _original_button_icon_size;
		}

	}
}
