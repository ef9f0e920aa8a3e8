/*
 * Relays a controller's trigger enter, stay and exit callbacks as events carrying the other
 * GameObject, and fades a supplied material's outline and main colour toward a highlight.
 * SetHighlightColor restarts the fade and FixedUpdate advances it.
 */
using UnityEngine;
using Valve.VR;
using Diva.Events;

namespace Diva.Scene {

	/// <summary>A class that sends events when colliding with a gameobject. </summary>
	[RequireComponent(typeof(SteamVR_TrackedObject))]
	class ControllerEventEmitter : MonoBehaviour {
		Color _previous_color = Constants.DIVA_WHITE;
		Color _new_color = Constants.DIVA_WHITE;

		float _color_timer;
		bool _color_change;

		Material _material;

		/// <summary>
		/// Calling this mid-fade restarts from _previous_color, the last completed colour, not the
		/// colour currently shown.
		/// </summary>
		public void SetHighlightColor(Material material, Color color) {
			_material = material;
			_color_change = true;
			_color_timer = 0.0f;
			_new_color = color;
		}

		void OnEnable() { }

		void OnDisable() { }

		void OnTriggerEnter(Collider other) {

			// Each event is null-checked, so with no subscribers nothing is raised.
			if (OnControllerEnter != null) {
				OnControllerEnter(other.gameObject);
			}
		}

		void OnTriggerStay(Collider other) {
			if (OnControllerStay != null) {
				OnControllerStay(other.gameObject);
			}
		}

		void OnTriggerExit(Collider other) {
			if (OnControllerExit != null) {
				OnControllerExit(other.gameObject);
			}
		}

		void FixedUpdate() {
			if (_color_change) {
				// At 5 per second the fade takes about 0.2 s; Color.Lerp clamps, so the final tick
				// sets exactly _new_color, which then becomes the start of the next fade.
				_color_timer += 5.0f * Time.deltaTime;
				_material.SetColor(Constants.SHADER_ID_OUTLINE_COLOR, Color.Lerp(_previous_color, _new_color, _color_timer));
				_material.SetColor(Constants.SHADER_ID_COLOR, Color.Lerp(_previous_color, _new_color, _color_timer));
				if (_color_timer >= 1.0f) {
					_previous_color = _new_color;
					_color_change = false;
				}
			}
		}

		public event GameObjectEventHandler OnControllerEnter;
		public event GameObjectEventHandler OnControllerStay;
		public event GameObjectEventHandler OnControllerExit;
	}

}
