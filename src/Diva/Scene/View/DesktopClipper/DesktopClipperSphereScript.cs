using Diva.Scene.Volume;
using UnityEngine;

namespace Diva.Scene.View.DesktopClipper
{
    public class DesktopClipperSphereScript : MonoBehaviour
    {
        #region Member Variables

        // Sphere position and scale.
        public Vector3 _sphere_scale = 0.1f * Vector3.one;

        // Other references not defined externally
        public Transform _surrounding_box;
        public Color _color;
        private Material _material;
        private float _mouse_z_coord;
        private Vector3 _mouse_offset;

        // Global constants.
        private Matrix4x4 _far_away_matrix_positive = Matrix4x4.identity;
        private Matrix4x4 _far_away_matrix_negative = Matrix4x4.identity;
        private Matrix4x4 _matrix_to_send = Matrix4x4.identity;

        // Referencing variables that must be set from the outside.
        public FixedAxis _fixed_axis;
        public int _uniform_id;
        public Vector3 _local_position;
        public Quaternion _local_rotation;
        public VolumeShaderUpdate[] _updaters;

        #endregion

        #region Class Specific Functions

        private void Start()
        {
            _material = transform.GetComponent<MeshRenderer>().material;

            // Identity plus a Z shift of 999 (or -999) in the last column. A point at local z = 0
            // maps to z = 999. This serves as the placeholder for planes whose sphere has not yet
            // sent its own matrix.
            _far_away_matrix_positive.SetColumn(3, new Vector4(0, 0, 999, 0));
            _far_away_matrix_negative.SetColumn(3, new Vector4(0, 0, -999, 0));

            // Every sphere resets all six uniforms, not only its own. Each sphere's Update then
            // sends its own plane.
            for (int volume_index = 0; volume_index < _updaters.Length; volume_index++)
            {
                // Update all the shaders
                _updaters[volume_index].SetMatrix(Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_X_POSITIVE, _far_away_matrix_positive);
                _updaters[volume_index].SetMatrix(Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_X_NEGATIVE, _far_away_matrix_negative);
                _updaters[volume_index].SetMatrix(Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Y_POSITIVE, _far_away_matrix_positive);
                _updaters[volume_index].SetMatrix(Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Y_NEGATIVE, _far_away_matrix_negative);
                _updaters[volume_index].SetMatrix(Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Z_POSITIVE, _far_away_matrix_positive);
                _updaters[volume_index].SetMatrix(Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Z_NEGATIVE, _far_away_matrix_negative);
            }
        }

        // OnMouseDown() is called from: https://docs.unity3d.com/ScriptReference/Collider.OnMouseDown.html
        private void OnMouseDown()
        {
            // Screen depth at press time. GetMouseWorldPosition reuses it, so the cursor is
            // projected at that depth for the whole drag.
            _mouse_z_coord = Globals._camera.WorldToScreenPoint(transform.position).z;
            // Store offset = gameobject world pos - mouse world pos
            _mouse_offset = transform.position - GetMouseWorldPosition();
        }

        // OnMouseUp() is called from: https://docs.unity3d.com/ScriptReference/Collider.OnMouseDown.html
        private void OnMouseUp()
        {
            _material.SetColor(Constants.SHADER_ID_COLOR, _color);
        }

        // OnMouseDrag() is called from: https://docs.unity3d.com/ScriptReference/Collider.OnMouseDown.html
        private void OnMouseDrag()
        {
            // Red (1,0,0,1) + white/1.5 gives about (1.67, 0.67, 0.67, 1.67), a lighter tint. It
            // is reapplied every drag frame, so it outlasts OnMouseExit.
            _material.SetColor(Constants.SHADER_ID_COLOR, _color + Color.white / 1.5f);
            // The offset keeps the grab point under the cursor instead of snapping the sphere
            // centre to it.
            Vector3 mouse_pos = _surrounding_box.InverseTransformPoint(GetMouseWorldPosition() + _mouse_offset);
            // Only update if the position is within the bounds [-0.5, 0.5] otherwise clamp it so it lies exactly in the range.
            switch (_fixed_axis)
            {
                case FixedAxis.X:
                    // Moves the root, not the sphere. The other two axes are forced to 0, so the
                    // plane slides only along its axis. The clamp reaches the face itself, past
                    // the starting inset.
                    transform.parent.localPosition = new Vector3(Mathf.Clamp(mouse_pos.x, -0.5f, 0.5f), 0f, 0f);
                    break;
                case FixedAxis.Y:
                    transform.parent.localPosition = new Vector3(0f, Mathf.Clamp(mouse_pos.y, -0.5f, 0.5f), 0f);
                    break;
                case FixedAxis.Z:
                    transform.parent.localPosition = new Vector3(0f, 0f, Mathf.Clamp(mouse_pos.z, -0.5f, 0.5f));
                    break;
            }
        }

        // OnMouseOver() is called from: https://docs.unity3d.com/ScriptReference/Collider.OnMouseDown.html
        private void OnMouseOver()
        {
            _material.SetColor(Constants.SHADER_ID_COLOR, _color + Color.white / 1.5f);
        }

        // OnMouseExit() is called from: https://docs.unity3d.com/ScriptReference/Collider.OnMouseDown.html
        private void OnMouseExit()
        {
            _material.SetColor(Constants.SHADER_ID_COLOR, _color);
        }

        private Vector3 GetMouseWorldPosition()
        {
            // Pixel coordinates of mouse (x,y).
            Vector3 camera_coordinates = Input.mousePosition;
            // With z = 0 a perspective camera would return its own position for every pixel.
            camera_coordinates.z = _mouse_z_coord; // z coordinate of game object on screen.
            // Convert it to world points.
            return Globals._camera.ScreenToWorldPoint(camera_coordinates);
        }

        private void Update()
        {
            // Position stuff
            transform.localPosition = _local_position;
            // We do not want the texture to deform, we simply want it to apropriately scale on the "render plane"
            transform.localScale = new Vector3(_sphere_scale.x / _surrounding_box.lossyScale.x, _sphere_scale.y / _surrounding_box.lossyScale.y, _sphere_scale.z / _surrounding_box.lossyScale.z);
            transform.localRotation = _local_rotation;

            // Calculate the new world to local matrix
            if (_matrix_to_send != transform.parent.worldToLocalMatrix)
            {
                _matrix_to_send = transform.parent.worldToLocalMatrix;
                for (int volume_index = 0; volume_index < _updaters.Length; volume_index++)
                {
                    // Update the sphere world to local view matrix
                    _updaters[volume_index].SetMatrix(_uniform_id, _matrix_to_send);
                }
            }
        }

        #endregion
    }
}
