/*
 * Pairs a controller state with the delegates that handle its collision, laser, trigger, trackpad,
 * menu and grip events, plus its name and icon, and holds a controller pose as loose floats. The
 * ControllerCallback constructor points each of those event delegates at a default from
 * DefaultControllerCallbacks, so replacing one handler leaves the rest at their defaults. Only the
 * two state enable/disable delegates are left null. ControllerInfo stores position, direction,
 * right, up and volume scale as separate x, y and z fields.
 */
using UnityEngine;
using Valve.VR;
using Diva.Events;
namespace Diva.Scene
{
    /// <summary>
    /// One instance per controller state; every field is public and mutable, so any holder can swap
    /// a handler or flag after construction.
    /// </summary>
    public class ControllerCallback
    {
        #region callback_attributes

        /* callbacks related to default state */
        public StateEventHandler OnStateEnable = null;
        /// <summary>
        /// Neither state delegate is set by the constructor, so both stay null until assigned, and
        /// invoking one without a null check throws.
        /// </summary>
        public StateEventHandler OnStateDisable = null;

        /* callbacks related to events triggered and callback names */
        public ControllerCollisionEventHandler OnCollisionEnter = null;
        public ControllerCollisionEventHandler OnCollisionStay = null;
        public ControllerCollisionEventHandler OnCollisionExit = null;

        /// <summary>
        /// The laser and trigger variants reuse the collision handler type, so a method with that
        /// signature can be assigned to a contact slot and its laser counterpart alike.
        /// </summary>
        public ControllerCollisionEventHandler OnLaserEnter = null;
        public ControllerCollisionEventHandler OnLaserStay = null;
        public ControllerCollisionEventHandler OnLaserExit = null;

        public ControllerCollisionEventHandler OnTriggerDownAndCollision = null;
        public ControllerCollisionEventHandler OnTriggerStayAndCollision = null;
        public ControllerCollisionEventHandler OnTriggerUpAndCollision = null;

        public ControllerCollisionEventHandler OnTriggerDownAndLaser = null;
        public ControllerCollisionEventHandler OnTriggerStayAndLaser = null;
        public ControllerCollisionEventHandler OnTriggerUpAndLaser = null;

        public ControllerTrackpadEventHandler OnTrackpadClickDown = null;
        public ControllerTrackpadEventHandler OnTrackpadClickUp = null;

        public ControllerTrackpadEventHandler OnTrackpadTouchDown = null;
        public ControllerTrackpadEventHandler OnTrackpadTouchUp = null;

        public ControllerEventHandler OnMenuButtonDown = null;

        public ControllerCollisionEventHandler OnGripped = null;

        /* string controlling the current callback name */
        public string _callback_name = null;
        /// <summary>
        /// Neither flag is set by the constructor; both start false.
        /// </summary>
        public bool _has_controller_widget = false;
        public bool _enabled = false;

        /* enum specifying which to change*/
        public ControllerState _controller_state = ControllerState.Default;

        /* permanent state icon */
        public Texture2D _state_icon = null;

        #endregion
        #region constructor

        /// <summary>
        /// Stores name, state and icon, then assigns every event delegate except the two state
        /// ones; a later assignment to a field replaces its default rather than adding to it.
        /// </summary>
        public ControllerCallback(string name, ControllerState controller_state, Texture2D state_icon)
        {
            _callback_name = name;
            _state_icon = state_icon;
            _controller_state = controller_state;
            OnCollisionEnter = DefaultControllerCallbacks.DefaultControllerEnterCallback;
            OnCollisionStay = DefaultControllerCallbacks.DefaultControllerStayCallback;
            OnCollisionExit = DefaultControllerCallbacks.DefaultControllerExitCallback;
            OnLaserEnter = DefaultControllerCallbacks.DefaultLaserEnterCallback;
            OnLaserStay = DefaultControllerCallbacks.DefaultLaserStayCallback;
            OnLaserExit = DefaultControllerCallbacks.DefaultLaserExitCallback;

            OnTriggerDownAndCollision = DefaultControllerCallbacks.DefaultTriggerDownAndCollisionCallback;
            OnTriggerStayAndCollision = DefaultControllerCallbacks.DefaultTriggerStayAndCollisionCallback;
            OnTriggerUpAndCollision = DefaultControllerCallbacks.DefaultTriggerUpAndCollisionCallback;

            OnTriggerDownAndLaser = DefaultControllerCallbacks.DefaultLaserTriggerDownCallback;
            OnTriggerStayAndLaser = DefaultControllerCallbacks.DefaultLaserTriggerStayCallback;
            OnTriggerUpAndLaser = DefaultControllerCallbacks.DefaultLaserTriggerUpCallback;

            OnTrackpadClickDown = DefaultControllerCallbacks.DefaultTrackpadDownCallback;
            OnTrackpadClickUp = DefaultControllerCallbacks.DefaultTrackpadUpCallback;

            OnTrackpadTouchDown = DefaultControllerCallbacks.DefaultTrackpadTouchedCallback;
            OnTrackpadTouchUp = DefaultControllerCallbacks.DefaultTrackpadUntouchedCallback;

            OnMenuButtonDown = DefaultControllerCallbacks.DefaultMenuButtonDown;

            OnGripped = DefaultControllerCallbacks.DefaultGrippedCallback;
        }

        #endregion
    }

    public class ControllerInfo
    {
        #region attributes

        /// <summary>
        /// Each vector is split into three floats; a new instance has every component at zero, so
        /// direction, right and up start as zero vectors.
        /// </summary>
        public float _position_x, _position_y, _position_z;
        public float _direction_x, _direction_y, _direction_z;
        public float _right_x, _right_y, _right_z;
        public float _up_x, _up_y, _up_z;
        public float _volume_scale_x, _volume_scale_y, _volume_scale_z;
        #endregion
    }
}
