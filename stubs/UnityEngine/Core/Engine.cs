// Stands in for the Unity player loop: messages, activation, frames, coroutines, InvokeRepeating and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        sealed class Repeating { public MonoBehaviour owner; public MethodInfo method; public float next, rate; }

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Object> _doomed = new List<Object>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Repeating> _repeating = new List<Repeating>();
        static GameObject _mouse_over, _mouse_down;

        internal static int _frame;

        internal static void Reset()
        {
            foreach (GameObject go in GameObject._scene) { go._destroyed = true; foreach (Component c in go._components) c._destroyed = true; }
            GameObject._scene.Clear();
            _doomed.Clear();
            _coroutines.Clear();
            _repeating.Clear();
            _mouse_over = _mouse_down = null;
            _frame = 0;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Resources.Reset();
            XR.XRSettings.Reset();
        }

        internal static bool NeedsRectTransform(Type type) =>
            typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || typeof(Canvas).IsAssignableFrom(type);

        static MethodInfo Method(Type type, string name, int arity)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arity);
            return _methods[(type, name)] = found;
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour) || c._destroyed) return;
            MethodInfo m = Method(c.GetType(), message, arg == null ? 0 : 1);
            if (m != null) Call(() => m.Invoke(c, arg == null ? null : new[] { arg }));
        }

        internal static void SendAll(GameObject go, string message, object arg = null)
        {
            foreach (Component c in go._components.ToArray()) if (c._live) Send(c, message, arg);
        }

        internal static void Call(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        internal static void Refresh(Component c)
        {
            GameObject go = c._game_object;
            if (go == null || go._asset || c._destroyed) return;
            bool active = go.activeInHierarchy;
            if (active && !c._awoken)
            {
                c._awoken = true;
                Send(c, "Awake");
            }
            bool live = active && c.Enabled && c._awoken && !c._destroyed;
            if (live == c._live) return;
            c._live = live;
            Send(c, live ? "OnEnable" : "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (!go._asset && go.activeInHierarchy != was) Propagate(go);
        }

        static void Propagate(GameObject go)
        {
            foreach (Component c in go._components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform._children.ToArray()) if (child.gameObject.activeSelf) Propagate(child.gameObject);
        }

        // Turns a hierarchy built as an asset into scene objects and wakes it.
        internal static void Place(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject._asset = false;
                GameObject._scene.Add(t.gameObject);
            }
            if (root.activeInHierarchy) Propagate(root);
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (!immediate)
            {
                if (!_doomed.Contains(obj)) _doomed.Add(obj);
                return;
            }
            // Destroying a Transform does nothing here, while Unity logs an error.
            if (obj is GameObject go) DestroyObject(go);
            else if (obj is Transform) { }
            else if (obj is Component c)
            {
                Kill(c);
                c._game_object?._components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
                if (obj is Texture t) Texture.Release(t);
            }
        }

        static void Kill(Component c)
        {
            if (c._live)
            {
                c._live = false;
                Send(c, "OnDisable");
            }
            if (c._awoken) Send(c, "OnDestroy");
            c._destroyed = true;
        }

        static void DestroyObject(GameObject go)
        {
            if (go._destroyed) return;
            foreach (Component c in go._components.ToArray()) Kill(c);
            foreach (Transform child in go.transform._children.ToArray()) DestroyObject(child.gameObject);
            go.transform._parent?._children.Remove(go.transform);
            go.transform._parent = null;
            go._destroyed = true;
            GameObject._scene.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            Step(co);
            if (!co._done) _coroutines.Add(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more = false;
            Call(() => more = co._routine.MoveNext());
            if (!more)
            {
                co._done = true;
                return;
            }
            object wait = co._routine.Current;
            // Started between frames (a console command), it counts as started in the coming frame.
            co._frame = _in_frame ? _frame : _frame + 1;
            co._wait = wait is IEnumerator nested ? StartCoroutine(co._owner, nested) : wait;
            if (wait is WaitForSeconds w) co._until = Time.time + w._seconds;
        }

        static void Resume(bool end_of_frame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._owner == null || !co._owner.gameObject.activeInHierarchy) co._done = true;
                if (co._done) { _coroutines.Remove(co); continue; }
                object w = co._wait;
                bool ready = end_of_frame ? w is WaitForEndOfFrame
                    : w is WaitForSeconds ? Time.time >= co._until
                    : w is Coroutine inner ? inner._done
                    : !(w is WaitForEndOfFrame) && co._frame < _frame;
                if (ready) Step(co);
                if (co._done) _coroutines.Remove(co);
            }
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string name, float time, float rate)
        {
            MethodInfo m = owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            _repeating.Add(new Repeating { owner = owner, method = m, next = Time.time + time, rate = rate });
        }

        static void Invokes()
        {
            foreach (Repeating r in _repeating.ToArray())
            {
                if (r.owner == null) { _repeating.Remove(r); continue; }
                if (Time.time < r.next) continue;
                r.next += r.rate;
                Call(() => r.method.Invoke(r.owner, null));
            }
        }

        static Component[] Scripts() =>
            GameObject._scene.ToArray().SelectMany(go => go._components).Where(c => c is MonoBehaviour).ToArray();

        internal static void Each(string message)
        {
            foreach (Component c in Scripts()) if (c._live && c._started) Send(c, message);
        }

        static void MouseEvents()
        {
            Camera cam = Camera.main;
            GameObject hover = cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) ? hit.collider.gameObject : null;
            if (_mouse_over != hover)
            {
                if (_mouse_over != null) SendAll(_mouse_over, "OnMouseExit");
                if (hover != null) SendAll(hover, "OnMouseEnter");
                _mouse_over = hover;
            }
            if (hover != null) SendAll(hover, "OnMouseOver");
            if (hover != null && Input.GetMouseButtonDown(0)) SendAll(_mouse_down = hover, "OnMouseDown");
            if (_mouse_down == null) return;
            if (Input.GetMouseButtonUp(0)) { SendAll(_mouse_down, "OnMouseUp"); _mouse_down = null; }
            else if (Input.GetMouseButton(0)) SendAll(_mouse_down, "OnMouseDrag");
        }

        static bool _in_frame;

        internal static void Frame()
        {
            _frame++;
            _in_frame = true;
            Time.Advance();
            foreach (Component c in Scripts())
                if (c._live && !c._started) { c._started = true; Send(c, "Start"); }
            // Exactly one FixedUpdate a frame, while Unity runs it as many times as the fixed
            // timestep fits the elapsed time, possibly none.
            Each("FixedUpdate");
            Physics.Triggers();
            MouseEvents();
            Each("Update");
            Resume(false);
            Invokes();
            Each("LateUpdate");
            foreach (Camera cam in Camera.All())
                if (cam.isActiveAndEnabled) SendAll(cam.gameObject, "OnPostRender");
            Resume(true);
            foreach (Object o in _doomed.ToArray()) { _doomed.Remove(o); Destroy(o, true); }
            Input.EndFrame();
            XR.XRSettings.EndFrame();
            _in_frame = false;
        }
    }
}
