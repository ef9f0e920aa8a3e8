using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.View.Tracker
{
    /// <summary>
    /// Follows the master controller inside the volume: three lines through it along the box's
    /// axes, and the tracker text showing the voxel under it and that voxel's value in each channel
    /// of _image_data. ViewManager builds the lines and shows or hides the root.
    /// </summary>
    public class TrackerInstance : VRFunction
    {
        [Header("Tracker Specific")]
        public byte[] _image_data;
        public GameObject _tracker_x, _tracker_y, _tracker_z;

        /// <summary>
        /// The root takes the box's pose and follows it, so the unit lines span the box.
        /// </summary>
        public override void Enable()
        {
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
        }

        public override void Disable()
        {
            base.Disable();
            Globals.GetControllerWidgetManager()?.SetTrackerText("");
        }

        public override void Reset()
        {
            _tracker_x.transform.localPosition = Vector3.zero;
            _tracker_y.transform.localPosition = Vector3.zero;
            _tracker_z.transform.localPosition = Vector3.zero;
        }

        void Update()
        {
            if (!Active())
            {
                return;
            }
            bool inside = _render_volume_info._box_interaction._controller_inside_volume;
            _tracker_x.SetActive(inside);
            _tracker_y.SetActive(inside);
            _tracker_z.SetActive(inside);
            if (!inside)
            {
                Globals.GetControllerWidgetManager()?.SetTrackerText("");
                return;
            }

            Vector3 local_position = _render_volume_info._box_interaction._controller_local_position;
            _tracker_x.transform.localPosition = new Vector3(0, local_position.y, local_position.z);
            _tracker_y.transform.localPosition = new Vector3(local_position.x, 0, local_position.z);
            _tracker_z.transform.localPosition = new Vector3(local_position.x, local_position.y, 0);

            // The voxel under the controller; a point on the far faces belongs to the last voxel.
            Vector3 volume_position = Utilities.Math.LocalToVolumePosition(local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
            int x = Mathf.Min(Mathf.FloorToInt(volume_position.x), (int)_render_volume_info._width - 1);
            int y = Mathf.Min(Mathf.FloorToInt(volume_position.y), (int)_render_volume_info._height - 1);
            int z = Mathf.Min(Mathf.FloorToInt(volume_position.z), (int)_render_volume_info._depth - 1);
            int bytes_per_sample = (int)_render_volume_info._bits_per_sample / 8;
            long index = (((long)z * _render_volume_info._height + y) * _render_volume_info._width + x) * _render_volume_info._number_of_channels * bytes_per_sample;
            List<string> values = new List<string>();
            for (int channel = 0; channel < _render_volume_info._number_of_channels; channel++)
            {
                long offset = index + channel * bytes_per_sample;
                values.Add((bytes_per_sample == 2 ? System.BitConverter.ToUInt16(_image_data, (int)offset) : _image_data[offset]).ToString());
            }
            Globals.GetControllerWidgetManager()?.SetTrackerText("(" + x + ", " + y + ", " + z + ")\n" + string.Join(", ", values));
        }
    }
}
