/*
 * Builds and drives a VR volume menu from prefabs. The constructor instantiates a hidden menu, and
 * the Add methods create toggle buttons on the top panel, on the main panel, or under an existing
 * main-panel button. Each button press is routed through OnButtonTrigger to the callback
 * registered with that button. Enable binds the menu to an id and tracking transforms and shows
 * it. Buttons are later found by label to change their look or to show and hide rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valve.VR;

namespace Diva.Scene{
	public class VolumeMenuWidget<T>
	{
		/// <summary>
		/// Receives the pressing hand, the id from the last Enable call, and the object supplied
		/// when the button was added.
		/// </summary>
		public delegate void VolumeMenuButtonCallback(SteamVR_Input_Sources steam_vr_input_source, T id, System.Object parameters);

		/// <summary>
		/// Registration for one button. Its _active flips on each routed press that has a callback
		/// and is separate from the trigger's own toggle flag.
		/// </summary>
		public class ButtonParameters
		{
			public VolumeMenuButtonCallback _callback;
			public System.Object _parameters;
			public string _label;
			public bool _active;
		}

		private T _id;
		public bool _active_state = false;
		private GameObject _prefab;
		private GameObject _game_object;
		private VolumeMenuInstance _volume_menu_instance;

		/// <summary>
		/// Buttons made by AddButton and AddTopButton, matched by GameObject name (their label)
		/// when rows are shown or hidden.
		/// </summary>
		private List<GameObject> _parent_buttons;
		/// <summary>
		/// Every created trigger in creation order, so label lookups return the earliest match.
		/// </summary>
		private List<ToggableButtonTrigger> _button_triggers;

		private GameObject _button_prefab;

		/// <summary>
		/// Keys are the triggers this widget subscribed to; OnButtonTrigger ignores presses from
		/// any other sender.
		/// </summary>
		private Dictionary<ButtonTrigger, ButtonParameters> _button_callbacks = new Dictionary<ButtonTrigger, ButtonParameters>();

		private VolumeMenuTracker _volume_menu_tracker;

		private const float _black_screen_alpha = 0.85f;

		/// <summary>
		/// The menu GameObject is built once here from a Resources prefab and stays inactive until
		/// Enable.
		/// </summary>
		public VolumeMenuWidget() // add button behaviors
		{
			_prefab = Resources.Load("Diva/Scene/VR/Assets/Prefabs/Volume Menu/VolumeMenu", typeof(GameObject)) as GameObject;
			_game_object = UnityEngine.Object.Instantiate(_prefab);
			_volume_menu_instance = _game_object.GetComponent(typeof(VolumeMenuInstance)) as VolumeMenuInstance;

			_button_prefab = Resources.Load("Diva/Scene/VR/Assets/Prefabs/Volume Menu/ToggableButton", typeof(GameObject)) as GameObject;

			_parent_buttons = new List<GameObject>();

			_button_triggers = new List<ToggableButtonTrigger>();

			_game_object.SetActive(false);
		}

		/// <summary>
		/// Creates a toggle under the main panel and registers it as a row parent that
		/// AddChildButton can later find by its label.
		/// </summary>
		public void AddButton(Texture icon, string label, VolumeMenuButtonCallback c , System.Object parameters)
		{
			// callback with parameters
			GameObject new_button = UnityEngine.Object.Instantiate(_button_prefab);
			new_button.name = label;
			ToggableButtonTrigger new_button_trigger = new_button.GetComponent(typeof(ToggableButtonTrigger)) as ToggableButtonTrigger;
			new_button_trigger._label = label;
			new_button_trigger._volume_menu_instance = _volume_menu_instance;
			new_button_trigger._icon.texture = icon;
			new_button_trigger.OnButtonTrigger += OnButtonTrigger;

			_button_triggers.Add(new_button_trigger);

			new_button.transform.SetParent(_volume_menu_instance._parent_panel.transform);
			new_button.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			new_button.transform.localScale = 0.8f * Vector3.one;
			_parent_buttons.Add(new_button);

			var button_parameters = new ButtonParameters();
			button_parameters._callback = c;
			button_parameters._parameters = parameters;
			button_parameters._label = label;
			button_parameters._active = false;

			_button_callbacks.Add(new_button_trigger, button_parameters); // add the button to the registered callbacks
			
		}

		/// <summary>
		/// Same as AddButton but under the top panel. It is added to _parent_buttons, but
		/// AddChildButton searches only the main panel.
		/// </summary>
		public void AddTopButton(Texture icon, string label, VolumeMenuButtonCallback c, System.Object parameters)
		{
			// callback with parameters
			GameObject new_button = UnityEngine.Object.Instantiate(_button_prefab);
			new_button.name = label;
			ToggableButtonTrigger new_button_trigger = new_button.GetComponent(typeof(ToggableButtonTrigger)) as ToggableButtonTrigger;
			new_button_trigger._label = label;
			new_button_trigger._volume_menu_instance = _volume_menu_instance;
			new_button_trigger._icon.texture = icon;
			new_button_trigger.OnButtonTrigger += OnButtonTrigger;

			_button_triggers.Add(new_button_trigger);

			new_button.transform.SetParent(_volume_menu_instance._top_panel.transform);
			new_button.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			new_button.transform.localScale = 0.8f * Vector3.one;
			_parent_buttons.Add(new_button);

			var button_parameters = new ButtonParameters();
			button_parameters._callback = c;
			button_parameters._parameters = parameters;
			button_parameters._label = label;
			button_parameters._active = false;

			_button_callbacks.Add(new_button_trigger, button_parameters); // add the button to the registered callbacks
		}

		/// <summary>
		/// Creates a hidden button under the main-panel button named parent_label. It stays hidden
		/// until that parent's row is activated or toggled.
		/// </summary>
		public void AddChildButton(Texture icon, string label, string parent_label, VolumeMenuButtonCallback callback, System.Object parameters)
		{
			// callback with parameters and parent
			GameObject new_button = UnityEngine.Object.Instantiate(_button_prefab);
			new_button.name = label;
			ToggableButtonTrigger new_button_trigger = new_button.GetComponent<ToggableButtonTrigger>();
			new_button_trigger._label = label;
			new_button_trigger._volume_menu_instance = _volume_menu_instance;

			_button_triggers.Add(new_button_trigger);

			// Transform.Find checks only direct children of the main panel, by the GameObject name
			// that AddButton set to the label.
			Transform parent_transform = _volume_menu_instance._parent_panel.transform.Find(parent_label);
			if(parent_transform == null) {
				Debug.Log("Parent button not found.");
				return;
			}
			GameObject parent_button = parent_transform.gameObject;

			new_button_trigger._icon.texture = icon;
			new_button_trigger.OnButtonTrigger += OnButtonTrigger;

			// Rotation is set while the button has no parent. Because SetParent keeps the world
			// pose, the 180° turn holds in world space rather than relative to the parent.
			new_button.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			new_button.transform.SetParent(parent_button.transform);
			new_button.transform.localScale = 0.7f * Vector3.one;

			// childCount already includes this button, so each new child sits 0.75 lower. For
			// example, a childCount of 3 gives y = -0.75*3 + 1.25 = -1.
			new_button.transform.localPosition = new Vector3(-0.1f, -0.75f*parent_button.transform.childCount + 1.25f, 0f);

			new_button.SetActive(false);

			var button_parameters = new ButtonParameters();
			button_parameters._callback = callback;
			button_parameters._parameters = parameters;
			button_parameters._label = label;
			button_parameters._active = false;

			_button_callbacks.Add(new_button_trigger, button_parameters); // add the button to the registered callbacks
		}

		/// <summary>
		/// Subscribed to every added trigger. A registration with a null callback is left as it is,
		/// and its _active does not flip.
		/// </summary>
		private void OnButtonTrigger(SteamVR_Input_Sources steam_vr_input_source, Transform controller, ButtonTrigger b)
		{
			if (!_button_callbacks.ContainsKey(b)) return; // not in the list of callbacks, so not meant for us

			ButtonParameters button_parameters = _button_callbacks[b]; // otherwise, it must have a callback

			if (button_parameters._callback != null)
			{
				button_parameters._active = !button_parameters._active;
				button_parameters._callback(steam_vr_input_source, _id, button_parameters._parameters);
			}
		}

		/// <summary>
		/// The menu GameObject must carry a VolumeMenuTracker. The dim overlay fades to 0.85 alpha
		/// over 0.5 s, regardless of time scale.
		/// </summary>
		public void Enable(T id, Transform volume_transform, Transform controller_transform)
		{
			_id = id;
			_volume_menu_tracker = _game_object.GetComponent<VolumeMenuTracker>();
			_volume_menu_tracker._controller_transform = controller_transform;
			_volume_menu_tracker._volume_transform = volume_transform;
			_volume_menu_tracker._volume_parent = volume_transform.parent;
			_volume_menu_tracker.ActivateMenu();
			_volume_menu_instance._black_screen.CrossFadeAlpha(_black_screen_alpha, 0.5f, true);
			_game_object.SetActive(true);
		}

		/// <summary>
		/// Sets the look of the first trigger with this label, then shows or hides the row of the
		/// parent button with the same name. No callback runs.
		/// </summary>
		public void ImposeParentButtonState(string label, bool state)
		{
			for(int i = 0; i < _button_triggers.Count; ++i)
			{
				if (_button_triggers[i]._label == label)
				{
					if(!state) // deactivate
					{
						_button_triggers[i].Deactivate();
						DeactivateRow(label);
					}
					else // activate
					{
						_button_triggers[i].Activate();
						ActivateRow(label);
					}
					return;
				}
			}
			Debug.Log("Button Trigger '" + label + "' not found.");
		}

		public void ImposeChildButtonState(string label, bool state)
		{
			for (int i = 0; i < _button_triggers.Count; ++i)
			{
				if (_button_triggers[i]._label == label)
				{
					if (!state) // deactivate
					{
						_button_triggers[i].Deactivate();
					}
					else // activate
					{
						_button_triggers[i].Activate();
					}
					return;
				}
			}
			Debug.Log("Button Trigger '" + label + "' not found.");
		}

		/// <summary>
		/// Hiding the menu is left to the tracker. The GameObject's active flag, which IsEnabled
		/// reads, is not changed here.
		/// </summary>
		public void Disable()
		{
			_active_state = false;
			_volume_menu_tracker = _game_object.GetComponent<VolumeMenuTracker>();
			_volume_menu_tracker.DeactivateMenu();
			_volume_menu_instance._black_screen.CrossFadeAlpha(0f, 0.5f , true);
		}

		/// <summary>
		/// Resets every trigger's look and toggle flag. Rows and the _active values in
		/// _button_callbacks stay as they are.
		/// </summary>
		public void DisableAllButtons()
		{
			for(int i = 0; i < _button_triggers.Count; ++i)
			{
				_button_triggers[i].Deactivate();
			}
		}

		public void ActivateVolumeMenuButton(string button)
		{
			for(int i = 0; i < _button_triggers.Count; ++i)
			{
				if (_button_triggers[i]._label == button)
				{
					_button_triggers[i].Activate();
					return;
				}
			}
			Debug.Log("Button " + button + " not found");
		}

		public void DeactivateVolumeMenuButton(string button)
		{
			for (int i = 0; i < _button_triggers.Count; ++i)
			{
				if (_button_triggers[i]._label == button)
				{
					_button_triggers[i].Deactivate();
					return;
				}
			}
			Debug.Log("Button " + button + " not found");
		}

		public T GetCurrentVolume()
		{
			return _id;
		}

		public bool IsEnabled()
		{
			return _game_object.activeSelf;
		}

		/// <summary>
		/// Moves the given object into the context holder and resets its local pose and scale, so
		/// it sits at the holder's origin.
		/// </summary>
		public void SetContextMenu(GameObject game_object)
		{
			game_object.transform.SetParent(_volume_menu_instance._context_holder.transform);
			game_object.transform.localRotation = Quaternion.identity;
			game_object.transform.localPosition = Vector3.zero;
			game_object.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// The last parent with this name wins, because the search does not stop at a match. Only
		/// children that have their own children are flipped.
		/// </summary>
		public void ToggleRow(string row_name)
		{
			GameObject parent_button = null;
			for (int i = 0; i < _parent_buttons.Count; ++i)
			{
				if (_parent_buttons[i].name == row_name)
				{
					parent_button = _parent_buttons[i];
				}
			}
			if (parent_button == null)
			{
				Debug.Log("Button parent not found.");
				return;
			}
			for (int i = 0; i < parent_button.transform.childCount; ++i)
			{
				if (parent_button.transform.GetChild(i).childCount != 0)
				{
					parent_button.transform.GetChild(i).gameObject.SetActive(!parent_button.transform.GetChild(i).gameObject.activeSelf);
				}
			}
		}

		/// <summary>
		/// Uses the same lookup as ToggleRow and hides each child that has children of its own.
		/// </summary>
		public void DeactivateRow(string row_name)
		{
			GameObject parent_button = null;
			for (int i = 0; i < _parent_buttons.Count; ++i)
			{
				if (_parent_buttons[i].name == row_name)
				{
					parent_button = _parent_buttons[i];
				}
			}
			if (parent_button == null)
			{
				Debug.Log("Button parent not found.");
				return;
			}
			for (int i = 0; i < parent_button.transform.childCount; ++i)
			{
				if (parent_button.transform.GetChild(i).childCount != 0)
				{
					parent_button.transform.GetChild(i).gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Uses the same lookup as ToggleRow and shows each child that has children of its own.
		/// </summary>
		public void ActivateRow(string row_name)
		{
			GameObject parent_button = null;
			for (int i = 0; i < _parent_buttons.Count; ++i)
			{
				if (_parent_buttons[i].name == row_name)
				{
					parent_button = _parent_buttons[i];
				}
			}
			if (parent_button == null)
			{
				Debug.Log("Button parent not found.");
				return;
			}
			for (int i = 0; i < parent_button.transform.childCount; ++i)
			{
				if (parent_button.transform.GetChild(i).childCount != 0)
				{
					parent_button.transform.GetChild(i).gameObject.SetActive(true);
				}
			}
		}
	}
}
