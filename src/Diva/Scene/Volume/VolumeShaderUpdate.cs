/*
 * Keeps one brick's material in step with its transform and render settings by writing shader
 * properties. Awake caches the MeshRenderer and sends the box bound, the local position and scale,
 * and the parent's matrices; UpdateUniforms sends the same set again later. Each setter writes one
 * property and does nothing when no renderer was found.
 */
namespace Diva.Scene.Volume
{
    using UnityEngine;


    public class VolumeShaderUpdate : MonoBehaviour
    {
        public MeshRenderer _mesh_renderer;

        /// <summary>
        /// Sent as the box's upper bound; half a unit on each axis by default.
        /// </summary>
        public Vector3 _box_max = 0.5f * Vector3.one;
        public Vector3Int _index = Vector3Int.zero;
        private Vector3 _local_scale = Vector3.one;
        private Vector3 _local_position = Vector3.zero;
        /// <summary>
        /// Starts at 50 but reaches the shader only once SetStepCount or ModulateStepCount runs.
        /// </summary>
        private int _step_count = 50;
        public float _step_modulation_percentage = 1;

        void Awake()
        {
            _mesh_renderer = gameObject.GetComponent<MeshRenderer>();

            // Reading material in Unity gives this renderer its own material copy, so these values
            // apply to this brick alone.
            _mesh_renderer.material.SetVector(Constants.SHADER_ID_BOX_MAX, _box_max);
            _mesh_renderer.material.SetVector(Constants.SHADER_ID_LOCAL_POSITION, gameObject.transform.localPosition);
            _mesh_renderer.material.SetVector(Constants.SHADER_ID_LOCAL_SCALE, gameObject.transform.localScale);

            // Needs a parent transform; the matrices are snapshots, and they stay stale after the
            // parent moves until UpdateUniforms runs.
            _mesh_renderer.material.SetMatrix(Constants.SHADER_ID_CUBE_GROUP_WORLD_TO_LOCAL, transform.parent.worldToLocalMatrix);
            _mesh_renderer.material.SetMatrix(Constants.SHADER_ID_CUBE_GROUP_LOCAL_TO_WORLD, transform.parent.localToWorldMatrix);
        }

        public void UpdateUniforms()
        {
            // Reads position and scale from the transform again, replacing values sent earlier
            // through SetLocalPosition or SetLocalScale.
            _mesh_renderer.material.SetVector(Constants.SHADER_ID_BOX_MAX, _box_max);
            _mesh_renderer.material.SetVector(Constants.SHADER_ID_LOCAL_POSITION, gameObject.transform.localPosition);
            _mesh_renderer.material.SetVector(Constants.SHADER_ID_LOCAL_SCALE, gameObject.transform.localScale);

            _mesh_renderer.material.SetMatrix(Constants.SHADER_ID_CUBE_GROUP_WORLD_TO_LOCAL, transform.parent.worldToLocalMatrix);
            _mesh_renderer.material.SetMatrix(Constants.SHADER_ID_CUBE_GROUP_LOCAL_TO_WORLD, transform.parent.localToWorldMatrix);
        }

        public void EnableKeyword(string keyword)
        {
            if (_mesh_renderer != null)
            {
                _mesh_renderer.material.EnableKeyword(keyword);
            }
        }

        public void DisableKeyword(string keyword)
        {
            if (_mesh_renderer != null)
            {
                _mesh_renderer.material.DisableKeyword(keyword);
            }
        }

        public bool KeywordEnabled(string keyword)
        {
            // Has no null check, so the object must have a MeshRenderer.
            return _mesh_renderer.material.IsKeywordEnabled(keyword);
        }

        public void SetMatrix(int shader_id, Matrix4x4 matrix)
        {
            if (_mesh_renderer != null)
            {
                _mesh_renderer.material.SetMatrix(shader_id, matrix);
            }
        }

        public void SetFloat(int shader_id, float value)
        {
            if (_mesh_renderer != null)
            {
                _mesh_renderer.material.SetFloat(shader_id, value);
            }
        }

        public void SetColor(int shader_id, Color color)
        {
            if (_mesh_renderer != null)
            {
                _mesh_renderer.material.SetColor(shader_id, color);
            }
        }

        public void SetAmbientCoefficient(float value)
        {
            if (_mesh_renderer != null)
            {
                _mesh_renderer.material.SetFloat(Constants.SHADER_ID_AMBIENT_COEFFICIENT, value);
            }
        }

        public void SetDiffusiveCoefficient(float value)
        {
            if (_mesh_renderer != null)
            {
                // Scaled by 50 before sending: 0.2 becomes 10.
                _mesh_renderer.material.SetFloat(Constants.SHADER_ID_DIFFUSION_COEFFICIENT, value * 50);
            }
        }

        public void SetChannelOpacity(uint channel_id, float value)
        {
            if (_mesh_renderer != null)
            {
                // Only channels 1 to 4 map to a property; any other id is ignored.
                switch (channel_id)
                {
                    case 1:
                        _mesh_renderer.material.SetFloat(Constants.SHADER_ID_CHANNEL_1_OPACITY, value);
                        break;
                    case 2:
                        _mesh_renderer.material.SetFloat(Constants.SHADER_ID_CHANNEL_2_OPACITY, value);
                        break;
                    case 3:
                        _mesh_renderer.material.SetFloat(Constants.SHADER_ID_CHANNEL_3_OPACITY, value);
                        break;
                    case 4:
                        _mesh_renderer.material.SetFloat(Constants.SHADER_ID_CHANNEL_4_OPACITY, value);
                        break;
                    default:
                        break;
                }
            }
        }

        public void SetStepCount(uint value)
        {
            if (_mesh_renderer != null)
            {
                // Clamped before it is stored, so GetStepCount returns the clamped count. This
                // sends the unmodulated count even after a modulation, while
                // _step_modulation_percentage keeps its old value.
                _step_count = (int)Mathf.Clamp(value, Constants.MIN_STEPS, Constants.MAX_STEPS);

                _mesh_renderer.material.SetInt(Constants.SHADER_ID_STEP_COUNT, _step_count);
            }
        }

        public int GetStepCount()
        {
            // Returns the base count, not the modulated count sent by ModulateStepCount.
            return _step_count;
        }

        public void ModulateStepCount(float percent)
        {
            if (_mesh_renderer != null)
            {
                _step_modulation_percentage = percent;

                // Scales the stored count without changing it and truncates: a count of 50 at 0.5
                // sends 25, and at 0.33 sends 16.
                _mesh_renderer.material.SetInt(Constants.SHADER_ID_STEP_COUNT, (int)(_step_count * _step_modulation_percentage));
            }
        }

        public void SetLocalScale(Vector3 value)
        {
            if (_mesh_renderer != null)
            {
                _local_scale = value;

                _mesh_renderer.material.SetVector(Constants.SHADER_ID_LOCAL_SCALE, value);
            }
        }

        public void SetLocalPosition(Vector3 value)
        {
            if (_mesh_renderer != null)
            {
                _local_position = value;

                _mesh_renderer.material.SetVector(Constants.SHADER_ID_LOCAL_POSITION, value);
            }
        }
    }
}
