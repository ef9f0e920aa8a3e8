/*
 * Turns the controller into a movable clipping plane for the volume renderer. Setup builds a
 * hidden line-drawn quad under a root object. Enable hangs the quad off the master controller and
 * turns on the CLIPPING_PLANE keyword on every updater; Disable undoes both and sets the far-away
 * matrix globally. Each frame, Update sends the plane's world-to-local matrix to the updaters
 * while the controller is inside the volume or the plane is frozen, and the far-away matrix
 * otherwise. FreezeToggle pins the plane to the volume or releases it, and FixedUpdate then eases
 * a released plane back to the controller offset.
 */
using UnityEngine;
using UnityEngine.UI;

using Valve.VR;


namespace Diva.Scene.View.Clipper
{
    public class BasicClipperInstance : VRFunction
    {
        #region Internal variables

        /// <summary>
        /// Scale of the plane object. It is reassigned whenever the plane goes back under the
        /// controller, because SetParent keeps the world pose by default and so changes local
        /// scale.
        /// </summary>
        private Vector3 _plane_scale = new Vector3(0.1f, 0.1f, 1.0f);
        #endregion

        #region Editor variables
        [Header("Basic Clipper Specific")]
        public GameObject _clipping_planes;
        /// <summary>
        /// When true, Update keeps sending the plane's matrix even with the controller outside the
        /// volume. FreezeToggle flips it and Disable clears it.
        /// </summary>
        public bool _freeze;
        private float _trigger_time;
        #endregion


        /// <summary>
        /// Set by FreezeToggle on release. While it is true, FixedUpdate eases the plane toward the
        /// controller offset until _unfrozen_time passes _time_to_freeze.
        /// </summary>
        private bool _unfrozen;
        private float _unfrozen_time;

        /// <summary>
        /// Seconds after release at which easing stops. The lerp factor already reaches 1 after one
        /// second, so the plane sits on the offset for the rest of that time.
        /// </summary>
        const float _time_to_freeze = 2f;

        #region VR Function overrides
        public override void Setup()
        {
            // Setup root gameobject
            _root_gameobject.AddComponent<ToggleClippingKeyword>();
            _root_gameobject.transform.localPosition = Vector3.zero;
            _root_gameobject.transform.localRotation = Quaternion.identity;
            _root_gameobject.transform.localScale = Vector3.one;

            // Setup dependents
            _clipping_planes = new GameObject("Basic Clipper");
            _clipping_planes.transform.SetParent(_root_gameobject.transform);
            // Enable replaces this pose, so it only holds while the plane sits under the root.
            _clipping_planes.transform.localPosition = new Vector3(0, 0, -999f);
            _clipping_planes.transform.localRotation = Quaternion.identity;
            _clipping_planes.transform.localScale = _plane_scale;
            MeshRenderer renderer = _clipping_planes.AddComponent<MeshRenderer>();
            MeshFilter mesh = _clipping_planes.AddComponent<MeshFilter>();
            Mesh m = new Mesh();
            // Quad vertices drawn as a line list. FreezeToggle swaps the index list on this same
            // mesh, using _x_line_indices while frozen and _quad_line_indices on release.
            m.vertices = Backend._quad_vertices;
            m.SetIndices(Backend._quad_line_indices, MeshTopology.Lines, 0);
            mesh.mesh = m;
            renderer.material = new Material(Shader.Find("Diva/Line"));
            renderer.material.SetColor(Constants.SHADER_ID_COLOR, Color.white);
            _clipping_planes.SetActive(false);

            // The root goes under this component only after its child is built. The plane stays
            // inactive until Enable runs.
            _root_gameobject.transform.SetParent(transform);
            _root_gameobject.SetActive(true);
        }

        public override void Disable()
        {
            // Set state back so next time we start from fresh
            _clipping_planes.transform.SetParent(transform);
            _clipping_planes.SetActive(false);
            _root_gameobject.SetActive(false);
            // Pairs with Enable, which adds the keyword back to each updater.
            Shader.SetGlobalMatrix(Constants.SHADER_ID_CONTROLLER_WORLD_TO_LOCAL, Constants.FAR_AWAY_MATRIX);


            for (int i = 0; i < _render_volume_info._updaters.Length; ++i)
            {
                _render_volume_info._updaters[i].DisableKeyword("CLIPPING_PLANE");
            }
            _trigger_time = 0.0f;
            _freeze = false;
        }

