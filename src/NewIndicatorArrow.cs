/*
 * Once SetCamera and SetTarget have supplied a camera and target, each LateUpdate shows the arrow
 * and records the target's viewport and screen positions. It also computes the angle from the
 * viewport centre to the target, plus offset, and turns the arrow toward the target.
 */
using UnityEngine;

public class NewIndicatorArrow : MonoBehaviour
{
    public GameObject _target;

    public GameObject _arrow;

    public Vector3 screen_point;

    public Vector2 screen_center;

    public Vector3 viewport_point;

    public Camera vr_camera;

    public float offset;

    public float angle;

    public void SetCamera(Camera cam) {
        vr_camera = cam;
    }

    public void SetTarget(GameObject target) {
        _target = target;
    }

    void LateUpdate()
    {
        if (_target != null && vr_camera != null) {

            viewport_point = vr_camera.WorldToViewportPoint(_target.transform.position);
            screen_point = vr_camera.WorldToScreenPoint(_target.transform.position);
            screen_center = new Vector2(vr_camera.pixelWidth / 2f, vr_camera.pixelHeight / 2f);

            _arrow.SetActive(true);

            // viewport has the dimensions (0 <= x <= 1),(0 <= y <= 1)
            // point center is now(0.5, 0.5)

            Vector2 fromWhereToWhere = (Vector2)(viewport_point - 0.5f*Vector3.one);

            // Atan2 of the centred viewport point: a target at viewport (1, 0.5) gives 0 degrees
            // and one at (0.5, 1) gives 90, before offset is added.
            angle = Mathf.Atan2(fromWhereToWhere.y, fromWhereToWhere.x)*Mathf.Rad2Deg + offset;

            _arrow.transform.LookAt(_target.transform);

            _arrow.transform.localRotation = new Quaternion(0, 0, _arrow.transform.rotation.z, _arrow.transform.rotation.w);
        }
    }
}
