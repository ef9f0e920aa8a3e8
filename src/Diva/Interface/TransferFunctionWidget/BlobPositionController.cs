/*
 * Turns pointer input on a blob's body into events that carry the index of the blob's
 * BlobController. Pressing the body selects the blob, a left drag moves it, a right click deletes
 * it, and scrolling is forwarded from PointController's Scroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Diva.Events;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// The body of a blob: pressed it selects the blob, dragged it moves it within the plot,
    /// right-clicked it deletes it, and the mouse wheel changes its opacity.
    /// </summary>
    [RequireComponent(typeof(BlobController))]
    public class BlobPositionController : PointController, IPointerDownHandler, IPointerClickHandler, IDragHandler
    {
        public event UintFloatFloatEventHandler OnPointDrag;
        public event UintEventHandler OnPointDeletion;
        public event UintFloatBoolEventHandler OnPointScroll;
        public event UintEventHandler OnPointSelection;

        public void OnPointerDown(PointerEventData eventData)
        {
            // Raised for every button, so a right click selects the blob before OnPointerClick
            // deletes it.
            OnPointSelection?.Invoke(GetComponent<BlobController>()._point_index);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnPointDeletion?.Invoke(GetComponent<BlobController>()._point_index);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransform parent_rt = (RectTransform)transform.parent;
            if (eventData.button == PointerEventData.InputButton.Left &&
                LocalPoint(parent_rt, eventData.position, eventData.pressEventCamera, out Vector3 local))
            {
                // The centre stays within 0 to width and 0 to height in the plot's local space.
                // With a plot 200 wide, a pointer at x 230 places the blob at 200.
                float x = Mathf.Clamp(local.x, 0, parent_rt.rect.width);
                float y = Mathf.Clamp(local.y, 0, parent_rt.rect.height);
                transform.localPosition = new Vector3(x, y);
                OnPointDrag?.Invoke(GetComponent<BlobController>()._point_index, x, y);
            }
        }

        /// <summary>
        /// Passes the scroll amount and the side to listeners, tagged with this blob's index.
        /// </summary>
        protected override void Scroll(float delta, bool left_side)
        {
            OnPointScroll?.Invoke(GetComponent<BlobController>()._point_index, delta, left_side);
        }
    }
}
