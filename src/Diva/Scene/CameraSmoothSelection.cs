/*
 * Eases the transform's world rotation and position toward requested targets over about half a
 * second each, with the two motions running independently. Each request records the current pose
 * as its start, sets its flag and enables the component. FixedUpdate advances whichever motions
 * are active and disables the component once neither is, so it does no per-step work while idle.
 */
using UnityEngine;

namespace Diva.Scene
{
    public class CameraSmoothSelection : MonoBehaviour
    {
        private Vector3 translate_target = Vector3.zero;
        private Vector3 translate_current = Vector3.zero;
        private Quaternion rotation_target = Quaternion.identity;
        private Quaternion rotation_current = Quaternion.identity;

        private bool rotating = false;
        private bool translating = false;

        private float translate_progress = 0f;
        private float rotate_progress = 0f;
        /// <summary>
        /// Progress is not reset here, so a request made mid-motion carries on from the progress
        /// already reached, now between the new start and target.
        /// </summary>
        public void SmoothRotation(Quaternion q)
        {
            rotation_target = q;
            rotation_current = this.transform.rotation;
            rotating = true;
            this.enabled = true;
        }

        public void SmoothTranslate(Vector3 t)
        {
            translate_target = t;
            translate_current = this.transform.position;
            translating = true;
            this.enabled = true;
        }
        void FixedUpdate()
        {
            if (rotating)
            {
                // At 2 per second a motion takes about 0.5 s; with a 0.02 s step that is 0.04 per
                // step, and Slerp clamps the overshoot past 1 onto the target.
                rotate_progress += 2f * Time.deltaTime;
                this.transform.rotation = Quaternion.Slerp(rotation_current, rotation_target, rotate_progress);
                if (rotate_progress > 1f)
                {
                    rotate_progress = 0f;
                    rotating = false;
                }
            }
            if (translating)
            {
                translate_progress += 2f * Time.deltaTime;
                this.transform.position = Vector3.Lerp(translate_current, translate_target, translate_progress);
                if (translate_progress > 1f)
                {
                    translate_progress = 0f;
                    translating = false;
                }
            }
            if (!rotating && !translating)
            {
                this.enabled = false;
            }
        }
    }
}
