using UnityEngine;
using UnityEngine.EventSystems;
using Diva.Events;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Opacity point on the absorption plot: dragged it moves between its neighbours and between
    /// the plot's bottom and top, right-clicked it is deleted.
    /// </summary>
    public class AbsorptionPointController : PointController, IPointerClickHandler, IDragHandler
    {
        public event UintFloatFloatEventHandler OnPointDrag;
        public event UintEventHandler OnPointDeletion;
        public event UintFloatBoolEventHandler OnPointScroll;

        public uint _point_index;
        // Limits of the local x in the plot
        public float _min_x;
        public float _max_x;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnPointDeletion?.Invoke(_point_index);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransform rt = GetComponent(typeof(RectTransform)) as RectTransform;
            RectTransform parent_rt = (RectTransform)rt.parent;
            if (eventData.button == PointerEventData.InputButton.Left &&
                LocalPoint(parent_rt, eventData.position, eventData.pressEventCamera, out Vector3 local))
            {
                float x = Mathf.Clamp(local.x, _min_x, _max_x);
                float y = Mathf.Clamp(local.y, 0, parent_rt.rect.height);
                rt.localPosition = new Vector3(x, y);
                OnPointDrag?.Invoke(_point_index, x, y);
            }
        }

        protected override void Scroll(float delta, bool left_side)
        {
            OnPointScroll?.Invoke(_point_index, delta, left_side);
        }
    }
}
