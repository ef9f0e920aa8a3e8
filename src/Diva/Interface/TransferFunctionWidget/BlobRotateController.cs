using UnityEngine;
using UnityEngine.EventSystems;
using Diva.Events;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Handle on a blob's top edge: pressed it selects the blob, dragged it turns the blob about
    /// its centre.
    /// </summary>
    public class BlobRotateController : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public event UintEventHandler OnBlobSelection;
        public event UintFloatEventHandler OnBlobRotate;

        public void OnPointerDown(PointerEventData eventData)
        {
            OnBlobSelection?.Invoke(transform.parent.GetComponent<BlobController>()._point_index);
        }

        public void OnDrag(PointerEventData eventData)
        {
            BlobController blob = transform.parent.GetComponent<BlobController>();
            Transform blob_t = blob.transform;
            if (PointController.LocalPoint((RectTransform)blob_t.parent, eventData.position, eventData.pressEventCamera, out Vector3 local))
            {
                // Degrees counter-clockwise from straight up, where the handle sits unturned.
                Vector3 offset = local - blob_t.localPosition;
                float angle = Mathf.Atan2(-offset.x, offset.y) * Mathf.Rad2Deg;
                Vector2 size = blob._blob_raw_image.rectTransform.sizeDelta;
                blob.SetGeometry(blob_t.localPosition.x, blob_t.localPosition.y, angle, size.x, size.y);
                OnBlobRotate?.Invoke(blob._point_index, angle);
            }
        }
    }
}
