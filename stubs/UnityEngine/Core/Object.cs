// Stands in for UnityEngine.Object: names, "== null" after Destroy, Destroy and Instantiate.
namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        static bool Dead(Object o) => o is null || o._destroyed;

        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && Dead(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) { if (!Dead(obj)) Engine.Destroy(obj, false); }
        public static void DestroyImmediate(Object obj) { if (!Dead(obj)) Engine.Destroy(obj, true); }
        /// <summary>
        /// This does nothing in the stub, unlike Unity, where the target is kept when a new scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }
}
