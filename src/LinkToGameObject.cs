/*
 * While target is set, each frame turns this object to face the camera and places it 0.02 units
 * from target toward the camera, whatever the camera's distance.
 */
using Diva;
using UnityEngine;

public class LinkToGameObject : MonoBehaviour
{
    public GameObject target;
    MeshFilter mesh_filter;
    Mesh mesh;
    
    Vector3 direction_to_camera;

    bool activated;

    void Update()
    {
        if (target != null) {

            transform.LookAt(Globals._camera.transform);
            
            // to make the line orient towards the camera.
            direction_to_camera = Vector3.Normalize(Globals._camera.transform.position - target.transform.position);
            transform.position = target.transform.position + direction_to_camera / 50;
        }
    }
}
