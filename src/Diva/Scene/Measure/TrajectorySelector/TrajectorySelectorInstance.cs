/*
 * Lets the controller pick trajectory points inside a volume. The root is laid over the volume's
 * box. The controller's world position goes to TrajectoriesManager every frame while it is inside
 * the box. On add or delete, the box-local controller position is converted to volume coordinates
 * and passed on. The selection shown is a list copy of the set given to UpdateSelectionDisplay.
 */
using Diva.Utilities;
using Diva.Volume;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Measure.TrajectorySelector
{
    public class TrajectorySelectorInstance : VRFunction
    {
        [Header("Trajectory Specific")]
        public List<float> _selected_trajectories;

        public override void Setup()
        {
            // Copies the box's world scale, rotation and position onto the root before parenting.
            // SetParent keeps the world pose by default, so the root ends up beside the box with
            // the same placement.
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
        }

        public override void Enable()
        {
            // East and West are blanked, North shows a red close icon and South a white plus. The
            // ?. skips each call when no widget manager exists.
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, Interface.IconCache.GetIcon("empty"), Color.clear);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, Interface.IconCache.GetIcon("empty"), Color.clear);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("close"), Color.red);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, Interface.IconCache.GetIcon("plus"), Color.white);
        }

        public override void Disable()
        {
            base.Disable();
        }

        public void AddSelectedTrajectory()
        {
            Vector3 box_local_position = _render_volume_info._box_interaction._controller_local_position;
            // Does nothing when the controller is outside the volume. The largest of width, height
            // and depth is passed along with the point.
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                Vector3 volume_position = Math.LocalToVolumePosition(box_local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
                // Add to selection
                TrajectoriesManager.instance.SelectPoint(volume_position, Mathf.Max(_render_volume_info._width, _render_volume_info._height, _render_volume_info._depth));
            }
        }

        public void DeleteSelectedTrajectory()
        {
            Vector3 box_local_position = _render_volume_info._box_interaction._controller_local_position;
            // Same guard and conversion as AddSelectedTrajectory, but asks the manager to unselect
            // points near the position.
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                Vector3 volume_position = Math.LocalToVolumePosition(box_local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
                // Delete intersecting points
                TrajectoriesManager.instance.UnselectPoints(volume_position, Mathf.Max(_render_volume_info._width, _render_volume_info._height, _render_volume_info._depth));
            }
        }
        public List<float> GetSelectedTrajectoriesList()
        {
            // Returns the field itself. UpdateSelectionDisplay replaces it with a new list, so a
            // list obtained earlier does not see later selections.
            return _selected_trajectories;
        }

        public void UpdateSelectionDisplay(HashSet<float> selected_trajectories)
        {
            // The order follows the set's enumeration order, and an empty set gives an empty list.
            _selected_trajectories = new List<float>();

            foreach(float trajectory_name in selected_trajectories)
            {
                _selected_trajectories.Add(trajectory_name);
            }
        }

        void Update()
        {
            Vector3 controller_position = _render_volume_info._box_interaction._controller_world_position;
            // Positions are forwarded only while the controller is inside the volume.
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                TrajectoriesManager.instance.UpdateControllerPosition(controller_position);
            }
        }
    }
}
