/*
 * Circles the object in its parent's XY plane at the given radius, starting at (0, radius, 0) and
 * advancing one radian per second.
 */
using UnityEngine;

public class MoveGameObject : MonoBehaviour
{
    public float radius = 0.5f;
    float theta = 0;

    void Update()
    {
        transform.localPosition = new Vector3(Mathf.Sin(theta), Mathf.Cos(theta), 0) * radius;

        if (theta < 360) {
            theta += Time.deltaTime;
        } else {
            theta = 0;
        }
    }


}
