// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour (messages, coroutines, InvokeRepeating).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _game_object;
        internal bool _awoken, _live, _started;

        public GameObject gameObject => _game_object;
        public Transform transform => _game_object?.transform;
        public override string name { get => _game_object?.name; set => _game_object.name = value; }

        public T GetComponent<T>() => _game_object.GetComponent<T>();
        public Component GetComponent(Type type) => _game_object.GetComponent(type);
        public T[] GetComponents<T>() => _game_object.GetComponents<T>();
        public T GetComponentInChildren<T>() => _game_object.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _game_object.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => _game_object.GetComponentsInChildren(type, includeInactive);

        internal virtual bool Enabled => true;
        internal virtual string DescribeState() => null;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        internal override bool Enabled => _enabled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_game_object != null && !_game_object._asset && _game_object.activeInHierarchy) Engine.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _game_object != null && _game_object.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs even on an inactive object, up to its first yield, while Unity refuses with an
        /// error there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.InvokeRepeating(this, methodName, time, repeatRate);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal bool _done;
        internal object _wait;
        internal float _until;
        internal int _frame;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; _routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
}
