// Stands in for UnityEngine's physics queries: colliders, rigidbody flags, raycasts, trigger messages and layers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        static int _count;
        internal readonly int _id = ++_count;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => default;

        internal bool Live => enabled && !_destroyed && _game_object != null && !_game_object._asset && _game_object.activeInHierarchy;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent)
                    if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody r) return r;
                return null;
            }
        }

        // Distance along the ray (of unit direction) to where it enters the shape, or -1.
        internal virtual float Enter(Ray ray) => -1;

        internal static Bounds Around(IEnumerable<Vector3> points)
        {
            Vector3 min = Vector3.one * float.MaxValue, max = -min;
            foreach (Vector3 p in points)
            {
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal IEnumerable<Vector3> Corners(Vector3 min, Vector3 max)
        {
            for (int i = 0; i < 8; i++)
                yield return transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
        }

        // Entry distance of a ray into a local box, the ray taken into the collider's space.
        internal float EnterBox(Ray ray, Vector3 min, Vector3 max)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return -1;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : -1;
        }

        internal static float EnterSphere(Ray ray, Vector3 center, float radius)
        {
            Vector3 m = ray.origin - center;
            float b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - radius * radius, disc = b * b - c;
            if (disc < 0) return -1;
            float t = -b - MathF.Sqrt(disc);
            return t >= 0 ? t : -1;
        }

        internal float MaxScale(params int[] axes)
        {
            Vector3 s = transform.lossyScale;
            return axes.Max(a => Math.Abs(s[a]));
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Around(Corners(center - size * 0.5f, center + size * 0.5f));
        internal override float Enter(Ray ray) => EnterBox(ray, center - size * 0.5f, center + size * 0.5f);
    }

    // Unity's default sphere: radius 0.5 about the object's origin (no caller changes either).
    public sealed class SphereCollider : Collider
    {
        float WorldRadius => 0.5f * MaxScale(0, 1, 2);
        public override Bounds bounds => new Bounds(transform.position, Vector3.one * 2 * WorldRadius);
        internal override float Enter(Ray ray) => EnterSphere(ray, transform.position, WorldRadius);
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        (Vector3 a, Vector3 b, float r) World()
        {
            float r = radius * MaxScale((direction + 1) % 3, (direction + 2) % 3);
            float half = Math.Max(height * MaxScale(direction) * 0.5f - r, 0);
            var axis = new Vector3(direction == 0 ? 1 : 0, direction == 1 ? 1 : 0, direction == 2 ? 1 : 0);
            Vector3 c = transform.TransformPoint(center), u = (transform.rotation * axis).normalized * half;
            return (c - u, c + u, r);
        }

        public override Bounds bounds
        {
            get
            {
                var (a, b, r) = World();
                return Around(new[] { a - Vector3.one * r, a + Vector3.one * r, b - Vector3.one * r, b + Vector3.one * r });
            }
        }

        internal override float Enter(Ray ray)
        {
            var (a, b, r) = World();
            float best = float.MaxValue, len = Vector3.Distance(a, b);
            foreach (float t in new[] { EnterSphere(ray, a, r), EnterSphere(ray, b, r) }) if (t >= 0) best = Math.Min(best, t);
            if (len > 0)
            {
                Vector3 u = (b - a) / len, m = ray.origin - a;
                Vector3 d2 = ray.direction - u * Vector3.Dot(ray.direction, u), m2 = m - u * Vector3.Dot(m, u);
                float A = Vector3.Dot(d2, d2), B = 2 * Vector3.Dot(m2, d2), C = Vector3.Dot(m2, m2) - r * r, disc = B * B - 4 * A * C;
                if (A > 1e-12f && disc >= 0)
                {
                    float t = (-B - MathF.Sqrt(disc)) / (2 * A), along = Vector3.Dot(m + ray.direction * t, u);
                    if (t >= 0 && along >= 0 && along <= len) best = Math.Min(best, t);
                }
            }
            return best == float.MaxValue ? -1 : best;
        }
    }

    public sealed class MeshCollider : Collider
    {
        /// <summary>
        /// In this stub the mesh is read from the object's MeshFilter on every access and cannot be
        /// set, unlike Unity, where a MeshCollider keeps its own assignable sharedMesh.
        /// </summary>
        public Mesh sharedMesh => GetComponent<MeshFilter>()?.sharedMesh;

        public override Bounds bounds => sharedMesh == null || sharedMesh.vertices.Length == 0 ? new Bounds(transform.position, Vector3.zero)
                                        : Around(sharedMesh.vertices.Select(v => transform.TransformPoint(v)));

        internal override float Enter(Ray ray)
        {
            if (sharedMesh == null) return -1;
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3[] v = sharedMesh.vertices;
            float best = float.MaxValue;
            foreach (int[] tri in sharedMesh.Triangles())
            {
                Vector3 e1 = v[tri[1]] - v[tri[0]], e2 = v[tri[2]] - v[tri[0]], p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                // Triangles are hit from either side here, since only a near-zero determinant is
                // skipped; Unity by default misses the back faces of a mesh collider, because
                // Physics.queriesHitBackfaces starts off.
                if (Math.Abs(det) < 1e-12f) continue;
                Vector3 s = o - v[tri[0]], q = Vector3.Cross(s, e1);
                float bu = Vector3.Dot(s, p) / det, bv = Vector3.Dot(d, q) / det, t = Vector3.Dot(e2, q) / det;
                if (bu >= 0 && bv >= 0 && bu + bv <= 1 && t >= 0) best = Math.Min(best, t);
            }
            return best == float.MaxValue ? -1 : best;
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders() => GameObject._scene.SelectMany(go => go._components).OfType<Collider>().Where(c => c.Live).ToArray();

        static RaycastHit[] Hits(Ray ray, float maxDistance, int layerMask) =>
            Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)
                .Select(c => (c, t: c.Enter(ray)))
                .Where(h => h.t >= 0 && h.t <= maxDistance)
                .Select(h => new RaycastHit { collider = h.c, distance = h.t, point = ray.GetPoint(h.t) }).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = Hits(new Ray(origin, direction), maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) => Hits(ray, float.PositiveInfinity, DefaultRaycastLayers);

        // OnTriggerEnter/Stay/Exit for overlapping bounds where one collider is a trigger and one has a Rigidbody.
        internal static void Triggers()
        {
            Collider[] live = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            var bounds = new Dictionary<Collider, Bounds>();
            foreach (Collider a in live.Where(c => c.attachedRigidbody != null))
                foreach (Collider b in live)
                {
                    if (a == b || !(a.isTrigger || b.isTrigger)) continue;
                    if (!bounds.TryGetValue(a, out Bounds a_bounds)) bounds[a] = a_bounds = a.bounds;
                    if (!bounds.TryGetValue(b, out Bounds b_bounds)) bounds[b] = b_bounds = b.bounds;
                    // Only the two world-space bounding boxes are compared, so a sphere or capsule
                    // counts as touching at its box's corners, where Unity tests the collider
                    // shapes themselves.
                    if (a_bounds.min.x <= b_bounds.max.x && b_bounds.min.x <= a_bounds.max.x && a_bounds.min.y <= b_bounds.max.y && b_bounds.min.y <= a_bounds.max.y && a_bounds.min.z <= b_bounds.max.z && b_bounds.min.z <= a_bounds.max.z)
                        now.Add(a._id < b._id ? (a, b) : (b, a));
                }
            foreach (var pair in now) Notify(pair, _touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in _touching) if (!now.Contains(pair)) Notify(pair, "OnTriggerExit");
            _touching = now;
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            Engine.SendAll(pair.a.gameObject, message, pair.b);
            Engine.SendAll(pair.b.gameObject, message, pair.a);
        }

        internal static void Reset() => _touching.Clear();
    }

    public struct LayerMask
    {
        static string[] _layers;

        // ProjectSettings/TagManager.txt: one "INDEX NAME" a line.
        static string[] Layers
        {
            get
            {
                if (_layers != null) return _layers;
                _layers = new string[32];
                string file = Path.Combine(Path.GetDirectoryName(Application.dataPath), "ProjectSettings", "TagManager.txt");
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string l = line.Trim();
                        int space = l.IndexOf(' ');
                        if (l.StartsWith("#") || space < 0 || !int.TryParse(l.Substring(0, space), out int index)) continue;
                        _layers[index] = l.Substring(space + 1).Trim();
                    }
                return _layers;
            }
        }

        /// <summary>
        /// A layer name is found only if ProjectSettings/TagManager.txt lists it, so built-in names
        /// such as Default give -1 when that file lacks them, where Unity gives their fixed index
        /// (Default is 0).
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(Layers, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | (1 << i));
    }
}
