/*
 * On start, creates a sphere and gives it the material loaded from Resources at
 * Diva/Materials/Line. It then reuses the first submesh's indices as a line strip so the sphere
 * draws as lines.
 */
using UnityEngine;

public class WireframeTest : MonoBehaviour
{
    void Start()
    {
        
        GameObject polhemus_object = GameObject.CreatePrimitive(PrimitiveType.Sphere);

        Renderer ball_renderer = polhemus_object.GetComponent<MeshRenderer>();

        MeshFilter ball_filter = polhemus_object.GetComponent<MeshFilter>();

        ball_renderer.material = Resources.Load("Diva/Materials/Line") as Material;

        ball_filter.mesh.SetIndices(ball_filter.mesh.GetIndices(0), MeshTopology.LineStrip, 0);
    }
}
