/*
 * Drives one counted marker in a volume. Each frame it pins its transform to a stored local
 * position, rescales itself against the surrounding box's world scale and turns its first child
 * toward the global camera. It also blends its colour toward a target that the collision calls
 * set. SetColor only records the base colour, and nothing changes on screen until
 * SetCollisionColor or UnsetCollisionColor starts a blend. Count groups the label, root object,
 * volume positions and marker scripts that belong to one count.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Diva.Scene.Measure.Counter
{
    public class CountScript : MonoBehaviour, IVRInteractable
    {
        public MeshRenderer _mesh_renderer;
        public int _count_number;
        public uint _label;
        public Count _count;

        public Collider _collider;
        public Transform _surrounding_box;
        public GameObject _renderer_go;
        public Vector3 _local_position;
        public BoxCollider _volume_box_collider;

        public Color _original_color;

        /// <summary>
        /// This is the world-space size the marker should keep; Update divides it by the
        /// surrounding box's scale each frame.
        /// </summary>
        Vector3 sphere_scale = 0.015f * Vector3.one;
        /// <summary>
        /// _previous_color is the last blend target reached and starts as white. Every blend begins
        /// from it, so a call made mid-blend restarts from that colour rather than from the blend
        /// currently on screen.
        /// </summary>
        private Color _previous_color = Constants.DIVA_WHITE;
        private Color _new_color = Constants.DIVA_WHITE;
        private float _color_timer;
        private bool _color_change;

        private Diva.Volume.RenderResourceHandle _render_resource_handle_internal;
        /// <summary>
        /// A plain pass-through to the backing field; nothing else happens on get or set.
        /// </summary>
        public Diva.Volume.RenderResourceHandle _render_resource_handle
        {
            get { return _render_resource_handle_internal; }
            set { _render_resource_handle_internal = value; }
        }

        #region UNITY_METHODS

        void Awake()
        {
            // Shader.Find looks the shader up by name, and the new material belongs to this marker
            // alone rather than being a shared asset.
            _mesh_renderer.material = new Material(Shader.Find("Diva/Line"));
        }

        public void SetColor(Color color)
        {
            // Records the base colour only. The renderer changes when a collision call later
            // blends toward it or toward a darkened copy of it.
            _original_color = color;
        }

        public void SetCollisionColor()
        {
            _color_change = true;
            _color_timer = 0;
            // Darkens by subtracting half of white from every channel, alpha included, so a base
            // of (1, 0.8, 0.6, 1) becomes (0.5, 0.3, 0.1, 0.5).
            _new_color = _original_color - 0.5f * Color.white;
        }

        public void UnsetCollisionColor()
        {
            _color_change = true;
            _color_timer = 0;
            _new_color = _original_color;
        }

        void Update()
        {
            // LERP COLORS
            if (_color_change)
            {
                // LERP COLOR
                _color_timer += 5 * Time.deltaTime;
                // The timer grows by five per second, so a blend takes about 0.2 s; at 60 fps it
                // gains about 0.083 per frame and ends after 12 frames. Color.Lerp clamps t to 1,
                // so any overshoot shows the exact target.
                _renderer_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Color.Lerp(_previous_color, _new_color, _color_timer));
                if (_color_timer >= 1)
                {
                    // Storing the reached target makes it the starting colour of the next blend.
                    _previous_color = _new_color;
                    _color_change = false;
                }
            }

            // UPDATES
            transform.localPosition = _local_position;
            // Divides each axis by the box's world scale: a box lossyScale of (2, 1, 0.5) gives a
            // local scale of (0.0075, 0.015, 0.03). Under a parent carrying that scale, the marker
            // stays 0.015 per axis in world space.
            transform.localScale = new Vector3(sphere_scale.x / _surrounding_box.lossyScale.x, sphere_scale.y / _surrounding_box.lossyScale.y, sphere_scale.z / _surrounding_box.lossyScale.z);
            // Position and rotation are rewritten every frame, so any other change to this
            // transform lasts only until the next Update.
            transform.localRotation = Quaternion.identity;

            // LOOK AT CAMERA
            transform.GetChild(0).LookAt(Globals._camera.transform);
        }

        #endregion

        #region IVRINTERACTABLE

        /// <summary>
        /// Every interface callback is implemented empty, so controller and laser events reaching
        /// this object have no effect here.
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

    /// <summary>
    /// A serializable grouping of one count's label, root object, voxel positions and the marker
    /// scripts that belong to it.
    /// </summary>
    [Serializable]
    public class Count
    {
        public uint _label;
        public GameObject _root_go;
        public List<Vector3> _volume_positions;
        public List<CountScript> _count_scripts;

        public Count() { }
    }
}
