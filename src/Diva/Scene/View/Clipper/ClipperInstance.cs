/*
 * Runs three clipping planes for one render volume in VR. A plane either follows the master
 * controller or is frozen under a root that copies the volume's surrounding box pose. Each frame,
 * Update sends every plane's world-to-local matrix to the volume's shader updaters, or a far-away
 * matrix for planes that must not clip. The CLIPPING_PLANE keyword is switched on and off with the
 * tool. Setup must run first, since it creates the plane objects, the frozen flags and the shader
 * id table that the other methods index by plane number 0 to 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

namespace Diva.Scene.View.Clipper
{
    public class ClipperInstance : VRFunction
    {
        [Header("Clipper Specific")]
        public GameObject[] _clipping_planes;
        /// <summary>
        /// One flag per plane, same index as _clipping_planes; a frozen plane stays fixed to the
        /// volume instead of the controller.
        /// </summary>
        public bool[] _clipping_plane_frozen;

        GameObject _empty_gameobject;
        /// <summary>
        /// Every plane is drawn at this scale (0.1 x 0.1) of the quad mesh, and it is restored
        /// whenever a plane is re-parented.
        /// </summary>
        Vector3 _plane_scale = new Vector3(0.1f, 0.1f, 1.0f);
        /// <summary>
        /// The plane steered by the controller; its int value indexes the plane arrays, and
        /// PlaneColor.NONE is set on Disable.
        /// </summary>
        PlaneColor _active_plane;

        /// <summary>
        /// Shader property ids, in the same order as the planes, so plane i writes its matrix to id
        /// i.
        /// </summary>
        int[] _shader_matrix_ids;

        /// <summary>
        /// Attaches ToggleClippingKeyword to the root so the keyword follows the root's active
        /// state, resets the root transform, builds three hidden line-quad planes, then parents the
        /// root under this object and turns it on.
        /// </summary>
        public override void Setup()
        {
            ToggleClippingKeyword toggle_clipping = _root_gameobject.AddComponent<ToggleClippingKeyword>();
            toggle_clipping._updaters = _render_volume_info._updaters;

            _root_gameobject.transform.localPosition = Vector3.zero;
            _root_gameobject.transform.localRotation = Quaternion.identity;
            _root_gameobject.transform.localScale = Vector3.one;

            _clipping_planes = new GameObject[3];
            _clipping_plane_frozen = new bool[3];

            for (uint i = 0; i < _clipping_planes.Length; i++)
            {
                // Casting the index to PlaneColor gives each plane its colour name.
                _clipping_planes[i] = new GameObject("Clipper " + (PlaneColor)i);
                _clipping_planes[i].transform.SetParent(_root_gameobject.transform);
                // Parked far off along local z until Enable attaches it to the controller.
                _clipping_planes[i].transform.localPosition = new Vector3(0, 0, -999.0f);
                _clipping_planes[i].transform.localRotation = Quaternion.identity;
                _clipping_planes[i].transform.localScale = _plane_scale;

                MeshRenderer mr = _clipping_planes[i].AddComponent(typeof(MeshRenderer)) as MeshRenderer;
                MeshFilter mf = _clipping_planes[i].AddComponent(typeof(MeshFilter)) as MeshFilter;

                Mesh m = new Mesh();
                m.vertices = Backend._quad_vertices;
                m.SetIndices(Backend._quad_line_indices, MeshTopology.Lines, 0);
                mf.mesh = m;

                mr.material = new Material(Shader.Find("Diva/Line"));
                // Index 0 is drawn cyan-ish (0.5,1,1), 1 magenta-ish (1,0.5,1), 2 yellow-ish
                // (1,1,0.5).
                mr.material.SetColor(Constants.SHADER_ID_COLOR, i == 0 ? new Color(0.5f, 1, 1) : (i == 1 ? new Color(1, 0.5f, 1) : new Color(1, 1, 0.5f)));

                _clipping_planes[i].SetActive(false);
                _clipping_plane_frozen[i] = false;
            }

            // Matches _clipping_planes by index; Update and Disable rely on this.
            _shader_matrix_ids = new int[]
            {
                Constants.SHADER_ID_CONTROLLER_WORLD_TO_LOCAL_0,
                Constants.SHADER_ID_CONTROLLER_WORLD_TO_LOCAL_1,
                Constants.SHADER_ID_CONTROLLER_WORLD_TO_LOCAL_2
            };

            _root_gameobject.transform.SetParent(transform);
            _root_gameobject.SetActive(true);
        }

        /// <summary>
        /// Unfreezes all three planes, parks them back at z = -999 with default rotation and scale,
        /// and turns off clipping in the shaders.
        /// </summary>
        public override void Reset()
        {
            for (int i = 0; i < 3; i++)
            {
                _clipping_plane_frozen[i] = false;
                _clipping_planes[i].transform.localPosition = new Vector3(0, 0, -999.0f);
                _clipping_planes[i].transform.localRotation = Quaternion.identity;
                _clipping_planes[i].transform.localScale = _plane_scale;
            }

            DisableKeyword();
        }

        /// <summary>
        /// Detaches and hides every plane, then brings back only the frozen ones, anchored at the
        /// surrounding box pose, and turns the keyword back on if any plane is frozen. Unfrozen
        /// planes get the far-away matrix so they stop clipping.
        /// </summary>
        public override void Disable()
        {
            base.Disable();

            for (int i = 0; i < _clipping_planes.Length; i++)
            {
                _clipping_planes[i].transform.SetParent(transform);
                _clipping_planes[i].SetActive(false);
            }
            
            _root_gameobject.SetActive(false);

            DisableKeyword();

            for (int i = 0; i < _clipping_planes.Length; i++)
            {
                if (_clipping_plane_frozen[i])
                {
                    // Rotation and position are copied before re-parenting so the root matches the
                    // box's world pose under the box's parent.
                    _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
                    _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
                    _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

                    _clipping_planes[i].transform.SetParent(_root_gameobject.transform);
                    _clipping_planes[i].SetActive(true);
                    EnableKeyword();
                }
                else
                {
                    _clipping_planes[i].SetActive(false);
                    // Sending FAR_AWAY_MATRIX leaves the plane's shader slot set to a value
                    // instead of the last controller pose.
                    SetMatrix(_shader_matrix_ids[i], Constants.FAR_AWAY_MATRIX);
                }
            }

            _active_plane = PlaneColor.NONE;
        }

        /// <summary>
        /// Starts on the cyan plane, reattaches each unfrozen plane 0.05 in front of the master
        /// controller, still hidden until Update or ToggleClippingPlane shows it, and keeps frozen
        /// planes visible.
        /// </summary>
        public override void Enable()
        {
            _active_plane = PlaneColor.CYAN;
            
            for (int i = 0; i < _clipping_planes.Length; i++)
            {
                if (!_clipping_plane_frozen[i])
                {
                    _clipping_planes[i].transform.SetParent(Globals.GetMasterController().transform);
                    _clipping_planes[i].transform.localPosition = new Vector3(0, 0, 0.05f);
                    _clipping_planes[i].transform.localRotation = Quaternion.identity;
                    _clipping_planes[i].transform.localScale = _plane_scale;
                    _clipping_planes[i].SetActive(false);
                }
                else
                {
                    _clipping_planes[i].SetActive(true);
                }
            }
            
            _root_gameobject.SetActive(true);
            EnableKeyword();
        }

        /// <summary>
        /// Returns one entry per frozen plane, with its number and its local pose under the root,
        /// or null, not an empty list, when no plane is frozen.
        /// </summary>
        public List<ClippingPlane> GetClippingPlanes()
        {
            List<ClippingPlane> _return = null;
            for (uint i = 0; i < _clipping_plane_frozen.Length; i++)
            {
                if (_clipping_plane_frozen[i])
                {
                    if (_return == null)
                    {
                        _return = new List<ClippingPlane>();
                    }

                    _return.Add(new ClippingPlane(i, _clipping_planes[i].transform.localPosition, _clipping_planes[i].transform.localRotation));
                }
            }

            return _return;
        }

        /// <summary>
        /// Restores saved planes: each listed plane number gets its local pose under the root and
        /// is marked frozen, then the root is aligned to the surrounding box and clipping is turned
        /// on. A plane number outside 0 to 2 throws an index exception.
        /// </summary>
        public void LoadClippingPlanes(ClippingPlane[] cp_array)
        {
            for (int i = 0; i < cp_array.Length; i++)
            {
                _clipping_planes[(uint)cp_array[i]._plane_number].transform.SetParent(_root_gameobject.transform);
                _clipping_planes[(uint)cp_array[i]._plane_number].transform.localPosition = cp_array[i]._local_position;
                _clipping_planes[(uint)cp_array[i]._plane_number].transform.localRotation = cp_array[i]._local_rotation;
                _clipping_planes[(uint)cp_array[i]._plane_number].transform.localScale = _plane_scale;
                _clipping_planes[(uint)cp_array[i]._plane_number].SetActive(true);

                _clipping_plane_frozen[(uint)cp_array[i]._plane_number] = true;
            }

            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);
            _root_gameobject.SetActive(true);

            EnableKeyword();
        }

        /// <summary>
        /// Each updater gets the keyword, so every volume shader switches clipping together;
        /// DisableKeyword and SetMatrix loop the same way.
        /// </summary>
        void EnableKeyword()
        {
            for (int i = 0; i < _render_volume_info._updaters.Length; i++)
            {
                _render_volume_info._updaters[i].EnableKeyword("CLIPPING_PLANE");
            }
        }

        void DisableKeyword()
        {
            for (int i = 0; i < _render_volume_info._updaters.Length; i++)
            {
                _render_volume_info._updaters[i].DisableKeyword("CLIPPING_PLANE");
            }
        }

        void SetMatrix(int shader_id, Matrix4x4 matrix)
        {
            for (int i = 0; i < _render_volume_info._updaters.Length; i++)
            {
                _render_volume_info._updaters[i].SetMatrix(shader_id, matrix);
            }
        }

        /// <summary>
        /// Makes plane_number the active plane and shows only that plane; the others are hidden
        /// whether or not they are frozen until Update runs again.
        /// </summary>
        public void ToggleClippingPlane(uint plane_number)
        {
            _active_plane = (PlaneColor)plane_number;

            for (int i = 0; i < _clipping_planes.Length; i++)
            {
                if (i == plane_number)
                {
                    _clipping_planes[i].SetActive(true);
                }
                else
                {
                    _clipping_planes[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Only works while the controller is inside the volume. Freezing moves the root to the box
        /// pose and hangs the active plane under it, keeping its world pose. Unfreezing puts it
        /// back 0.05 in front of the controller.
        /// </summary>
        public void ToggleFreeze()
        {
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                _clipping_plane_frozen[(int)_active_plane] = !_clipping_plane_frozen[(int)_active_plane];

                if (_clipping_plane_frozen[(int)_active_plane])
                {
                    _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
                    _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
                    _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

                    _clipping_planes[(int)_active_plane].transform.SetParent(_root_gameobject.transform);
                }
                else
                {
                    _clipping_planes[(int)_active_plane].transform.SetParent(Globals.GetMasterController().transform);
                    _clipping_planes[(int)_active_plane].transform.localPosition = new Vector3(0, 0, 0.05f);
                    _clipping_planes[(int)_active_plane].transform.localRotation = Quaternion.identity;
                    _clipping_planes[(int)_active_plane].transform.localScale = _plane_scale;
                }
            }
        }

        /// <summary>
        /// With a master controller, the active plane always sends its matrix and is shown only
        /// while the controller is inside the volume or the plane is frozen. Other planes send
        /// their matrix if frozen, or the far-away one if not.
        /// </summary>
        void Update()
        {
            if (Globals.GetMasterController() != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (i == (int)_active_plane)
                    {
                        SetMatrix(_shader_matrix_ids[i], _clipping_planes[i].transform.worldToLocalMatrix);

                        if (_render_volume_info._box_interaction._controller_inside_volume)
                        {
                            _clipping_planes[i].SetActive(true);
                        }
                        else
                        {
                            if (!_clipping_plane_frozen[i])
                            {
                                _clipping_planes[i].SetActive(false);
                            }
                        }
                    }
                    else
                    {                      
                        if (_clipping_plane_frozen[i])
                        {
                            _clipping_planes[i].SetActive(true);
                            SetMatrix(_shader_matrix_ids[i], _clipping_planes[i].transform.worldToLocalMatrix);
                        }
                        else
                        {
                            _clipping_planes[i].SetActive(false);
                            SetMatrix(_shader_matrix_ids[i], Constants.FAR_AWAY_MATRIX);
                        }
                    }
                }
            }
            else
            {
                // With no controller, only frozen planes keep clipping; the null check covers
                // Update running before Setup has made the array.
                if (_clipping_plane_frozen != null)
                {
                    for (uint i = 0; i < _clipping_plane_frozen.Length; i++)
                    {
                        if (_clipping_plane_frozen[i])
                        {
                            _clipping_planes[i].SetActive(true);
                            SetMatrix(_shader_matrix_ids[i], _clipping_planes[i].transform.worldToLocalMatrix);
                        }
                    }
                }
            }
        }
    }
}
