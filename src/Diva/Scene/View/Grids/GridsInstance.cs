using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Diva.Scene.View.Grids
{
    /// <summary>
    /// Line grids on the volume box's left, bottom and back faces, each face cut in ten along both
    /// of its axes. The root follows the box and starts hidden; the desktop toggles it.
    /// </summary>
    public class GridsInstance : VRFunction
    {
        private const int _divisions = 10;

        public override void Setup()
        {
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            // For the face across each axis (x = -0.5, y = -0.5, z = 0.5), lines along its two
            // other axes u and v.
            List<Vector3> vertices = new List<Vector3>();
            for (int axis = 0; axis < 3; axis++)
            {
                int u = (axis + 1) % 3, v = (axis + 2) % 3;
                for (int i = 0; i <= _divisions; i++)
                {
                    Vector3 start = -0.5f * Vector3.one;
                    start[axis] = axis == 2 ? 0.5f : -0.5f;
                    start[u] = (float)i / _divisions - 0.5f;
                    Vector3 end = start;
                    end[v] = 0.5f;
                    vertices.Add(start);
                    vertices.Add(end);
                    start[u] = -0.5f;
                    start[v] = (float)i / _divisions - 0.5f;
                    end = start;
                    end[u] = 0.5f;
                    vertices.Add(start);
                    vertices.Add(end);
                }
            }

            GameObject grids = new GameObject("Grids");
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.SetIndices(Enumerable.Range(0, vertices.Count).ToArray(), MeshTopology.Lines, 0);
            grids.AddComponent<MeshFilter>().mesh = mesh;
            grids.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diva/Line"));
            grids.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Constants.DIVA_GREY);
            grids.transform.SetParent(_root_gameobject.transform);
            grids.transform.localPosition = Vector3.zero;
            grids.transform.localRotation = Quaternion.identity;
            grids.transform.localScale = Vector3.one;

            _root_gameobject.SetActive(false);
        }
    }
}
