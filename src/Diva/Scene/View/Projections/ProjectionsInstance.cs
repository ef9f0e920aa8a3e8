/*
 * Manages a projection tool's wireframe avatar, carried on the master controller, and a
 * screen-space overlay that shows a 256 × 256 projection texture. Setup builds the hidden overlay,
 * the texture and three line meshes (plane, sphere and cylinder), with the plane as the starting
 * avatar. SetProjectionShape swaps which mesh is the active avatar. The Enable overload attaches
 * that avatar to the controller and shows the overlay, and Disable hides both and returns the
 * avatar under this object. SetProjectionData fills the texture from RGBA floats, and
 * ToggleProjectionType cycles the projection type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Diva.Utilities;
using Diva.Compute;
using Diva.Volume;

namespace Diva.Scene.View.Projections {    
    public class ProjectionsInstance : VRFunction
    {        
        [Header("Projections Specific")]
        public ProjectionShape _projection_shape;

        // Line Renders to represent the shapes to which projections are mapped.
        private GameObject _sphere;
        private GameObject _cylinder;
        private GameObject _plane;
        /// <summary>
        /// The mesh currently in use, always one of _plane, _sphere or _cylinder; it starts as
        /// _plane in Setup.
        /// </summary>
        private GameObject _projection_avatar;
        public GameObject _projection_overlay_widget_prefab;
        public GameObject _projection_overlay_widget_go;
        private ProjectionOverlayInstance _projection_overlay_instance;
        /// <summary>
        /// Pixels written by SetProjectionData and sampled by the overlay's thumbnail material.
        /// </summary>
        private Texture2D _projection_texture;
        /// <summary>
        /// Texture width and height in pixels; SetProjectionData accepts only arrays of size × size
        /// × 4 floats.
        /// </summary>
        private int _projection_texture_size = 256;
        private const float _increment = .02f;
        
        public ProjectionType _projection_type = ProjectionType.MAX;
        public override void Setup()
        {
            _root_gameobject.transform.SetParent(this.transform);
            _projection_shape = ProjectionShape.PLANAR;
            _projection_type = ProjectionType.MAX;

            // Setup the projection overlay (which holds information about the projections)
            _projection_overlay_widget_go = Instantiate(_projection_overlay_widget_prefab);
            _projection_overlay_instance = _projection_overlay_widget_go.GetComponent<ProjectionOverlayInstance>();
            // The overlay stays hidden until the Enable overload shows it.
            _projection_overlay_widget_go.SetActive(false);

            _projection_texture = new Texture2D(_projection_texture_size, _projection_texture_size);
            // Clamp keeps edge pixels from wrapping round to the opposite edge when sampled.
            _projection_texture.wrapMode = TextureWrapMode.Clamp;

            // Set the default shader for the projection.
            _projection_overlay_instance._projection.material = new Material(Shader.Find("Diva/ProjectionThumbnailTexture"));
            _projection_overlay_instance._projection.material.SetTexture(Constants.SHADER_ID_MAIN_TEX, _projection_texture);

            // The avatars are parked under this object, inactive, until SetProjectionShape or
            // Enable moves one onto the controller.
            _sphere = CreateSphereGameObject();
            _sphere.transform.SetParent(this.transform);
            _sphere.transform.rotation = Quaternion.identity;
            _sphere.transform.localPosition = Vector3.zero;
            _sphere.transform.localScale = 0.1f * Vector3.one;
            _sphere.SetActive(false);

            _cylinder = CreateCylinderGameObject();
            _cylinder.transform.SetParent(this.transform);
            _cylinder.transform.rotation = Quaternion.identity;
            _cylinder.transform.localPosition = Vector3.zero;
            _cylinder.transform.localScale = new Vector3(0.1f, 0.1f, 0.25f);
            _cylinder.SetActive(false);

            _plane = new GameObject("Plane");
            _plane.transform.SetParent(this.transform);
            MeshRenderer mr = _plane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            MeshFilter mf = _plane.AddComponent(typeof(MeshFilter)) as MeshFilter;

            // The plane is drawn as an outline: the shared quad vertices from Backend are joined
            // with line topology.
            Mesh board_mesh = new Mesh();
            board_mesh.vertices = Backend._quad_vertices;
            board_mesh.SetIndices(Backend._quad_line_indices, MeshTopology.Lines, 0);
            mf.mesh = board_mesh;

            _plane.transform.rotation = Quaternion.identity;
            _plane.transform.localPosition = Vector3.zero;
            _plane.transform.localScale = 0.2f * Vector3.one;
            mr.material = new Material(Shader.Find("Diva/Line"));
            _plane.SetActive(false);

            // The plane is the default shape, which matches the PLANAR value set above.
            _projection_avatar = _plane;
        }
        
        public override void Reset() { }
        public override void Enable() { }
        /// <summary>
        /// Builds a wireframe tube of radius 0.5 along +z from 25 rings at z = d / 25 (0 to 0.96),
        /// each with 50 segments, plus one axis line from z = 0 to 1. Lines topology joins
        /// consecutive index pairs, so each segment stores both of its ends as new vertices, giving
        /// 25 × 50 × 2 + 2 = 2502 vertices.
        /// </summary>
        private GameObject CreateCylinderGameObject()
        {
            GameObject cylinder = new GameObject("Cylinder");
            MeshRenderer mr = cylinder.AddComponent<MeshRenderer>();
            MeshFilter mf = cylinder.AddComponent<MeshFilter>();

            List<Vector3> points = new List<Vector3>();
            List<int> indices = new List<int>();
            int index = 0;
            int num_points = 50;
            float radius = 0.5f;


            float x, y;
            int depth = 25;
            for (int d = 0; d < depth; d++)
            {
                for (int div = 0; div < num_points; div++)
                {
                    // Sin for x and cos for y start each ring at (0, 0.5). The second point is the
                    // next step round, which wraps back to the ring's start when div = 49.
                    x = (radius * Mathf.Sin(2 * Mathf.PI * div / num_points));
                    y = (radius * Mathf.Cos(2 * Mathf.PI * div / num_points));
                    points.Add(new Vector3(x, y, (float)d / depth));
                    indices.Add(index++);

                    x = (radius * Mathf.Sin(2 * Mathf.PI * (div + 1) / num_points));
                    y = (radius * Mathf.Cos(2 * Mathf.PI * (div + 1) / num_points));
                    points.Add(new Vector3(x, y, (float)d / depth));
                    indices.Add(index++);
                }
            }
            points.Add(new Vector3(0, 0, 0));
            indices.Add(index++);

            points.Add(new Vector3(0, 0, 1));
            indices.Add(index++);

            mf.mesh.vertices = points.ToArray();
            mf.mesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
            mr.material = new Material(Shader.Find("Diva/Line"));
            return cylinder;
        }
        /// <summary>
        /// Builds a wireframe sphere of radius 0.5 from 25 latitude rings at polar angle π × div /
        /// 25. They run from the +z pole (div 0, a ring of zero radius) to z ≈ −0.496 (div 24).
        /// Each ring has 50 segments with both ends stored, giving 2500 vertices.
        /// </summary>
        private GameObject CreateSphereGameObject()
        {            
            GameObject sphere = new GameObject("Sphere");
            MeshRenderer mr = sphere.AddComponent<MeshRenderer>();
            MeshFilter mf = sphere.AddComponent<MeshFilter>();

            List<Vector3> points = new List<Vector3>();
            List<int> indices = new List<int>();
            int index = 0;
            int num_points = 50;
            float radius = 0.5f;
            
            float x, y, z;
            int half_div = 25;
            for (int div = 0; div < half_div; div++)
            {
                for (int i = 0; i < num_points; i++)
                {
                    x = (radius * Mathf.Sin(Mathf.PI * div / half_div) * Mathf.Cos(2 * Mathf.PI * i / num_points));
                    y = (radius * Mathf.Sin(Mathf.PI * div / half_div) * Mathf.Sin(2 * Mathf.PI * i / num_points));
                    z = (radius * Mathf.Cos(Mathf.PI * div / half_div));
                    points.Add(new Vector3(x, y, z));
                    indices.Add(index++);

                    x = (radius * Mathf.Sin(Mathf.PI * div / half_div) * Mathf.Cos(2 * Mathf.PI * (i + 1) / num_points));
                    y = (radius * Mathf.Sin(Mathf.PI * div / half_div) * Mathf.Sin(2 * Mathf.PI * (i + 1) / num_points));
                    z = (radius * Mathf.Cos(Mathf.PI * div / half_div));
                    points.Add(new Vector3(x, y, z));
                    indices.Add(index++);
                }
            }

            mf.mesh.vertices = points.ToArray();
            mf.mesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
            mr.material = new Material(Shader.Find("Diva/Line"));
            return sphere;
        }

        /// <summary>
        /// Records the shape and makes the matching mesh the avatar, attached at the controller's
        /// origin. The old avatar is first moved back under this object and hidden, so it never
        /// stays on the controller. A value other than the three shapes leaves the old avatar
        /// active but under this object.
        /// </summary>
        public void SetProjectionShape(ProjectionShape shape)
        {
            _projection_shape = shape;

            _projection_avatar.transform.SetParent(this.transform);

            GameObject controller = Globals.GetMasterController();

            if (_projection_shape == ProjectionShape.PLANAR)
            {
                _projection_avatar.SetActive(false);
                _projection_avatar = _plane;
                _projection_avatar.SetActive(true);                
                _projection_avatar.transform.SetParent(controller.transform);
                // Setting the world rotation to the controller's after parenting gives an identity
                // local rotation.
                _projection_avatar.transform.rotation = controller.transform.rotation;
                _projection_avatar.transform.localPosition = Vector3.zero;
                _projection_avatar.transform.localScale = 0.2f * Vector3.one;
            }
            else if (_projection_shape == ProjectionShape.SPHERICAL)
            {
                _projection_avatar.SetActive(false);
                _projection_avatar = _sphere;
                _projection_avatar.SetActive(true);
                _projection_avatar.transform.SetParent(controller.transform);
                _projection_avatar.transform.rotation = controller.transform.rotation;
                _projection_avatar.transform.localPosition = Vector3.zero;
                _projection_avatar.transform.localScale = 0.1f * Vector3.one;
            }
            else if (_projection_shape == ProjectionShape.CYLINDRICAL)
            {
                _projection_avatar.SetActive(false);
                _projection_avatar = _cylinder;
                _projection_avatar.SetActive(true);
                _projection_avatar.transform.SetParent(controller.transform);
                _projection_avatar.transform.rotation = controller.transform.rotation;
                _projection_avatar.transform.localPosition = new Vector3(0, 0, 0);
                // The scales used on the controller differ from Setup's, so the avatar size is set
                // here each time.
                _projection_avatar.transform.localScale = new Vector3(0.05f, 0.05f, 0.1f); ;
            }
        }
        /// <summary>
        /// Cycles MAX → SUMMATION → AVERAGE → MIN → MAX; any other value is left unchanged.
        /// </summary>
        public void ToggleProjectionType()
        {
            if (_projection_type == ProjectionType.MAX)
            {
                _projection_type = ProjectionType.SUMMATION;
            }
            else if (_projection_type == ProjectionType.SUMMATION)
            {
                _projection_type = ProjectionType.AVERAGE;
            }
            else if (_projection_type == ProjectionType.AVERAGE)
            {
                _projection_type = ProjectionType.MIN;
            }
            else if (_projection_type == ProjectionType.MIN)
            {
                _projection_type = ProjectionType.MAX;
            }
        }
        /// <summary>
        /// Copies a flat float array into the texture. With the 256 × 256 texture the length must
        /// be exactly 262,144 (four floats per pixel); any other length is ignored and the texture
        /// keeps its old pixels.
        /// </summary>
        public void SetProjectionData(float[] projection)
        {
            int num_texture_values = _projection_texture.width * _projection_texture.height * 4;
            if (projection.Length != num_texture_values)
                return;

            ColorArray color_array = new ColorArray();
            color_array.float_colors = projection;

            // Apply uploads the changed pixels to the GPU, so the overlay shows them.
            _projection_texture.SetPixels(color_array.colors);
            _projection_texture.Apply();            
        }        
        /// <summary>
        /// Overload that shows the tool, where the Enable override is empty. It moves the avatar to
        /// the master controller's origin and makes the overlay render in front of the main camera.
        /// </summary>
        public void Enable(Diva.Volume.Volume volume, uint controller_id)
        {
            _projection_avatar.transform.SetParent(Globals.GetMasterController().transform);
            _projection_avatar.transform.rotation = Globals.GetMasterController().transform.rotation;
            _projection_avatar.transform.localPosition = Vector3.zero;
            _projection_avatar.SetActive(true);

            _projection_overlay_widget_go.GetComponent<Canvas>().worldCamera = Globals._camera;
            _projection_overlay_widget_go.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            // In ScreenSpaceCamera mode the canvas sits this many units in front of
            // Globals._camera and so follows the view.
            _projection_overlay_widget_go.GetComponent<Canvas>().planeDistance = 0.5f;
            _projection_overlay_widget_go.SetActive(true);            
        }        
        /// <summary>
        /// Hides the overlay and parks the avatar back under this object, so it stops following the
        /// controller.
        /// </summary>
        public override void Disable()
        {
            base.Disable();

            _projection_overlay_widget_go.SetActive(false);
            _projection_avatar.transform.SetParent(this.transform);
            _projection_avatar.SetActive(false);
        }        
    }
}
