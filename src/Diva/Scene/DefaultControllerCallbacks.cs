/*
 * Supplies default controller-event handlers as public static delegate fields, each bound to a
 * private method in the same class. The collision, trigger and laser handlers share one path. They
 * return early on a null CollisionParameters or a null colliding object. Otherwise they fetch
 * every component on that object that implements IVRInteractable and call the method matching the
 * event on each in turn. The state handlers only return 0, and the trigger-click, menu, trackpad
 * and grip handlers have empty bodies. The fields are not readonly, so any code can assign another
 * handler, and every later read of that field sees the replacement.
 */
using Diva.Volume;
using Diva.Events;

namespace Diva.Scene
{
	public static class DefaultControllerCallbacks
	{
		/// <summary>
		/// State enable and disable defaults; both return 0 and leave their arguments untouched.
		/// </summary>
		public static StateEventHandler DefaultStateEnableCallback = HandleStateEnable;
		public static StateEventHandler DefaultStateDisableCallback = HandleStateDisable;
		/// <summary>
		/// Contact defaults that forward enter, stay and exit to the OnController methods of the
		/// touched object's interactables.
		/// </summary>
		public static ControllerCollisionEventHandler DefaultControllerEnterCallback = HandleControllerEnter;
		public static ControllerCollisionEventHandler DefaultControllerStayCallback = HandleControllerStay;
		public static ControllerCollisionEventHandler DefaultControllerExitCallback = HandleControllerExit;

		/// <summary>
		/// Trigger-while-touching defaults; each forwards to the IVRInteractable method for the
		/// same trigger phase: down, stay or up.
		/// </summary>
		public static ControllerCollisionEventHandler DefaultTriggerDownAndCollisionCallback = HandleTriggerDownAndCollision;
		public static ControllerCollisionEventHandler DefaultTriggerStayAndCollisionCallback = HandleTriggerStayAndCollision;
		public static ControllerCollisionEventHandler DefaultTriggerUpAndCollisionCallback = HandleTriggerUpAndCollision;

		/// <summary>
		/// Laser hover defaults. They use the same delegate type as physical contact, so the laser
		/// hit also arrives as a CollisionParameters.
		/// </summary>
		public static ControllerCollisionEventHandler DefaultLaserEnterCallback = HandleLaserEnter;
		public static ControllerCollisionEventHandler DefaultLaserStayCallback = HandleLaserStay;
		public static ControllerCollisionEventHandler DefaultLaserExitCallback = HandleLaserExit;

		/// <summary>
		/// Trigger click default takes only the input source and has an empty body, so by default a
		/// click has no effect.
		/// </summary>
		public static ControllerEventHandler DefaultTriggerClickedCallback = HandleTriggerClicked;

		/// <summary>
		/// Trigger-while-pointing defaults, forwarding to TriggerDownAndLaser, TriggerStayAndLaser
		/// and TriggerUpAndLaser.
		/// </summary>
		public static ControllerCollisionEventHandler DefaultLaserTriggerDownCallback = HandleTriggerDownAndLaser;
		public static ControllerCollisionEventHandler DefaultLaserTriggerStayCallback = HandleTriggerStayAndLaser;
		public static ControllerCollisionEventHandler DefaultLaserTriggerUpCallback = HandleTriggerUpAndLaser;

		/// <summary>
		/// Trackpad press and release defaults receive the collision and trackpad position but do
		/// nothing with either.
		/// </summary>
		public static ControllerTrackpadEventHandler DefaultTrackpadDownCallback = HandleTrackpadDown;
		public static ControllerTrackpadEventHandler DefaultTrackpadUpCallback = HandleTrackpadUp;

		/// <summary>
		/// Grip default is empty even though it is given collision parameters.
		/// </summary>
		public static ControllerCollisionEventHandler DefaultGrippedCallback = HandleGripped;

		/// <summary>
		/// Trackpad touch and untouch defaults, also empty.
		/// </summary>
		public static ControllerTrackpadEventHandler DefaultTrackpadTouchedCallback = HandleTrackpadTouched;
		public static ControllerTrackpadEventHandler DefaultTrackpadUntouchedCallback = HandleTrackpadUntouched;

		/// <summary>
		/// Menu button default, with an empty body.
		/// </summary>
		public static ControllerEventHandler DefaultMenuButtonDown = HandleMenuButtonDown;

		#region Default methods

		/// <summary>
		/// Returns 0 for any input and ignores the render handle, parameters and controller state.
		/// </summary>
		private static int HandleStateEnable(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, RenderResourceHandle render_resource_handle, object parameters, ControllerState controller_state)
		{
			return 0;
		}

