using UnityEngine;

namespace Diva.Scene.IndicatorArrow
{
    /// <summary>
    /// Kept in front of the camera; while the target is off screen, _arrow turns in the view's
    /// plane towards it, and it is hidden while the target is on screen.
    /// </summary>
    public class IndicatorArrowInstance : MonoBehaviour
    {
        public GameObject _arrow;
        private GameObject _target;
        private const float _distance = 0.5f;

        public void SetTarget(GameObject target)
        {
            _target = target;
        }

        void LateUpdate()
        {
            if (_target == null)
            {
                return;
            }
            Transform camera = Globals._camera.transform;
            transform.position = camera.position + _distance * camera.forward;
            transform.rotation = camera.rotation;

            // Viewport coordinates run from 0 to 1 across the screen. Behind the camera the
            // projection is mirrored, so the direction is turned around.
            Vector3 viewport_point = Globals._camera.WorldToViewportPoint(_target.transform.position);
            bool on_screen = viewport_point.z > 0 && viewport_point.x >= 0 && viewport_point.x <= 1 && viewport_point.y >= 0 && viewport_point.y <= 1;
            _arrow.SetActive(!on_screen);
            Vector2 direction = new Vector2(viewport_point.x - 0.5f, viewport_point.y - 0.5f) * (viewport_point.z < 0 ? -1f : 1f);
            _arrow.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }
    }
}
