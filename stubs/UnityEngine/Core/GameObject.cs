// Stands in for UnityEngine.GameObject: components, activation and the scene's list of objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A Cylinder gets a BoxCollider in this stub; Unity gives its cylinder primitive a
    /// CapsuleCollider.
    /// </summary>
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _scene = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        internal bool _asset;
        bool _active_self = true;

        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _asset = asset;
            transform = new Transform();
            transform._game_object = this;
            _components.Add(transform);
            if (!asset) _scene.Add(this);
        }

        internal static IEnumerable<GameObject> SceneObjects => _scene.Where(o => !o._destroyed);

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => _active_self;
        public bool activeInHierarchy => _active_self && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _active_self) return;
            bool was = activeInHierarchy;
            _active_self = value;
            Engine.ActivationChanged(this, was);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = (Mesh)Prefabs.Placeholder(typeof(Mesh), type.ToString());
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            else if (type == PrimitiveType.Plane || type == PrimitiveType.Quad) go.AddComponent<MeshCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (type == typeof(Transform)) return transform;
            if (typeof(RectTransform).IsAssignableFrom(type) || Engine.NeedsRectTransform(type))
            {
                if (!(transform is RectTransform)) ReplaceTransform(new RectTransform());
                if (typeof(Transform).IsAssignableFrom(type)) return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c._game_object = this;
            _components.Add(c);
            if (!_asset && activeInHierarchy) Engine.Refresh(c);
        }

        void ReplaceTransform(Transform t)
        {
            Transform old = transform;
            t._game_object = this;
            t.CopyFrom(old);
            _components[_components.IndexOf(old)] = t;
            transform = t;
            old._destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            Collect(type, includeInactive, found);
            return found.ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents(type));
            foreach (Transform child in transform._children) child.gameObject.Collect(type, includeInactive, found);
        }
    }
}
