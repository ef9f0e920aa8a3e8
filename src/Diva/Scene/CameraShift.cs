/*
 * Slides this object's local x toward an offset or back to zero, starting from the local position
 * captured when ShiftCamera was called; y and z stay at their values from that moment.
 */
using UnityEngine;

namespace Diva.Scene
{
    public class CameraShift : MonoBehaviour
    {
        public float _x_shift = 0.5f;
        public float _shift_time = 0.5f;
        private float _timer = 0.0f;
        private bool _shifting = false;

        private Vector3 _target_location;
        private Vector3 _current_location;
        void Awake()
        {

        }

        private void ShiftCamera(bool shift)
        {
            _shifting = true;
            _current_location = transform.localPosition;
            _target_location = new Vector3(shift ? _x_shift : 0.0f, transform.localPosition.y, transform.localPosition.z);
            Debug.Log("ShiftCamera " + shift);
        }

        void FixedUpdate()
        {

            if (_shifting)
            {
                // Progress grows by 3 per second, so a move lasts about a third of a second;
                // Vector3.Lerp clamps the final overshoot past 1, so the object lands exactly on
                // the target.
                _timer += Time.deltaTime * 3f;

                transform.localPosition = Vector3.Lerp(_current_location, _target_location, _timer);


                if (_timer > 1f)
                {
                    _shifting = false;
                    _timer = 0.0f;
                }
            }
        }
    }
}
