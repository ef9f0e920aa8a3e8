using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// One blob of the two-feature plot, drawn by its raw image. Its three handles move it
    /// (_blob_position, the blob's body), resize it (_blob_radius, on its corner) and turn it
    /// (_blob_rotate, on its top edge).
    /// </summary>
    public class BlobController : MonoBehaviour
    {
        public uint _point_index;
        public RawImage _blob_raw_image;
        public BlobPositionController _blob_position;
        public BlobRadiusController _blob_radius;
        public BlobRotateController _blob_rotate;

        /// <summary>
        /// x and y are local to the plot, rotation is in degrees counter-clockwise, and radius_x by
        /// radius_y are the blob's full extents.
        /// </summary>
        public void SetGeometry(float x, float y, float rotation, float radius_x, float radius_y)
        {
            transform.localPosition = new Vector3(x, y);
            transform.localRotation = Quaternion.Euler(0, 0, rotation);
            _blob_raw_image.rectTransform.sizeDelta = new Vector2(radius_x, radius_y);
            _blob_radius.transform.localPosition = new Vector3(radius_x / 2, radius_y / 2);
            _blob_rotate.transform.localPosition = new Vector3(0, radius_y / 2);
        }
    }
}
