/*
 * Draws one volumetry sphere. Awake gives it its own material and a generated sphere mesh.
 * SetSphere turns a centre and an edge point into a scale, and Update applies that scale against
 * the surrounding box's scale every frame. SetCollisionColor and UnsetCollisionColor start a short
 * fade that Update runs from the last colour reached toward the target. The interaction callbacks
 * are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Diva.Volume;
using Diva.Interface;
using Diva.Utilities;

namespace Diva.Scene.Measure.Volumetry
{
    public class VolumetryScript : MonoBehaviour, IVRInteractable
    {
        #region Variables

        #region Public        

        [Header("Manual Assignation")]
        public GameObject _sphere_gameobject;
        /// <summary>
        /// Switched on and off by VolumetryInstance's Enable, Disable and sphere creation.
        /// </summary>
        public Collider _sphere_collider;

        [Header("Automatic Assignation")]
        public Vector3 _z_midpoint;
        public Vector3 _z_direction;
        public float _radius;
        /// <summary>
        /// Used as the sphere's size until SetSphere replaces it with one based on the radius.
        /// </summary>
        public Vector3 _local_scale = 0.0015f * Vector3.one;
        public Quaternion _local_rotation = Quaternion.identity;

        Material _circle_material;


        public int _count_number;
        public uint _label;
        public Volumetry _volumetry;
        public Transform _surrounding_box;

        /// <summary>
        /// Set by the owner; DeleteVolumetry converts it back to volume coordinates to find the
        /// matching ellipsoid.
        /// </summary>
        public Vector3 _local_position;

        // Ellipsoid
        public BoxCollider _volume_box_collider;
        // Color Highlighting - Colors of the sphere

        public Color _original_color;
        private float _color_timer;
        /// <summary>
        /// Updated only when a fade finishes, so the first fade starts from DIVA_WHITE whatever
        /// SetColor set.
        /// </summary>
        private Color _previous_color = Constants.DIVA_WHITE;
        private Color _new_color = Constants.DIVA_WHITE;
        /// <summary>
        /// True while a fade is running; Update clears it when the fade reaches its target.
        /// </summary>
        private bool _color_change;

        // Data
        RenderResourceHandle _render_resource_handle_internal;
        public RenderResourceHandle _render_resource_handle { get { return _render_resource_handle_internal; } set { _render_resource_handle_internal = value; } }
        #endregion //Public

        #region Private        

        #endregion //Private  
        #endregion //Variables

        #region Getters        
       
        #endregion //Getters

        #region Unity_Functions
        void Awake()
        {
            // Each sphere gets its own material instance, so colour changes affect this sphere
            // only.
            _circle_material = new Material(Shader.Find("Diva/Line"));
            _sphere_gameobject.GetComponent<MeshRenderer>().material = _circle_material;

            // Generate Sphere
            Mesh sphere_mesh = null;
            // The mesh is built at runtime and handed back through the ref argument before it is
            // assigned to the filter.
            Math.GetCubeSphereVertices(0.5f, 5, ref sphere_mesh);
            _sphere_gameobject.GetComponent<MeshFilter>().mesh = sphere_mesh;
        }

        /// <summary>
        /// Set sphere init / end positions
        /// </summary>
        /// <param name="begin_point">Init point (local position)</param>
        /// <param name="end_point">End point (local position)</param>
        public void SetSphere(Vector3 begin_point, Vector3 end_point)
        {
            // The midpoint and direction are kept in local units and are not used for the scale
            // below.
            _z_midpoint = (begin_point + end_point) / 2.0f;
            _z_direction = end_point - begin_point;

            // Multiplying by the box's lossy scale per axis brings both points into world-sized
            // units before measuring.
            Vector3 world_begin_point = new Vector3(begin_point.x * _surrounding_box.lossyScale.x,
                                               begin_point.y * _surrounding_box.lossyScale.y,
                                               begin_point.z * _surrounding_box.lossyScale.z);
            Vector3 world_end_point = new Vector3(end_point.x * _surrounding_box.lossyScale.x,
                                               end_point.y * _surrounding_box.lossyScale.y,
                                               end_point.z * _surrounding_box.lossyScale.z);

            // The scale is twice the world distance. For example, begin (0, 0, 0), end (0.1, 0, 0)
            // and lossy scale (2, 2, 2) give distance 0.2 and _radius 0.4; Update then sets local
            // scale 0.4 / 2 = 0.2 per axis.
            _radius = Vector3.Distance(world_begin_point, world_end_point) * 2.0f;

            _local_scale = Vector3.one * _radius;
            // begin_point becomes the sphere's centre and end_point only sets its size.
            _sphere_gameobject.transform.localPosition = begin_point;
            _sphere_gameobject.SetActive(true);
        }

        /// <summary>
        /// Set line's color
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            // Remembers the colour as the base that the collision fades work from.
            _circle_material.SetColor("_Color", color);
            _original_color = color;
        }

        /// <summary>
        /// Set collision color when the controller is inside
        /// </summary>
        public void SetCollisionColor()
        {
            _color_change = true;
            _color_timer = 0.0f;
            // Darkens every channel, alpha included. For example, (0.8, 0.6, 0.4, 1) becomes
            // (0.55, 0.35, 0.15, 0.75).
            _new_color = _original_color - (0.25f * Color.white);
        }

        /// <summary>
        /// Unset collision color when the controller is outside
        /// </summary>
        public void UnsetCollisionColor()
        {
            _color_change = true;
            _color_timer = 0.0f;
            _new_color = _original_color;
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        void Update()
        {
            if (_color_change)
            {
                // The timer rises by 5 per second, so a fade lasts 0.2 s; Lerp clamps values past
                // 1 to the target.
                _color_timer += 5.0f * Time.deltaTime;
                _circle_material.SetColor(Constants.SHADER_ID_COLOR, Color.Lerp(_previous_color, _new_color, _color_timer));
                if (_color_timer >= 1.0f)
                {
                    _previous_color = _new_color;
                    _color_change = false;
                }
            }
            // Dividing by the box's lossy scale cancels that scale, the same way as in LineScript.
            _sphere_gameobject.transform.localScale = new Vector3(_local_scale.x / _surrounding_box.lossyScale.x,
                                                    _local_scale.y / _surrounding_box.lossyScale.y,
                                                    _local_scale.z / _surrounding_box.lossyScale.z);
            // The rotation is forced back to _local_rotation every frame, which is identity unless
            // changed.
            this.transform.localRotation = _local_rotation;
        }

        #endregion //Unity_Functions

        #region IVRInteractable
        /// <summary>
        /// Like LineScript, every interaction callback is empty, so controller and laser events
        /// change nothing on a sphere.
        /// </summary>
        void IVRInteractable.OnControllerEnter(CollisionParameters collision_parameters)
        {
 
        }
        void IVRInteractable.OnControllerStay(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.OnControllerExit(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.TriggerDownAndCollision(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.TriggerStayAndCollision(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.TriggerUpAndCollision(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.LaserEnter(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.LaserStay(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.LaserExit(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.TriggerDownAndLaser(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.TriggerStayAndLaser(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.TriggerUpAndLaser(CollisionParameters collision_parameters)
        {

        }
        void IVRInteractable.OnLaserPointerMenuClicked(CollisionParameters collision_parameters)
        {

        }
        #endregion
    }
}
