/*
 * Declares IVRInteractable, internal to its assembly, so only types within it can implement it. An
 * implementer holds a RenderResourceHandle and receives thirteen callbacks, each given
 * CollisionParameters, grouped in threes by their Enter/Stay/Exit or Down/Stay/Up names, plus a
 * laser menu click.
 */
using UnityEngine;
using Diva.Interface;
using Diva.Volume;
using Diva.Events;
using Diva.Utilities;
using Valve.VR;

namespace Diva.Scene
{
    internal interface IVRInteractable
    {
        /// <summary>
        /// Both accessors are required, so each implementation must let the handle be assigned as
        /// well as read.
        /// </summary>
        RenderResourceHandle _render_resource_handle { get; set; }

        void OnControllerEnter(CollisionParameters collision_parameters);
            void OnControllerStay(CollisionParameters collision_parameters);
            void OnControllerExit(CollisionParameters collision_parameters);

            void TriggerDownAndCollision(CollisionParameters collision_parameters);
            void TriggerStayAndCollision(CollisionParameters collision_parameters);
            void TriggerUpAndCollision(CollisionParameters collision_parameters);

            void LaserEnter(CollisionParameters collision_parameters);
            void LaserStay(CollisionParameters collision_parameters);
            void LaserExit(CollisionParameters collision_parameters);

            void TriggerDownAndLaser(CollisionParameters collision_parameters);
            void TriggerStayAndLaser(CollisionParameters collision_parameters);
            void TriggerUpAndLaser(CollisionParameters collision_parameters);

            void OnLaserPointerMenuClicked(CollisionParameters collision_parameters);
    }
}
