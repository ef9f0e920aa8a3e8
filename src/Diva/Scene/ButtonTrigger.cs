/*
 * Acts as a laser-pointer button in VR. ActiveColor, InactiveColor and HoverColor cross-fade the
 * optional _image to blue, grey or a lighter hover tint over 0.2 s, and a menu press from the
 * pointer raises OnButtonTrigger. The other laser-pointer handlers are empty virtuals, so
 * subclasses such as ToggableButtonTrigger can add hover and toggle behavior. The explicit
 * IVRInteractable members do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace Diva.Scene
{
	public class ButtonTrigger : MonoBehaviour, IVRInteractable
	{
		public Image _image;
		public RawImage _icon;

		private const float _color_transition_time = 0.2f;

		/// <summary>
		/// Explicit interface property, so the handle can be read or written only through an
		/// IVRInteractable reference; the value lives in the private field below.
		/// </summary>
		Diva.Volume.RenderResourceHandle IVRInteractable._render_resource_handle { get => render_resource_handle; 
			set { render_resource_handle = value; } }

		private Diva.Volume.RenderResourceHandle render_resource_handle;

		public event Events.ButtonTriggerEventHandler OnButtonTrigger;

		public void ActiveColor()
		{
			if (_image != null)
				_image.CrossFadeColor(Constants.DIVA_BLUE, _color_transition_time, false, false);
		}

		public void HoverColor(bool active)
		{
			if (_image != null)
			{
				if(active)
				{
					// The hover tint is the per-channel average with white: a channel at 0 becomes
					// 0.5 and one at 1 stays 1. The active flag picks a blue-based or grey-based
					// tint.
					_image.CrossFadeColor((Constants.DIVA_BLUE + Constants.DIVA_WHITE)/2.0f, _color_transition_time, false, false);
				}
				else
				{
					_image.CrossFadeColor((Constants.DIVA_GREY + Constants.DIVA_WHITE) / 2.0f, _color_transition_time, false, false);
				}
			}
		}

		public void InactiveColor()
		{
			if (_image != null)
				_image.CrossFadeColor(Constants.DIVA_GREY, _color_transition_time, false, false);
		}

		public virtual void OnLaserPointerEnter(Transform controller)
		{ }
		public virtual void OnLaserPointerStay(Transform controller)
		{ }
		public virtual void OnLaserPointerExit(Transform controller)
		{ }
		public virtual void OnLaserPointerMenuDown(Transform controller)
		{
			if (OnButtonTrigger == null) return; // no callback event has been registered, early out

			// The input source comes from the SteamVR_Behaviour_Pose on the controller's
			// GameObject, so the controller passed in must carry that component.
			OnButtonTrigger(controller.gameObject.GetComponent<SteamVR_Behaviour_Pose>().inputSource, controller, this); // otherwise, call the event
		}
		public virtual void OnLaserPointerTriggerDown(Transform controller)
		{ }
		public virtual void OnLaserPointerTriggerStay(Transform controller)
		{ }
		public virtual void OnLaserPointerTriggerUp(Transform controller)
		{ }

		void IVRInteractable.OnControllerEnter(CollisionParameters collision_parameters)
		{ }
		void IVRInteractable.OnControllerStay(CollisionParameters collision_parameters)
		{ }
		void IVRInteractable.OnControllerExit(CollisionParameters collision_parameters)
		{ }

		void IVRInteractable.TriggerDownAndCollision(CollisionParameters collision_parameters) { }
		void IVRInteractable.TriggerStayAndCollision(CollisionParameters collision_parameters) { }
		void IVRInteractable.TriggerUpAndCollision(CollisionParameters collision_parameters) { }

		void IVRInteractable.LaserEnter(CollisionParameters collision_parameters) { }
		void IVRInteractable.LaserStay(CollisionParameters collision_parameters) { }
		void IVRInteractable.LaserExit(CollisionParameters collision_parameters) { }

		void IVRInteractable.TriggerDownAndLaser(CollisionParameters collision_parameters) { }
		void IVRInteractable.TriggerStayAndLaser(CollisionParameters collision_parameters) { }
		void IVRInteractable.TriggerUpAndLaser(CollisionParameters collision_parameters) { }

		void IVRInteractable.OnLaserPointerMenuClicked(CollisionParameters collision_parameters) { }
	}
}
