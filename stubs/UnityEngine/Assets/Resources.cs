// Stands in for UnityEngine.Resources: prefabs built from the plain-text descriptions, blank placeholder art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// Where Unity's Load gives null for a missing asset, a missing Material, Texture,
        /// Texture2D, Texture3D, Font, Mesh or Shader comes back here as blank placeholder art, and
        /// a prefab is built from a text description under Resources rather than read from a stored
        /// asset.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (_loaded.TryGetValue((path, type), out Object found) && found != null) return found;
            string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (prefab && File.Exists(file))
            {
                GameObject go = Prefabs.Build(file, Path.GetFileName(path), null);
                found = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            else found = Prefabs.Placeholder(type, Path.GetFileName(path));
            return _loaded[(path, type)] = found;
        }

        /// <summary>
        /// Unity gives null for a built-in resource it does not have; here the extension is dropped
        /// and the name is loaded from Resources/Builtin like any other path, so an unknown name of
        /// an art type still yields placeholder art.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path) => Load("Builtin/" + Path.GetFileNameWithoutExtension(path), type);

        internal static void Reset() => _loaded.Clear();
    }

    // The prefab descriptions (README.md, "Prefab descriptions") and the filling of unset serialized fields.
    internal static class Prefabs
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = name };
            if (type == typeof(Texture3D)) return new Texture3D(1, 1, 1, TextureFormat.RGBA32, false) { name = name };
            if (type == typeof(Font)) return new Font(name);
            if (type == typeof(Mesh)) return new Mesh { name = name };
            if (type == typeof(Shader)) return Shader.Find(name);
            return null;
        }

        static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out Type found)) return found;
            // The program's assembly and those it references (SteamVR…) may not be loaded yet.
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray())
                foreach (AssemblyName a in loaded.GetReferencedAssemblies())
                    try { Assembly.Load(a); } catch (IOException) { }
            found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) ? !t.IsAbstract : t.IsAbstract && t.IsSealed)
                .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault(t => t.FullName == name || t.Name == name);
            return _types[name] = found;
        }

        static Exception Error(string file, int line, string message) => new InvalidDataException(file + ":" + line + ": " + message);

        // Builds the described object outside the scene (an asset); SCRIPT, if given, goes on the root first.
        internal static GameObject Build(string file, string name, Type script)
        {
            var root = new GameObject(name, true);
            if (script != null) root.AddComponent(script);
            var objects = new Dictionary<string, GameObject> { [""] = root };
            var settings = new List<(GameObject, string, string, int, string)>();
            Read(file, "", objects, settings);
            var empty = new HashSet<(Component, FieldInfo)>();
            foreach (var (go, line, f, n, prefix) in settings) Set(go, line, objects, prefix, f, n, empty);
            Fill(root, empty);
            return root;
        }

        // The statements of FILE, on the object at PREFIX (`include` reads another file on the current object).
        static void Read(string file, string prefix, Dictionary<string, GameObject> objects, List<(GameObject, string, string, int, string)> settings)
        {
            string at = prefix;
            GameObject current = objects[prefix];
            string[] lines = file != null && File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            for (int n = 1; n <= lines.Length; n++)
            {
                string line = lines[n - 1].Trim();
                if (line == "" || line.StartsWith("#")) continue;
                int space = line.IndexOf(' ');
                string word = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (word == "object") current = Child(objects, at = Join(prefix, rest));
                else if (word == "include")
                {
                    string included = Path.Combine(Application.dataPath, "Resources", rest + ".txt");
                    if (!File.Exists(included)) throw Error(file, n, "no description " + rest);
                    Read(included, at, objects, settings);
                }
                else if (word == "add")
                    foreach (string t in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        current.AddComponent(FindType(t) is Type c && typeof(Component).IsAssignableFrom(c) ? c : throw Error(file, n, "no component type " + t));
                else if (word == "layer") current.layer = LayerMask.NameToLayer(rest) is int l && l >= 0 ? l : throw Error(file, n, "no layer " + rest);
                else if (word == "inactive") current.SetActive(false);
                else if (line.Contains('=')) settings.Add((current, line, file, n, prefix));
                else throw Error(file, n, "cannot read " + line);
            }
        }

        static string Join(string prefix, string path) => prefix == "" || path == "" ? prefix + path : prefix + "/" + path;

        static GameObject Child(Dictionary<string, GameObject> objects, string path)
        {
            if (objects.TryGetValue(path, out GameObject go)) return go;
            int slash = path.LastIndexOf('/');
            GameObject parent = Child(objects, slash < 0 ? "" : path.Substring(0, slash));
            go = new GameObject(path.Substring(slash + 1), true);
            go.transform.SetParent(parent.transform, false);
            return objects[path] = go;
        }

        // `none` leaves an object field empty: Fill does not fill it.
        static void Set(GameObject go, string line, Dictionary<string, GameObject> objects, string prefix, string file, int n, HashSet<(Component, FieldInfo)> empty)
        {
            int eq = line.IndexOf('='), dot = line.LastIndexOf('.', eq);
            string cls = line.Substring(0, Math.Max(dot, 0)).Trim(), member = line.Substring(dot + 1, eq - dot - 1).Trim(), text = line.Substring(eq + 1).Trim();
            Component c = go._components.FirstOrDefault(x => Names(x.GetType()).Contains(cls));
            // Else a static class of the program, such as Diva.Globals, whose fields a root script would set.
            Type type = c?.GetType() ?? (FindType(cls) is Type s && s.IsAbstract ? s : throw Error(file, n, "no component " + cls));
            BindingFlags member_flags = (c == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, member_flags | BindingFlags.DeclaredOnly);
                PropertyInfo p = t.GetProperty(member, member_flags | BindingFlags.DeclaredOnly);
                try
                {
                    if (f != null && text == "none" && typeof(Object).IsAssignableFrom(f.FieldType)) { f.SetValue(c, null); empty.Add((c, f)); return; }
                    if (f != null) { f.SetValue(c, Parse(text, f.FieldType, objects, prefix)); return; }
                    if (p != null && p.CanWrite) { p.SetValue(c, Parse(text, p.PropertyType, objects, prefix)); return; }
                }
                catch (Exception e) when (!(e is InvalidDataException)) { throw Error(file, n, e.Message); }
            }
            throw Error(file, n, "no member " + member + " on " + cls);
        }

        static IEnumerable<string> Names(Type t)
        {
            for (; t != null; t = t.BaseType) { yield return t.Name; yield return t.FullName; }
        }

        static object Parse(string text, Type type, Dictionary<string, GameObject> objects, string prefix)
        {
            Type element = Serialization.Element(type);
            if (element != null)
            {
                object[] items = text.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => Parse(s.Trim(), element, objects, prefix)).ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                Array.Copy(items, array, items.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                bool holds_object = type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type);
                GameObject go;
                // @NAME that is not in the prefab: an object at the top of the scene, such as @Main Camera.
                if (text.StartsWith("@")) go = objects.TryGetValue(Join(prefix, text.Substring(1)), out GameObject o) ? o
                    : GameObject.SceneObjects.FirstOrDefault(x => x.transform._parent == null && x.name == text.Substring(1)) ?? throw new ArgumentException("no object " + text);
                else
                {
                    Object asset = Resources.Load(text, holds_object ? typeof(GameObject) : type);
                    if (!(asset is GameObject g)) return asset;
                    go = g;
                }
                return type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
            }
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            object box = Activator.CreateInstance(type);
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            string[] numbers = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < numbers.Length && i < fields.Length; i++)
                fields[i].SetValue(box, Convert.ChangeType(numbers[i], fields[i].FieldType, CultureInfo.InvariantCulture));
            return box;
        }

        // Each serialized field of a program script that is still unset gets what a filled-in prefab would hold:
        // the child named after the field (made if missing) with the field's component, or blank art.
        // Renderers and mesh filters without art get blank art.
        static void Fill(GameObject go, HashSet<(Component, FieldInfo)> empty)
        {
            foreach (Component c in go._components.ToArray())
                if (c is Renderer r && r.material == null) r.material = (Material)Placeholder(typeof(Material), go.name);
                else if (c is MeshFilter m && m.sharedMesh == null) m.sharedMesh = (Mesh)Placeholder(typeof(Mesh), go.name);
                else if (c is MonoBehaviour && !Serialization.IsEngine(c.GetType()))
                    foreach (FieldInfo f in Serialization.Fields(c.GetType()))
                        if (f.GetValue(c) == null && !empty.Contains((c, f))) f.SetValue(c, Fresh(go, f.FieldType, f.Name));
            foreach (Transform child in go.transform._children.ToArray()) Fill(child.gameObject, empty);
        }

        static object Fresh(GameObject go, Type type, string name)
        {
            if (type == typeof(string)) return "";
            if (Serialization.Element(type) != null) return type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
            if (Serialization.IsRecord(type)) return Serialization.Create(type);
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return Placeholder(type, name);
            if (type.IsAbstract) return null;
            // A script already on this object or above is referred to rather than made again; this ends cycles.
            if (!Serialization.IsEngine(type))
                for (Transform t = go.transform; t != null; t = t._parent)
                    if (t.gameObject.GetComponent(type) is Component found) return found;
            GameObject child = go.transform.Find(name)?.gameObject;
            if (child == null)
            {
                child = new GameObject(name, true);
                child.transform.SetParent(go.transform, false);
            }
            if (type == typeof(GameObject)) return child;
            Component made = child.GetComponent(type) ?? child.AddComponent(type);
            // A filled-in Button or Toggle carries the Image it tints.
            if (made is UI.Selectable && child.GetComponent<UI.Graphic>() == null) child.AddComponent<UI.Image>();
            return made;
        }
    }
}
