using UnityEngine;
using UnityEngine.EventSystems;
using Diva.Events;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Colour point on the emission strip: pressed it is selected, dragged it slides between its
    /// neighbours, right-clicked it is deleted. The pinned end points are neither dragged nor
    /// deleted.
    /// </summary>
    public class EmissionPointController : PointController, IPointerDownHandler, IPointerClickHandler, IDragHandler
    {
        public event UintEventHandler OnEmissionPointSelection;
        public event UintFloatFloatEventHandler OnEmissionPointDrag;
        public event UintEventHandler OnEmissionPointDeletion;
        public event UintFloatBoolEventHandler OnEmissionScroll;

        public uint _point_index;
        // Limits of the local x in the strip
        public float _min_x;
        public float _max_x;
        public bool _draggable;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                OnEmissionPointSelection?.Invoke(_point_index);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right && _draggable)
            {
                OnEmissionPointDeletion?.Invoke(_point_index);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransform rt = GetComponent(typeof(RectTransform)) as RectTransform;
            if (_draggable && eventData.button == PointerEventData.InputButton.Left &&
                LocalPoint((RectTransform)rt.parent, eventData.position, eventData.pressEventCamera, out Vector3 local))
            {
                // Only x follows the pointer; the point keeps its height on the strip.
                float x = Mathf.Clamp(local.x, _min_x, _max_x);
                rt.localPosition = new Vector3(x, rt.localPosition.y);
                OnEmissionPointDrag?.Invoke(_point_index, x, rt.localPosition.y);
            }
        }

        protected override void Scroll(float delta, bool left_side)
        {
            OnEmissionScroll?.Invoke(_point_index, delta, left_side);
        }
    }
}
