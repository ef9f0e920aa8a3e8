/*
 * Keeps the two end spheres and the collider of one ruler line in place every frame. Positions
 * come from stored local vectors. Sphere scales and the collider's x and y scale are divided by
 * the surrounding box's lossy scale. Each sphere's first child is turned toward the camera, and
 * the collider is turned toward the first sphere. SetColor tints the line and both spheres
 * together, and the interaction callbacks do nothing.
 */
using Diva.Utilities;
using Diva.Volume;
using UnityEngine;

namespace Diva.Scene.Measure.Ruler
{
    public class LineScript : MonoBehaviour, IVRInteractable
    {
        #region Public
        // Public
        public float _line_length;

        public GameObject _volume_go;

        public GameObject _sphere_1_go;
        public Vector3 _local_position_1;

        public GameObject _sphere_2_go;
        public Vector3 _local_position_2;

        public Transform _surrounding_box;

        public RulerSegment _segment;

        public GameObject _line_go;

        public GameObject _collider_go;
        public Vector3 _local_position_collider;

        /// <summary>
        /// These are target sizes that Update divides by the box's lossy scale to cancel the box
        /// scale. For example, a box at lossy scale 2 gives a sphere local scale of 0.005 per axis.
        /// </summary>
        Vector3 _sphere_scale = 0.01f * Vector3.one;
        Vector3 _collider_scale = 0.005f * Vector3.one;

        /// <summary>
        /// Used directly as the collider's z scale in Update, without dividing by the box scale.
        /// </summary>
        public float _distance;

        RenderResourceHandle _render_resource_handle_internal;
        /// <summary>
        /// Only exposes the private backing field above.
        /// </summary>
        public RenderResourceHandle _render_resource_handle { get { return _render_resource_handle_internal; } set { _render_resource_handle_internal = value; } }
        #endregion //Public

        #region Unity_Functions
        public void SetColor(Color color)
        {
            // Needs both sphere references set; otherwise nothing is tinted, not even the line.
            // Reading .material gives each renderer its own material instance, so only this line's
            // objects change colour.
            if (_sphere_1_go != null && _sphere_2_go != null)
            {
                _line_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, color);
                _sphere_1_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, color);
                _sphere_2_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, color);
            }
        }

        /// <summary>
        /// Everything is re-applied every frame, so a change to a local position or to the box
        /// scale shows on the next frame. Needs _surrounding_box and Globals._camera set.
        /// </summary>
        void Update()
        {
            if (_sphere_1_go != null)
            {
                _sphere_1_go.transform.localPosition = _local_position_1;
                _sphere_1_go.transform.localScale = new Vector3(_sphere_scale.x / _surrounding_box.lossyScale.x,
                                                _sphere_scale.y / _surrounding_box.lossyScale.y,
                                                _sphere_scale.z / _surrounding_box.lossyScale.z);
                _sphere_1_go.transform.localRotation = Quaternion.identity;

                // Only child 0 faces the camera; the sphere itself keeps identity local rotation.
                // The sphere must have at least one child.
                _sphere_1_go.transform.GetChild(0).LookAt(Globals._camera.transform);
                if (_collider_go != null)
                {
                    _collider_go.transform.localPosition = _local_position_collider;
                    // LookAt points the collider's forward z axis at sphere 1, which is the axis
                    // stretched by _distance on the next line.
                    _collider_go.transform.LookAt(_sphere_1_go.transform);
                    _collider_go.transform.localScale = new Vector3(_collider_scale.x / _surrounding_box.lossyScale.x,
                                                                    _collider_scale.y / _surrounding_box.lossyScale.y,
                                                                     _distance);
                }


            }
            if (_sphere_2_go != null)
            {
                _sphere_2_go.transform.localPosition = _local_position_2;
                _sphere_2_go.transform.localScale = new Vector3(_sphere_scale.x / _surrounding_box.lossyScale.x,
                                                                _sphere_scale.y / _surrounding_box.lossyScale.y,
                                                                _sphere_scale.z / _surrounding_box.lossyScale.z);
                _sphere_2_go.transform.localRotation = Quaternion.identity;

                _sphere_2_go.transform.GetChild(0).LookAt(Globals._camera.transform);
            }
        }
        #endregion //Unity_Functions

        #region IVRInteractable

        /// <summary>
        /// All interaction callbacks are empty, so controller and laser events on a line change
        /// nothing here.
        /// </summary>
        void IVRInteractable.OnControllerEnter(CollisionParameters collision_parameters) { }
        void IVRInteractable.OnControllerStay(CollisionParameters collision_parameters) { }
        void IVRInteractable.OnControllerExit(CollisionParameters collision_parameters) { }
        void IVRInteractable.TriggerDownAndCollision(CollisionParameters collision_parameters) { }
        void IVRInteractable.TriggerStayAndCollision(CollisionParameters collision_parameters) { }
        void IVRInteractable.TriggerUpAndCollision(CollisionParameters collision_parameters) { }
        void IVRInteractable.LaserEnter(CollisionParameters collision_parameters) { }
        void IVRInteractable.LaserStay(CollisionParameters collision_parameters) { }
        void IVRInteractable.LaserExit(CollisionParameters collision_parameters) { }
        void IVRInteractable.TriggerDownAndLaser(CollisionParameters collision_parameters) { }
        void IVRInteractable.TriggerStayAndLaser(CollisionParameters collision_parameters) { }
        void IVRInteractable.TriggerUpAndLaser(CollisionParameters collision_parameters) { }
        void IVRInteractable.OnLaserPointerMenuClicked(CollisionParameters collision_parameters) { }
        #endregion
    }
}
