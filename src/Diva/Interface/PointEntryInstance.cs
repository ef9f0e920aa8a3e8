using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
    /// <summary>
    /// One point row of a ruler entry: its number, volume position and distance to the previous
    /// point.
    /// </summary>
    public class PointEntryInstance : MonoBehaviour
    {
        public Vector3 _point_position;

        public Text _number_text;
        public Text _x;
        public Text _y;
        public Text _z;
        public Text _distance;

        public void SetEntry(int point_number, Vector3 volume_position, float distance, Transform parent)
        {
            _point_position = volume_position;

            // Zero-based number, one-based label, as the ruler rows show theirs.
            _number_text.text = (point_number + 1).ToString();
            _x.text = volume_position.x.ToString("0.0");
            _y.text = volume_position.y.ToString("0.0");
            _z.text = volume_position.z.ToString("0.0");
            _distance.text = distance.ToString("0.0");

            transform.SetParent(parent, false);
        }
    }
}
