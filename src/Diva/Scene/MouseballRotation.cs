using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Diva.Scene
{
	/// <summary>
	/// Mouse control for one volume at a time: left drag rotates it about the camera's axes, right
	/// drag moves it in the screen plane, the wheel moves the camera along its view, and two clicks
	/// within 0.25 s reset the pose. Only the enabled instance reacts. Clicking another volume
	/// hands control to that volume's instance.
	/// </summary>
	public class MouseballRotation : MonoBehaviour
	{
		public float _rotation_damp_factor = 0.9f;
		public float _scroll_sensitivity = 0.05f;
		public float _scroll_damping = 0.9f;
		public float _speed = 8.0f;

		private bool _button_released;
		private bool _scrolling;
		private bool _interacting;
		private float _scroll_speed;
		private int _click_count;
		/// <summary>
		/// Cached so every TickDown coroutine reuses one wait object instead of allocating one per
		/// click.
		/// </summary>
		private WaitForSeconds _double_click_threshold = new WaitForSeconds(0.25f);
		
		private Vector3 _mouse_offset;
		private float _mouse_z_coord;
		private Vector3 _previous_position;
		private Vector2 _mouse_speed;

		public Vector3 _volume_position;
		public Quaternion _volume_rotation;
		private Draggable _draggable;

		private Diva.Volume.DivaRenderResourceHandle _diva_render_resource_handle;
		private Collider _previous_collider;
		private Ray _ray;
		private RaycastHit _hit;
		private Diva.Volume.Volume _volume;

		/// <summary>
		/// on_top chooses the hover box over the unselected box when interaction ends. It has no
		/// effect while interacting.
		/// </summary>
		private void SetInteracting(bool b, bool on_top = false)
		{
			_interacting = b;

			if (_interacting)
			{
				_draggable.SetBoxSelected();
			}
			else if (on_top)
			{
				_draggable.SetBoxHover();
			}
			else
			{
				_draggable.SetBoxUnselected();
			}
		}

		private bool IsInteracting()
		{
			return _interacting;
		}

		private void Start()
		{
			_draggable = transform.GetComponent<Draggable>();
			_volume = transform.GetComponent<Diva.Volume.DivaRenderResourceHandle>()._volume;
		}

		public void ResetPosition(bool face_camera = false)
		{
			if (face_camera)
			{
				transform.LookAt(Globals._camera.transform); // look at camera
				transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			}

			transform.position = _volume_position;
			transform.localRotation = _volume_rotation;
		}

		private void LateUpdate() {

			// While idle, any UI element under the pointer ends the frame, so clicks on menus
			// never start a drag. During a drag this check is skipped, so the drag continues over
			// UI.
			if (!IsInteracting() && EventSystem.current.IsPointerOverGameObject()) {
				PointerEventData ped = new PointerEventData(EventSystem.current);
				ped.position = Input.mousePosition;
				List<RaycastResult> results = new List<RaycastResult>();
				EventSystem.current.RaycastAll(ped, results);
				if (results.Count > 0) return;
			}

			// A wheel frame returns early, so clicks in the same frame are ignored. The zoom
			// itself is applied in FixedUpdate.
			if (Input.GetAxis("Mouse ScrollWheel") != 0) {
				_scroll_speed += Input.GetAxis("Mouse ScrollWheel") * _scroll_sensitivity;
				_scrolling = true;
				return;
			}



			bool l_click = Input.GetMouseButtonDown(0);
			bool r_click = Input.GetMouseButtonDown(1);

			if (l_click || r_click)
			{
				// Each click starts a TickDown that removes one count after 0.25 s. A second click
				// inside that window reaches 2 and resets the pose.
				_click_count++;
				if (_click_count == 2)
				{
					ResetPosition(true);
					_click_count = 0;
				}
				else
				{
					StartCoroutine(TickDown());
				}
			}


			if (l_click || r_click)
			{
				_ray = Globals._camera.ScreenPointToRay(Input.mousePosition);
				Physics.RaycastAll(_ray);
				if (Physics.Raycast(_ray, out _hit))
				{
					_diva_render_resource_handle = _hit.collider.gameObject.GetComponent<Diva.Volume.DivaRenderResourceHandle>();

					// Only colliders that carry a render handle are remembered. Hits on anything
					// else keep the last volume collider.
					_previous_collider = _diva_render_resource_handle != null ? _hit.collider : _previous_collider;
				}
				if(_previous_collider != null)
				{
					// When the camera is inside the remembered volume's bounds, that volume is
					// used, because a ray that starts inside a collider does not report that
					// collider.
					if (_previous_collider.bounds.Contains(Globals._camera.transform.position))
					{
						_diva_render_resource_handle = _previous_collider.gameObject.GetComponent<Diva.Volume.DivaRenderResourceHandle>();
					}
				}

				// Only volume handles can be interacted with. Any other hit, or a miss, ends
				// interaction.
				if (_diva_render_resource_handle == null || _diva_render_resource_handle._type != Diva.Volume.RenderResourceType.Volume)
				{
					SetInteracting(false, false);
					return;
				}
				else
				{
					if (_diva_render_resource_handle == null)
					{
						return;
					}

					// Switching volumes fires the selection events, enables the clicked volume's
					// own MouseballRotation and disables this one. The frame then ends, so no drag
					// starts on the old volume.
					if (_volume != _diva_render_resource_handle._volume)
					{
						//On a non-active volume click, make it the active volume and steal the old MouseballRotation
						Events.InterfaceEvents<Diva.Volume.Volume>.SelectVolumeUIEvent.Invoke(_diva_render_resource_handle._volume);
						Events.DesktopInterfaceEvents.SelectVolumeEvent.Invoke(_diva_render_resource_handle._volume); // select the volume
						Events.DesktopInterfaceEvents.SetMenusEvent.Invoke(); // set the menus
						_diva_render_resource_handle.transform.GetComponent<MouseballRotation>().enabled = true;
						this.enabled = false; //Disable the previous MouseballRotation
						return;
					}
					else
					{
						SetInteracting(true);
					}
				}
			}

			if ((l_click || r_click ) && EventSystem.current.IsPointerOverGameObject()) {
				PointerEventData ped = new PointerEventData(EventSystem.current);
				ped.position = Input.mousePosition;
				List<RaycastResult> results = new List<RaycastResult>();
				EventSystem.current.RaycastAll(ped, results);
				if (!IsInteracting() && results.Count > 0) {
					// Only a topmost result on the layer named "UI" blocks the click.
					if (results[0].gameObject.layer == LayerMask.NameToLayer("UI")) {
						return;
					}
				}
			}

			if (Input.GetMouseButton(0) && IsInteracting()) 
			{
				// get the mouse speed so if the user releases
				// we can coast in that direction a little bit
				_mouse_speed = new Vector2(Input.GetAxis("Mouse Y"), -Input.GetAxis("Mouse X")) * _speed;

				if (Vector2.SqrMagnitude(_mouse_speed) > 0f)
				{
					// Horizontal mouse motion turns the volume about camera up, and vertical
					// motion turns it about camera right, so the volume follows the cursor
					// whatever its orientation. Example: with _speed 8, a Mouse X of 0.5 gives
					// _mouse_speed.y = -4, a 4 degree turn.
					transform.Rotate(Globals._camera.transform.up, _mouse_speed.y, Space.World);
					transform.Rotate(Globals._camera.transform.right, _mouse_speed.x, Space.World);
				}
			}
			// The speed read on release becomes the starting coast rate that FixedUpdate decays.
			if (Input.GetMouseButtonUp(0))
			{
				// get the mouse speed so if the user releases
				// we can coast in that direction a little bit
				_mouse_speed = new Vector2(Input.GetAxis("Mouse Y"), -Input.GetAxis("Mouse X")) * _speed;

				// set the button released flag to true
				_button_released = true;
				SetInteracting(false);
			}
			if (Input.GetMouseButtonUp(1))
			{
				SetInteracting(false);
			}
			if (r_click && IsInteracting())
			{
				// The volume's screen depth is fixed at the right click, so the drag stays in a
				// plane parallel to the screen. The offset keeps the grabbed point under the
				// cursor instead of snapping the centre to it.
				_mouse_z_coord = Globals._camera.WorldToScreenPoint(transform.position).z;
				_mouse_offset = transform.position - GetMouseWorldPos();
			}
			if (Input.GetMouseButton(1) && IsInteracting())
			{
				transform.position = GetMouseWorldPos() + _mouse_offset;
			}
		}

		Vector3 GetMouseWorldPos()
		{
			//3d mouse coordinate
			Vector3 mousePoint = Input.mousePosition;

			// ScreenToWorldPoint needs a distance from the camera. This is the depth stored at the
			// last right click.
			mousePoint.z = _mouse_z_coord;

			return Globals._camera.ScreenToWorldPoint(mousePoint);
		}

		private IEnumerator TickDown()
		{
			yield return _double_click_threshold;
			if (_click_count > 0) _click_count--;
		}

		void FixedUpdate()
		{
			// Nothing has been clicked yet, so there is no volume to coast or zoom.
			if (_diva_render_resource_handle == null) return;

			if (_button_released)
			{
				// if the previous mouse movement has not been 0
				// we coast in that direction a little bit by 
				// rotating in the same direction as the mouse
				if(_volume == _diva_render_resource_handle._volume)
				{
					transform.Rotate(Globals._camera.transform.up, _mouse_speed.y, Space.World);
					transform.Rotate(Globals._camera.transform.right, _mouse_speed.x, Space.World);
				}

				// With damping 0.9, a speed of 4 falls below the stop threshold (length about
				// 0.032) after 46 fixed steps.
				_mouse_speed *= _rotation_damp_factor;

				// stop moving once the speed is small, since the damping
				// only reaches 0 asymptotically.
				//
				// Also note, we're using the camera's right and up axes,
				// which are relative to the camera's view, therefore we
				// shouldn't remove axes that are 0 relative to the world
				if (Vector2.SqrMagnitude(_mouse_speed) < 0.001f)
				{
					_button_released = false;
				}
			}

			if (_scrolling)
			{
				if (_volume == _diva_render_resource_handle._volume)
				{
					_previous_position = Globals._camera.transform.position;
					Vector3 new_position = Globals._camera.transform.position + Globals._camera.transform.forward * _scroll_speed;

					// The camera advances only while the volume stays in front of it along the
					// view direction. Otherwise it returns to the last accepted position.
					if (Vector3.Dot(transform.position - new_position, Globals._camera.transform.forward) > 0f)
					{
						Globals._camera.transform.position = new_position;
						_previous_position = new_position;
					}
					else Globals._camera.transform.position = _previous_position;
				}
				// Example: a wheel value of 0.1 adds 0.1 * 0.05 = 0.005. That decays by 0.9 per
				// fixed step and stops below 0.001 after 16 steps.
				_scroll_speed *= _scroll_damping;

				if (Mathf.Abs(_scroll_speed) < 0.001f)
				{
					_scrolling = false;
				}
			}
		}
	}
}
