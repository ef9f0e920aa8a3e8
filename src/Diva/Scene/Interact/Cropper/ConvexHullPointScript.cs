using Diva.Volume;
using UnityEngine;

namespace Diva.Scene.Interact.Cropper
{
    /// <summary>
    /// One point of a label's hull. Every frame it keeps its place and a fixed world size whatever
    /// the box's scale. _number is the label.
    /// </summary>
    public class ConvexHullPointScript : MonoBehaviour, IVRInteractable
    {
        public uint _number;
        public Collider _collider;
        public GameObject _renderer_go;
        public Transform _surrounding_box;
        public GameObject _volume_go;
        public Vector3 _local_position;

        private Vector3 _sphere_scale = 0.01f * Vector3.one;

        public RenderResourceHandle _render_resource_handle { get; set; }

        public void SetColor(Color color)
        {
            // Reading material gives this renderer its own copy, so only this point changes color.
            _renderer_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, color);
        }

        void Update()
        {
            // This is set again every frame, so the point goes back to _local_position whatever
            // moved it.
            transform.localPosition = _local_position;
            // Dividing by the box's world scale cancels it for a child of the box. A box scale of
            // (2, 4, 0.5) gives a local scale of (0.005, 0.0025, 0.02), which is 0.01 in the
            // world. A zero box scale on any axis gives an infinite local scale.
            transform.localScale = new Vector3(_sphere_scale.x / _surrounding_box.lossyScale.x, _sphere_scale.y / _surrounding_box.lossyScale.y, _sphere_scale.z / _surrounding_box.lossyScale.z);
        }

        // The controller's events reach the cropper through ContextScene, so these do nothing.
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
    }
}
