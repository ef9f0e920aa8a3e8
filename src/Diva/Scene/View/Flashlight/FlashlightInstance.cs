using UnityEngine;

namespace Diva.Scene.View.Flashlight
{
    /// <summary>
    /// Lights the volume inside a sphere carried at the master controller, or left fixed in the
    /// volume while frozen. The shaders get the sphere as a world-to-local matrix, in which the lit
    /// region is the unit-diameter ball, with the FLASHLIGHT keyword.
    /// </summary>
    public class FlashlightInstance : VRFunction
    {
        private static readonly int SHADER_ID_FLASHLIGHT_WORLD_TO_LOCAL = Shader.PropertyToID("_FlashlightWorldToLocal");

        [Header("Flashlight Specific")]
        public GameObject _flashlight;
        public bool _freeze;
        private float _radius = _default_radius;
        private const float _default_radius = 0.05f, _minimum_radius = 0.01f, _maximum_radius = 0.25f, _radius_step = 0.01f;

        public override void Setup()
        {
            _root_gameobject.transform.SetParent(transform);

            // Outline of a unit-diameter sphere; its scale is the diameter.
            _flashlight = new GameObject("Flashlight");
            Vector3[] vertices = null;
            int[] indices = null;
            Utilities.Math.GetSphereVertices(0.5f, 8, 16, ref vertices, ref indices);
            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.SetIndices(indices, MeshTopology.Lines, 0);
            _flashlight.AddComponent<MeshFilter>().mesh = mesh;
            _flashlight.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diva/Line"));
            _flashlight.transform.SetParent(_root_gameobject.transform);
        }

        public override void Enable()
        {
            // A master controller must be set before Enable.
            AttachToController();
            _flashlight.SetActive(true);
            for (int i = 0; i < _render_volume_info._updaters.Length; ++i)
            {
                _render_volume_info._updaters[i].EnableKeyword("FLASHLIGHT");
            }
        }

        public override void Disable()
        {
            base.Disable();
            _flashlight.transform.SetParent(_root_gameobject.transform);
            _flashlight.SetActive(false);
            for (int i = 0; i < _render_volume_info._updaters.Length; ++i)
            {
                _render_volume_info._updaters[i].DisableKeyword("FLASHLIGHT");
                _render_volume_info._updaters[i].SetMatrix(SHADER_ID_FLASHLIGHT_WORLD_TO_LOCAL, Constants.FAR_AWAY_MATRIX);
            }
            _freeze = false;
        }

        public override void Reset()
        {
            _radius = _default_radius;
            _flashlight.transform.localScale = 2f * _radius * Vector3.one;
        }

        /// <summary>
        /// Frozen, the sphere stays where it is in the volume and moves with it; unfrozen, it goes
        /// back to the controller.
        /// </summary>
        public void FreezeToggle()
        {
            _freeze = !_freeze;
            if (_freeze)
            {
                _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
                _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
                _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
                _flashlight.transform.SetParent(_root_gameobject.transform);
            }
            else
            {
                AttachToController();
            }
        }

        /// <summary>
        /// value is the trackpad's x, from -1 to 1; the radius changes by up to one step and stays
        /// within its limits.
        /// </summary>
        public void AdjustFlashlightRadius(float value)
        {
            _radius = Mathf.Clamp(_radius + value * _radius_step, _minimum_radius, _maximum_radius);
            _flashlight.transform.localScale = 2f * _radius * Vector3.one;
        }

        private void AttachToController()
        {
            _flashlight.transform.SetParent(Globals.GetMasterController().transform);
            _flashlight.transform.localPosition = Globals._controller_offset_vector;
            _flashlight.transform.localRotation = Quaternion.identity;
            _flashlight.transform.localScale = 2f * _radius * Vector3.one;
        }

        void Update()
        {
            if (_flashlight.activeSelf)
            {
                for (int i = 0; i < _render_volume_info._updaters.Length; ++i)
                {
                    _render_volume_info._updaters[i].SetMatrix(SHADER_ID_FLASHLIGHT_WORLD_TO_LOCAL, _flashlight.transform.worldToLocalMatrix);
                }
            }
        }
    }
}
