/*
 * Holds one controller's current interaction target. Update accepts a collided object only when it
 * carries an IVRInteractable component, Empty reports whether none has been accepted, and
 * GetRenderResourceHandle reads that component's handle.
 */
using UnityEngine;
using Diva.Volume;

namespace Diva.Scene {
	/// <summary>
	/// A class for saving state of collision parameters, useful for updating volume interaction.
	/// </summary>
	public class CollisionParameters {
		public GameObject _controller;
		public GameObject _colliding_object;
		public Vector2 _controller_trackpad_axis;
		public Vector2 _controller_trackpad_axis_delta;
		public TrackpadPosition _trackpad_position;
		public bool _trackpad_click_down;
		public bool _laser_pointed_outside;
		public bool _controller_inside_volume;
		public GameObject _volume_gameobject;
		public bool _trigger_down;
		RenderResourceHandle _previous_render_resource;

		/// <summary>
		/// collision_source is not stored; the target starts empty.
		/// </summary>
		public CollisionParameters(GameObject controller, CollisionSource collision_source) {
			_controller = controller;
			_colliding_object = null;
		}

		public bool Update(GameObject colliding_object, CollisionSource collision_source) {

			// A non-interactable object leaves the earlier target in place and returns false.
			if (colliding_object.GetComponent(typeof(IVRInteractable)) != null) {
				_colliding_object = colliding_object;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Check if the collision records are empty.	
		/// </summary>
		public bool Empty() {
			return _colliding_object == null;
		}

		public RenderResourceHandle GetRenderResourceHandle() {
			// With no target, the last handle read is returned, or its default value before any
			// read.
			if (_colliding_object == null) {
				return _previous_render_resource;
			} else {
				_previous_render_resource = ((IVRInteractable)_colliding_object.GetComponent(typeof(IVRInteractable)))._render_resource_handle;
				return _previous_render_resource;
			}
		}

	}
}
