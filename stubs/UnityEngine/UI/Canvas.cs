// Stands in for UnityEngine.Canvas, RenderMode, RectTransformUtility, CanvasScaler, GraphicRaycaster and HorizontalLayoutGroup: where UI rectangles sit.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        RenderMode _render_mode = RenderMode.ScreenSpaceOverlay;
        Camera _world_camera;
        float _plane_distance = 100;

        public RenderMode renderMode { get => _render_mode; set { _render_mode = value; Drive(); } }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get => _world_camera; set { _world_camera = value; Drive(); } }
        public float planeDistance { get => _plane_distance; set { _plane_distance = value; Drive(); } }

        internal Canvas rootCanvas => Root(transform);
        internal bool ScreenSpace => _render_mode == RenderMode.ScreenSpaceOverlay || _render_mode == RenderMode.ScreenSpaceCamera;
        internal bool Overlay => _render_mode == RenderMode.ScreenSpaceOverlay || _render_mode == RenderMode.ScreenSpaceCamera && _world_camera == null;
        // The camera that pointer events on this canvas report (null for an overlay).
        internal Camera eventCamera => Overlay ? null : _world_camera != null ? _world_camera : Camera.main;

        // A root screen-space canvas covers the screen: an overlay with one unit a pixel, a camera canvas
        // at planeDistance in front of its camera, scaled to fill its view.
        internal void Drive()
        {
            var rt = transform as RectTransform;
            if (rt == null || !ScreenSpace || rootCanvas != this) return;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            if (Overlay)
            {
                rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one;
                return;
            }
            Transform cam = _world_camera.transform;
            Vector3 left = _world_camera.ScreenToWorldPoint(new Vector3(0, 0, _plane_distance));
            Vector3 right = _world_camera.ScreenToWorldPoint(new Vector3(Screen.width, 0, _plane_distance));
            rt.position = cam.position + cam.forward * _plane_distance;
            rt.rotation = cam.rotation;
            rt.localScale = Vector3.one * (Vector3.Distance(left, right) / Screen.width);
        }

        // The top-most canvas above t (Unity's rootCanvas), or null.
        internal static Canvas Root(Transform t)
        {
            Canvas root = null;
            for (; t != null; t = t.parent) root = t.GetComponent<Canvas>() ?? root;
            return root;
        }

        // The screen rectangle that rt covers (pixels, origin bottom left).
        internal static Rect ScreenRect(RectTransform rt)
        {
            Canvas root = Root(rt);
            if (root != null) root.Drive();
            Rect r = rt.rect;
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var corner in new[] { new Vector3(r.xMin, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMin), new Vector3(r.xMax, r.yMax) })
            {
                Vector3 p = rt.localToWorldMatrix.MultiplyPoint3x4(corner);
                if (root != null && root.ScreenSpace)
                {
                    Rect cr = ((RectTransform)root.transform).rect;
                    p = root.transform.worldToLocalMatrix.MultiplyPoint3x4(p) - new Vector3(cr.xMin, cr.yMin);
                }
                else
                {
                    Camera cam = root != null ? root.eventCamera : Camera.main;
                    if (cam != null) p = cam.WorldToScreenPoint(p);
                }
                x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y); x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
            }
            return Rect.MinMaxRect(x0, y0, x1, y1);
        }
    }

    public static class RectTransformUtility
    {
        // Where the ray through the screen point meets the rectangle's plane; a null camera means an
        // overlay canvas, where a screen point is its own world point.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100), Vector3.forward);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (denom == 0) return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (t < 0) return false;
            worldPoint = ray.origin + ray.direction * t;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    // Keeps its canvas fitted to the screen (one unit a pixel).
    public class CanvasScaler : UIBehaviour
    {
        protected virtual void OnEnable() => GetComponent<Canvas>()?.Drive();
    }

    // Lays its active children in a row along its x axis, centred, spacing apart from centre to centre (children have no size here).
    public class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }

        void LateUpdate()
        {
            var children = Enumerable.Range(0, transform.childCount).Select(transform.GetChild).Where(c => c.gameObject.activeSelf).ToList();
            for (int i = 0; i < children.Count; i++)
                children[i].localPosition = new Vector3((i - (children.Count - 1) * 0.5f) * spacing, 0, 0);
        }
    }

    // Hits the active graphics of its own canvas (not those of nested canvases) whose screen rectangle holds the pointer.
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isActiveAndEnabled || !canvas.rootCanvas.ScreenSpace) return;
            Canvas root = canvas.rootCanvas;
            var graphics = new List<Graphic>();
            Collect(transform, canvas, graphics);
            for (int i = 0; i < graphics.Count; i++)
                if (Canvas.ScreenRect(graphics[i].rectTransform).Contains(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = graphics[i].gameObject, _overlay = root.Overlay, _sorting_order = root.sortingOrder, _depth = i });
        }

        // Drawing order: parents before children, earlier siblings first.
        static void Collect(Transform t, Canvas canvas, List<Graphic> found)
        {
            Canvas own = t.GetComponent<Canvas>();
            if (!t.gameObject.activeInHierarchy || own != null && own != canvas) return;
            found.AddRange(t.GetComponents<Graphic>().Where(g => g.isActiveAndEnabled));
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), canvas, found);
        }
    }
}
