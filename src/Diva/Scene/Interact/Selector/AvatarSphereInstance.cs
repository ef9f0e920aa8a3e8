using UnityEngine;

namespace Diva.Scene.Interact.Selector
{
    /// <summary>
    /// This rotates the whole selection widget
    /// </summary>
    public class AvatarSphereInstance : MonoBehaviour
    {
        /// <summary>
        /// Set this and the sphere will rotate, sphere inside here of course.
        /// </summary>
        public Transform _surrounding_box = null;

        // Update is called once per frame
        void Update()
        {
            // With no box assigned, the sphere keeps the rotation it last had.
            if (_surrounding_box != null)
            {
                // Only world rotation is copied, every frame; position and scale stay the sphere's
                // own.
                this.transform.rotation = _surrounding_box.rotation;
            }
        }
    }
}
