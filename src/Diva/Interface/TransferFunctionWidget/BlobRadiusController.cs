using UnityEngine;
using UnityEngine.EventSystems;
using Diva.Events;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Handle on a blob's corner: pressed it selects the blob, dragged it resizes it.
    /// </summary>
    public class BlobRadiusController : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public event UintEventHandler OnBlobSelection;
        public event UintFloatFloatEventHandler OnBlobResize;

        public void OnPointerDown(PointerEventData eventData)
        {
            OnBlobSelection?.Invoke(transform.parent.GetComponent<BlobController>()._point_index);
        }

        public void OnDrag(PointerEventData eventData)
        {
            BlobController blob = transform.parent.GetComponent<BlobController>();
            Transform blob_t = blob.transform;
            // Measured in the blob's own turned axes. The handle marks the corner, so the full
            // extents are twice its offset from the centre (signed: left of or below the centre
            // gives negative values).
            if (PointController.LocalPoint((RectTransform)blob_t, eventData.position, eventData.pressEventCamera, out Vector3 local))
            {
                blob.SetGeometry(blob_t.localPosition.x, blob_t.localPosition.y, blob_t.localEulerAngles.z, 2 * Mathf.Abs(local.x), 2 * Mathf.Abs(local.y));
                OnBlobResize?.Invoke(blob._point_index, 2 * local.x, 2 * local.y);
            }
        }
    }
}
