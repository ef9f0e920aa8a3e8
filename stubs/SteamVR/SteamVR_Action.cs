// Stands in for SteamVR Input's actions (boolean, vector2, pose): their state is fed by the console (SteamVR_Console).
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public abstract class SteamVR_Action
    {
        // Actions by their name (the last part of their path), for the console.
        private static readonly Dictionary<string, SteamVR_Action> _actions = new Dictionary<string, SteamVR_Action>(System.StringComparer.OrdinalIgnoreCase);

        public static CreateType Create<CreateType>(string newActionPath) where CreateType : SteamVR_Action, new()
        {
            CreateType action = new CreateType();
            _actions[newActionPath.Substring(newActionPath.LastIndexOf('/') + 1)] = action;
            return action;
        }

        internal static SteamVR_Action Find(string name)
        {
            return _actions.TryGetValue(name, out SteamVR_Action action) ? action : null;
        }

        // A new scene: every action forgets its listeners and state, and the hands and head their poses.
        internal static void ResetAll()
        {
            foreach (SteamVR_Action action in _actions.Values)
                action.Reset();
            SteamVR_Action_Pose._poses.Clear();
            SteamVR_Action_Pose._head = null;
        }

        internal virtual void Reset()
        {
        }
    }

    public abstract class SteamVR_Action_In : SteamVR_Action
    {
        // A hand is connected once the console has given it a pose.
        public bool deviceIsConnected
        {
            get { return SteamVR_Action_Pose._poses.Count > 0; }
        }
    }

    public class SteamVR_Action_Boolean : SteamVR_Action_In
    {
        public delegate void StateDownHandler(SteamVR_Action_Boolean fromAction, SteamVR_Input_Sources fromSource);
        public delegate void StateUpHandler(SteamVR_Action_Boolean fromAction, SteamVR_Input_Sources fromSource);

        private readonly Dictionary<SteamVR_Input_Sources, StateDownHandler> _down = new Dictionary<SteamVR_Input_Sources, StateDownHandler>();
        private readonly Dictionary<SteamVR_Input_Sources, StateUpHandler> _up = new Dictionary<SteamVR_Input_Sources, StateUpHandler>();
        private readonly HashSet<SteamVR_Input_Sources> _pressed = new HashSet<SteamVR_Input_Sources>();

        public void AddOnStateDownListener(StateDownHandler functionToCall, SteamVR_Input_Sources inputSource)
        {
            _down[inputSource] = _down.GetValueOrDefault(inputSource) + functionToCall;
        }

        public void RemoveOnStateDownListener(StateDownHandler functionToStopCalling, SteamVR_Input_Sources inputSource)
        {
            _down[inputSource] = _down.GetValueOrDefault(inputSource) - functionToStopCalling;
        }

        public void AddOnStateUpListener(StateUpHandler functionToCall, SteamVR_Input_Sources inputSource)
        {
            _up[inputSource] = _up.GetValueOrDefault(inputSource) + functionToCall;
        }

        public void RemoveOnStateUpListener(StateUpHandler functionToStopCalling, SteamVR_Input_Sources inputSource)
        {
            _up[inputSource] = _up.GetValueOrDefault(inputSource) - functionToStopCalling;
        }

        internal override void Reset()
        {
            _down.Clear();
            _up.Clear();
            _pressed.Clear();
        }

        // The listeners hear only a change of state: a second "down" without an "up" is ignored.
        internal void SetState(SteamVR_Input_Sources source, bool down)
        {
            if (down ? !_pressed.Add(source) : !_pressed.Remove(source))
                return;
            if (down)
                _down.GetValueOrDefault(source)?.Invoke(this, source);
            else
                _up.GetValueOrDefault(source)?.Invoke(this, source);
        }
    }

    public class SteamVR_Action_Vector2 : SteamVR_Action_In
    {
        public delegate void AxisHandler(SteamVR_Action_Vector2 fromAction, SteamVR_Input_Sources fromSource, Vector2 axis, Vector2 delta);

        private readonly Dictionary<SteamVR_Input_Sources, AxisHandler> _axis_listeners = new Dictionary<SteamVR_Input_Sources, AxisHandler>();
        private readonly Dictionary<SteamVR_Input_Sources, Vector2> _axes = new Dictionary<SteamVR_Input_Sources, Vector2>();

        public void AddOnAxisListener(AxisHandler functionToCall, SteamVR_Input_Sources inputSource)
        {
            _axis_listeners[inputSource] = _axis_listeners.GetValueOrDefault(inputSource) + functionToCall;
        }

        public void RemoveOnAxisListener(AxisHandler functionToStopCalling, SteamVR_Input_Sources inputSource)
        {
            _axis_listeners[inputSource] = _axis_listeners.GetValueOrDefault(inputSource) - functionToStopCalling;
        }

        internal override void Reset()
        {
            _axis_listeners.Clear();
            _axes.Clear();
        }

        internal void SetAxis(SteamVR_Input_Sources source, Vector2 axis)
        {
            Vector2 delta = axis - _axes.GetValueOrDefault(source);
            _axes[source] = axis;
            _axis_listeners.GetValueOrDefault(source)?.Invoke(this, source, axis, delta);
        }
    }

    public class SteamVR_Action_Pose : SteamVR_Action_In
    {
        // The tracked pose of each hand, local to the camera rig; all pose actions read the same devices.
        internal static readonly Dictionary<SteamVR_Input_Sources, (Vector3 position, Quaternion rotation)> _poses =
            new Dictionary<SteamVR_Input_Sources, (Vector3 position, Quaternion rotation)>();

        // The headset's pose, local to the rig, once the console has given one.
        internal static (Vector3 position, Quaternion rotation)? _head;
    }
}