		/// <summary>
		/// Same as the enable handler: returns 0 and reads none of its arguments.
		/// </summary>
		private static int HandleStateDisable(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, RenderResourceHandle render_resource_handle, object parameters, ControllerState controller_state)
		{
			return 0;
		}

		/// <summary>
		/// Forwards an enter event to the touched object's interactables. For example, if the
		/// object carries two IVRInteractable components, OnControllerEnter runs twice, once per
		/// component in lookup order, and both calls get this same collision_parameters.
		/// </summary>
		private static void HandleControllerEnter(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			// A null argument ends the call quietly instead of throwing, so a caller may pass null
			// when it has no contact data.
			if (collision_parameters == null)
				return;
			// Parameters without a colliding object are also ignored, and nothing is forwarded.
			if (collision_parameters._colliding_object != null)
			{
				// Looks up every matching component, not just the first, so several scripts on one
				// object can each react to the same event.
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				// With no interactable components, nothing is called and the event is silently
				// dropped.
				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					// The cast cannot fail, because the lookup was filtered by this same interface
					// type.
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).OnControllerEnter(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same guard-and-forward path as the enter handler, calling OnControllerStay on each
		/// interactable every time it is invoked.
		/// </summary>
		private static void HandleControllerStay(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).OnControllerStay(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same guard-and-forward path, calling OnControllerExit on each interactable.
		/// </summary>
		private static void HandleControllerExit(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).OnControllerExit(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Empty: a trigger click with the default in place changes nothing.
		/// </summary>
		private static void HandleTriggerClicked(Valve.VR.SteamVR_Input_Sources steam_vr_input_source)
		{
		}

		/// <summary>
		/// Empty: pressing the menu button with the default in place changes nothing.
		/// </summary>
		private static void HandleMenuButtonDown(Valve.VR.SteamVR_Input_Sources steam_vr_input_source)
		{
		}

		/// <summary>
		/// Same guard-and-forward path as the contact handlers, calling TriggerDownAndCollision on
		/// each interactable of the touched object.
		/// </summary>
		private static void HandleTriggerDownAndCollision(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).TriggerDownAndCollision(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path, calling TriggerStayAndCollision.
		/// </summary>
		private static void HandleTriggerStayAndCollision(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).TriggerStayAndCollision(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path, calling TriggerUpAndCollision.
		/// </summary>
		private static void HandleTriggerUpAndCollision(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).TriggerUpAndCollision(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path as the contact handlers, but for an object hit by the laser, calling
		/// LaserEnter.
		/// </summary>
		private static void HandleLaserEnter(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).LaserEnter(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path, calling LaserStay on each interactable of the object under the laser.
		/// </summary>
		private static void HandleLaserStay(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).LaserStay(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path, calling LaserExit.
		/// </summary>
		private static void HandleLaserExit(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).LaserExit(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path, calling TriggerDownAndLaser when the trigger is pressed while the laser is on
		/// an object.
		/// </summary>
		private static void HandleTriggerDownAndLaser(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).TriggerDownAndLaser(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path, calling TriggerStayAndLaser.
		/// </summary>
		private static void HandleTriggerStayAndLaser(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).TriggerStayAndLaser(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Same path, calling TriggerUpAndLaser.
		/// </summary>
		private static void HandleTriggerUpAndLaser(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters == null)
				return;
			if (collision_parameters._colliding_object != null)
			{
				var iVRInteractables = collision_parameters._colliding_object.GetComponents(typeof(IVRInteractable));

				if (iVRInteractables != null && iVRInteractables.Length > 0)
				{
					for (int i = 0; i < iVRInteractables.Length; ++i)
					{
						((IVRInteractable)iVRInteractables[i]).TriggerUpAndLaser(collision_parameters);
					}
				}
			}
		}

		/// <summary>
		/// Empty, like the other trackpad defaults, so the collision and trackpad position are
		/// discarded.
		/// </summary>
		private static void HandleTrackpadDown(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
		}

		/// <summary>
		/// Empty default for trackpad release.
		/// </summary>
		private static void HandleTrackpadUp(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
		}

		/// <summary>
		/// Empty default for trackpad touch.
		/// </summary>
		private static void HandleTrackpadTouched(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
		}

		/// <summary>
		/// Empty default for trackpad untouch.
		/// </summary>
		private static void HandleTrackpadUntouched(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
		}

		/// <summary>
		/// Empty grip default; unlike the collision handlers, it forwards nothing to interactables.
		/// </summary>
		private static void HandleGripped(Valve.VR.SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{}

		#endregion
	}
}
