/*
 * Pulls this object's position toward another transform each frame, blending each axis by its own
 * factor.
 */
using UnityEngine;

namespace Diva.Scene {
    class Follower: MonoBehaviour {
        public Transform _object_to_follow;
        public float _x_factor;
        public float _y_factor;
        public float _z_factor;

        private void Update() {
            // Per axis new = old·(1−f) + target·f: f = 0.5 moves x from 0 toward 10 as 5, then
            // 7.5.
            Vector3 reset = Vector3.Scale(transform.position, new Vector3(1.0f - _x_factor, 1.0f - _y_factor, 1.0f - _z_factor));
            transform.position = reset + Vector3.Scale(_object_to_follow.position, new Vector3(_x_factor, _y_factor, _z_factor));
        }
    }
}
