using UnityEngine;

namespace Diva.Scene.View.Scaler
{
    /// <summary>
    /// Spheres at the corners of the volume box, shown by the desktop toggle, and the scaling of a
    /// grabbed object: while the hand that grabbed it holds it, the object's scale follows the
    /// master controller's distance from that hand, relative to the distance when it was grabbed.
    /// </summary>
    public class ScalerInstance : VRFunction
    {
        private GameObject[] _spheres;
        private Vector3 _sphere_scale = 0.02f * Vector3.one;
        private Transform _scaled, _hand;
        private Vector3 _grab_scale;
        private float _grab_distance, _grab_factor;
        // The scale factor given so far, 1 before any scaling
        private float _scale = 1f;

        public override void Setup()
        {
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            _spheres = new GameObject[Backend._cube_vertices.Length];
            for (int i = 0; i < _spheres.Length; i++)
            {
                _spheres[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                _spheres[i].name = "Corner " + i;
                _spheres[i].transform.SetParent(_root_gameobject.transform);
                _spheres[i].transform.localPosition = Backend._cube_vertices[i];
                _spheres[i].transform.localRotation = Quaternion.identity;
                _spheres[i].transform.localScale = new Vector3(_sphere_scale.x / _root_gameobject.transform.lossyScale.x, _sphere_scale.y / _root_gameobject.transform.lossyScale.y, _sphere_scale.z / _root_gameobject.transform.lossyScale.z);
            }
            SetSphereColor(Constants.DIVA_WHITE);
            _root_gameobject.SetActive(false);
        }

        public void TriggerClicked(GameObject colliding_go)
        {
            // The grab has already parented the object to the hand.
            _scaled = colliding_go.transform;
            _hand = _scaled.parent;
            _grab_scale = _scaled.localScale;
            _grab_distance = Vector3.Distance(Globals.GetMasterController().transform.position, _hand.position);
            _grab_factor = _scale;
        }

        public void TriggerUnclicked(GameObject colliding_go)
        {
            _scaled = null;
        }

        public void ControllerEnter(GameObject colliding_go)
        {
            SetSphereColor(Constants.DIVA_ORANGE);
        }

        public void ControllerExit(GameObject colliding_go)
        {
            SetSphereColor(Constants.DIVA_WHITE);
        }

        public float GetScale()
        {
            return _scale;
        }

        void Update()
        {
            if (_scaled != null && _scaled.parent == _hand)
            {
                float factor = Vector3.Distance(Globals.GetMasterController().transform.position, _hand.position) / _grab_distance;
                _scaled.localScale = factor * _grab_scale;
                _scale = factor * _grab_factor;
            }
        }

        private void SetSphereColor(Color color)
        {
            foreach (GameObject sphere in _spheres)
            {
                sphere.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, color);
            }
        }
    }
}