        public override void Enable()
        {

            // Reparenting first and then assigning local values puts the plane exactly at the
            // controller offset with identity rotation, whatever its earlier pose.
            _clipping_planes.transform.SetParent(Globals.GetMasterController().transform);
            _clipping_planes.transform.localPosition = Globals._controller_offset_vector;
            _clipping_planes.transform.localRotation = Quaternion.identity;
            _clipping_planes.transform.localScale = _plane_scale;
            // Deactivating before activating makes OnEnable run on the object's components even if
            // it was already active.
            _clipping_planes.SetActive(false);
            _clipping_planes.SetActive(true);
            _root_gameobject.SetActive(true);
            for (int i = 0; i < _render_volume_info._updaters.Length; ++i)
            {
                _render_volume_info._updaters[i].EnableKeyword("CLIPPING_PLANE");
            }
        }

        public override void Reset()
        {

        }
        #endregion

        /// <summary>
        /// Freezing copies the box's pose to the root, puts the root under the box's parent, then
        /// hangs the plane on the root. SetParent keeps world poses, so the plane stays where it
        /// was and from then on moves with the volume. Releasing returns the plane to the
        /// controller at its current world pose and sets _unfrozen so FixedUpdate eases it to the
        /// offset.
        /// </summary>
        public void FreezeToggle()
        {
            _freeze = !_freeze;
            if (_freeze)
            {
                _unfrozen = false;
                _unfrozen_time = 0f;
                _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
                _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
                _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
                _clipping_planes.transform.SetParent(_root_gameobject.transform);
                MeshFilter filter = _clipping_planes.GetComponent<MeshFilter>();
                filter.mesh.SetIndices(Backend._x_line_indices, MeshTopology.Lines, 0);
            }
            else
            {
                _unfrozen = true;
                _clipping_planes.transform.SetParent(Globals.GetMasterController().transform);
                _clipping_planes.transform.localScale = _plane_scale;
                MeshFilter filter = _clipping_planes.GetComponent<MeshFilter>();
                filter.mesh.SetIndices(Backend._quad_line_indices, MeshTopology.Lines, 0);
            }
        }
        /// <summary>
        /// Writes the same matrix to every updater; an empty _updaters array leaves nothing set.
        /// </summary>
        void SetMatrix(int shader_id, Matrix4x4 matrix)
        {
            for (int i = 0; i < _render_volume_info._updaters.Length; ++i)
            {
                _render_volume_info._updaters[i].SetMatrix(shader_id, matrix);
            }
        }
        void Update()
        {
            // In case Master Controller is not set, do nothing.
            if (Globals.GetMasterController() != null && _clipping_planes.activeSelf)
            {
                // Freezing keeps the plane's matrix active even after the controller leaves the
                // volume.
                if (_render_volume_info._box_interaction._controller_inside_volume || _freeze)
                {
                    SetMatrix(Constants.SHADER_ID_CONTROLLER_WORLD_TO_LOCAL, _clipping_planes.transform.worldToLocalMatrix);
                }
                else
                {
                    SetMatrix(Constants.SHADER_ID_CONTROLLER_WORLD_TO_LOCAL, Constants.FAR_AWAY_MATRIX);
                }

            }
        }

        /// <summary>
        /// The lerp factor is the total time since release, not a per-step fraction. With a 0.02 s
        /// step it runs 0.02, 0.04 and so on, hits 1 after 50 steps and snaps the plane onto the
        /// offset. Easing stops once the total passes 2.
        /// </summary>
        void FixedUpdate()
        {
            if (_unfrozen)
            {
                _unfrozen_time += Time.deltaTime;
                _clipping_planes.transform.localPosition = Vector3.Lerp(_clipping_planes.transform.localPosition, Globals._controller_offset_vector, _unfrozen_time);
                _clipping_planes.transform.localRotation = Quaternion.Lerp(_clipping_planes.transform.localRotation, Quaternion.identity, _unfrozen_time);
                if (_unfrozen_time > _time_to_freeze)
                {
                    _unfrozen_time = 0;
                    _unfrozen = false;
                }
            }
        }
    }

    /// <summary>
    /// Value type pairing a plane number with a local position and rotation; the constructor sets
    /// all three fields.
    /// </summary>
    public struct ClippingPlane
    {
        public Vector3 _local_position;
        public Quaternion _local_rotation;
        public uint _plane_number;

        public ClippingPlane(uint n, Vector3 lp, Quaternion q)
        {
            _plane_number = n;
            _local_position = lp;
            _local_rotation = q;
        }
    }
}
