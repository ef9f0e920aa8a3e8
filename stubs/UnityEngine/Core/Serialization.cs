// Stands in for Unity's serialization rules and for Object.Instantiate (hierarchy, components and field values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly ENGINE = typeof(Object).Assembly, CORE = typeof(object).Assembly;

        internal static bool IsEngine(Type t) => t.Assembly == ENGINE;

        // Public or [SerializeField] instance fields, base classes first, that Unity would serialize.
        internal static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] found)) return found;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            return _fields[type] = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType))
                .ToArray();
        }

        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        internal static Type Element(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool IsRecord(Type t) =>
            !IsPlain(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && t.Assembly != CORE && (t.IsSerializable || t.IsValueType && IsEngine(t));

        internal static bool IsSerializable(Type t)
        {
            Type e = Element(t);
            if (e != null) return Element(e) == null && IsSerializable(e);
            return IsPlain(t) || typeof(Object).IsAssignableFrom(t) || IsRecord(t);
        }

        internal static object Create(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }

    internal static class Cloner
    {
        static readonly object KEEP = new object();
        static readonly string[] NOT_CLONED = { "_game_object", "_awoken", "_live", "_started", "_id", "_parent", "_children" };

        internal static Object Instantiate(Object original)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject root = Create(original as GameObject ?? ((Component)original).gameObject, null, map);
            root.name += "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            Engine.Place(root);
            return (Object)map[original];
        }

        static GameObject Create(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, true) { layer = original.layer, tag = original.tag };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            foreach (Component c in original._components)
            {
                Component clone = c is Transform ? copy.AddComponent(c.GetType()) : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) copy.Attach(clone);
                map[c] = clone;
            }
            if (parent != null)
            {
                copy.transform._parent = parent;
                parent._children.Add(copy.transform);
            }
            foreach (Transform child in original.transform._children) Create(child.gameObject, copy.transform, map);
            return copy;
        }

        // Engine components keep all their state; the program's scripts keep what Unity serializes.
        static IEnumerable<FieldInfo> FieldsToCopy(Type type)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsEngineField(f) ? !NOT_CLONED.Contains(f.Name) : Serialization.Fields(type).Contains(f)) yield return f;
        }

        static bool IsEngineField(FieldInfo f) => Serialization.IsEngine(f.DeclaringType);

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in from is Component ? FieldsToCopy(from.GetType()) : Serialization.Fields(from.GetType()))
            {
                object v = Copy(f.GetValue(from), map);
                if (v != KEEP) f.SetValue(to, v);
            }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            // A null array, list or plain serializable object stays null in the clone here;
            // Unity's serializer has no null for these, so in Unity the clone gets an empty array
            // or list, or a new object.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (v is Array a && Serialization.Element(t) != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && Serialization.Element(t) != null)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (t.IsValueType) return v;
            if (!Serialization.IsRecord(t)) return KEEP;
            object record = Serialization.Create(t);
            CopyFields(v, record, map);
            return record;
        }
    }
}
