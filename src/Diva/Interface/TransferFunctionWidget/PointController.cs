using UnityEngine;
using UnityEngine.EventSystems;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Base of the points on the transfer function plots: the mouse wheel turned while the pointer
    /// is over the point, and the pointer's place in a rect.
    /// </summary>
    public abstract class PointController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        // An edit lays the points out again, hiding and showing them, while the pointer stays over the point: it stays
        // hovered.
        private bool _hovered;
        private Camera _camera;

        /// <summary>
        /// left_side is true when the pointer is left of the point's centre.
        /// </summary>
        protected abstract void Scroll(float delta, bool left_side);

        public void OnPointerEnter(PointerEventData eventData)
        {
            _hovered = true;
            _camera = eventData.pressEventCamera;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _hovered = false;
        }

        private void Update()
        {
            float delta = Input.GetAxis("Mouse ScrollWheel");
            if (_hovered && delta != 0 && LocalPoint(transform as RectTransform, Input.mousePosition, _camera, out Vector3 local))
            {
                Scroll(delta, local.x < 0);
            }
        }

        /// <summary>
        /// The screen point in rt's local space, the space in which rt's children have their
        /// localPosition.
        /// </summary>
        internal static bool LocalPoint(RectTransform rt, Vector2 screen_point, Camera camera, out Vector3 local)
        {
            bool hit = RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, screen_point, camera, out Vector3 world);
            local = rt.InverseTransformPoint(world);
            return hit;
        }
    }
}
