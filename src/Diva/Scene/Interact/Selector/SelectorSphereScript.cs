using Diva.Volume;
using UnityEngine;

namespace Diva.Scene.Interact.Selector
{
    /// <summary>
    /// One sphere of a selection. SelectorInstance places and sizes it, and turns the script and
    /// its collider off while the tool is off.
    /// </summary>
    public class SelectorSphereScript : MonoBehaviour, IVRInteractable
    {
        public uint _label;
        public MeshRenderer _mesh_renderer;
        public Collider _collider;

        public RenderResourceHandle _render_resource_handle { get; set; }

        public void SetColor(Color color)
        {
            _mesh_renderer.material.SetColor(Constants.SHADER_ID_COLOR, color);
        }

        // The controller's events reach the selector through ContextScene, so these do nothing.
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
