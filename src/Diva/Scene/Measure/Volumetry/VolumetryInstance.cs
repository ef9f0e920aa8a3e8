/*
 * Places labelled measurement spheres in the volume and keeps them per label. Setup builds one
 * Volumetry with its own root object for each label colour, and must run before the other methods.
 * A sphere takes two ConnectVolumetry calls: the first fixes its centre and the second stores it.
 * Between them, Update grows the sphere toward the controller and shows its volume.
 * GetVolumetryArray exports every stored sphere as centre plus radius, and LoadVolumetries
 * rebuilds from that layout after a Reset. VolumetryRotate spins an object about one axis.
 */
using Diva.Scene;
using Diva.Utilities;
using Diva.Volume;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using System.Collections.Generic;
using Diva.Interface;


namespace Diva.Scene.Measure.Volumetry
{
    // Volumetry instance
    //
    // Default volumetry mode

    public class VolumetryInstance : VRFunction
    {
        #region Variables    

        // Public
        [Header("Volumetry Specific")]
        public Volumetry[] _volumetry_array;
        /// <summary>
        /// Loaded in Setup from Resources; every sphere is an instance of this prefab.
        /// </summary>
        public GameObject _sphere_prefab;

        Vector3 _sphere_scale = 0.015f * Vector3.one;

        // Private
        uint _current_label;
        /// <summary>
        /// Non-null only between the first and second ConnectVolumetry call; Update and
        /// DisplayDistance act only while it is set.
        /// </summary>
        Ellipsoid _current_ellipsoid;
        /// <summary>
        /// Stays set after a sphere is completed, but Update stops sizing it because
        /// _current_ellipsoid is then null.
        /// </summary>
        VolumetryScript _current_volumetry_script;

        #region Getters    

        // Getter
        // Returns a volumetry

        public Volumetry[] GetVolumetry()
        {
            return _volumetry_array;
        }

        // Getter
        // Returns an array containing every volumetry and their corresponding label parameter

        public Vector4[][] GetVolumetryArray()
        {
            // The outer length is the label count. Inner entry j is (x, y, z, radius) of ellipsoid
            // j in volume coordinates, the same layout LoadVolumetries reads. A label with no
            // ellipsoids gives an empty inner array, not null.
            Vector4[][] volumetry_array = new Vector4[Constants.LABEL_COLORS.Length][];
            for (int i = 0; i < _volumetry_array.Length; i++)
            {
                volumetry_array[i] = new Vector4[_volumetry_array[i]._ellipsoids.Count];
                for (int j = 0, count = _volumetry_array[i]._ellipsoids.Count; j < count; j++)
                {
                    volumetry_array[i][j] = Vector4.zero;
                    volumetry_array[i][j].x = _volumetry_array[i]._ellipsoids[j]._volume_position.x;
                    volumetry_array[i][j].y = _volumetry_array[i]._ellipsoids[j]._volume_position.y;
                    volumetry_array[i][j].z = _volumetry_array[i]._ellipsoids[j]._volume_position.z;
                    volumetry_array[i][j].w = _volumetry_array[i]._ellipsoids[j]._radius;
                }
            }
            return volumetry_array;
        }
        #endregion //Getters

        #endregion //Variables

        #region VRFunction_Mandatory_Functions

        // Setup instance variables

        public override void Setup()
        {
            // Load prefabs
            _sphere_prefab = Resources.Load("Diva/Scene/VR/Measure/Volumetry/Volumetry Sphere", typeof(GameObject)) as GameObject;

            // Initialize arrays
            _volumetry_array = new Volumetry[Constants.LABEL_COLORS.Length];

            // Parent root folder 
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            // Same placement as the box: world pose copied, then parented to the box's parent,
            // which by default keeps that world pose.
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            // Create each labels for every type
            for (int i = 0; i < _volumetry_array.Length; i++)
            {
                // The array index equals the label, which is how every other method reaches a
                // label's data through _volumetry_array[label].
                _volumetry_array[i] = new Volumetry();
                _volumetry_array[i]._volumetry_scripts = new List<VolumetryScript>();
                _volumetry_array[i]._ellipsoids = new List<Ellipsoid>();
                _volumetry_array[i]._label = (uint)i;

                // Create root folder for all ellipsoids in each label
                _volumetry_array[i]._root_go = new GameObject("Label " + i);
                // Each label root sits at identity under the instance root, so spheres below it
                // share the box placement.
                _volumetry_array[i]._root_go.transform.SetParent(_root_gameobject.transform);
                _volumetry_array[i]._root_go.transform.localScale = Vector3.one;
                _volumetry_array[i]._root_go.transform.localRotation = Quaternion.identity;
                _volumetry_array[i]._root_go.transform.localPosition = Vector3.zero;
            }
        }

        // Enable VR Functions

        public override void Enable()
        {
            // The East icon shows a tag in the current label's colour, matching what ToggleLabel
            // sets.
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, IconCache.GetIcon("empty"), Color.clear);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, IconCache.GetIcon("close"), Color.red);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, IconCache.GetIcon("plus"), Color.white);

            // Turns back on the sphere colliders that Disable or LoadVolumetries switched off.
            for (int i = 0; i < _volumetry_array.Length; i++)
            {
                for (int j = 0; j < _volumetry_array[i]._volumetry_scripts.Count; j++)
                {
                    _volumetry_array[i]._volumetry_scripts[j]._sphere_collider.enabled = true;
                }
            }
        }

        // Disable VR functions

        public override void Disable()
        {
            base.Disable();

            // Every sphere collider is turned off, so spheres stop taking collisions while the
            // function is inactive.
            for (int i = 0; i < _volumetry_array.Length; i++)
            {
                for (int j = 0; j < _volumetry_array[i]._volumetry_scripts.Count; j++)
                {
                    _volumetry_array[i]._volumetry_scripts[j]._sphere_collider.enabled = false;
                }
            }
        }

        // Reset all editors

        public override void Reset()
        {
            for (int i = 0; i < _volumetry_array.Length; i++)
            {
                for (int j = 0; j < _volumetry_array[i]._volumetry_scripts.Count; j++)
                {
                    // Destroy takes effect at the end of the frame. Label root objects and
                    // _current_label are left as they are.
                    UnityEngine.Object.Destroy(_volumetry_array[i]._volumetry_scripts[j].gameObject);
                }

                _volumetry_array[i]._ellipsoids.Clear();
                _volumetry_array[i]._volumetry_scripts.Clear();
            }
        }
        #endregion //VRFunction_Mandatory_Functions

        #region Volumetry_Functions

        /// <summary>
        /// Toggle current label
        /// </summary>
        public void ToggleLabel()
        {
            // Cycles through the labels and wraps. With 4 label colours the sequence is 0, 1, 2,
            // 3, then back to 0.
            _current_label = _current_label < Constants.LABEL_COLORS.Length - 1 ? _current_label + 1 : 0;
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
            // Shows the number of completed ellipsoids in the newly chosen label.
            Globals.GetControllerWidgetManager()?.SetCentreText(_volumetry_array[_current_label]._ellipsoids.Count.ToString());
        }

        public void LoadVolumetries(Vector4[][] volume_positions)
        {
            // Starting from an empty state makes a load replace rather than add; null input leaves
            // that empty state.
            Reset();

            if (volume_positions == null)
            {
                Debug.LogError("No counter content");
                return;
            }

            for (int i = 0; i < volume_positions.Length; i++)
            {
                // A null label entry is skipped, and outer index i is used as the label.
                if (volume_positions[i] != null)
                {
                    for (int j = 0; j < volume_positions[i].Length; j++)
                    {
                        Vector3 volume_position = new Vector3(volume_positions[i][j].x, volume_positions[i][j].y, volume_positions[i][j].z);
                        float volume_radius = volume_positions[i][j].w;
                        Vector3 local_position = Math.VolumeToLocalPosition(volume_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
                        // The end point is the centre moved by the radius along +z in volume
                        // coordinates, which lets SetSphere size the sphere from this pair.
                        Vector3 local_end_position = Math.VolumeToLocalPosition(volume_position + Vector3.forward * volume_radius, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);

                        Ellipsoid new_ellipsoid = new Ellipsoid(volume_position, volume_radius);
                        GameObject volumetry_go = (GameObject)UnityEngine.Object.Instantiate(_sphere_prefab);
                        volumetry_go.name = "Ellipsoid " + _volumetry_array[i]._ellipsoids.Count;

                        VolumetryScript volumetry_script = volumetry_go.GetComponentInChildren<VolumetryScript>();
                        volumetry_script._render_resource_handle = _render_volume_info._render_resource_handle;
                        volumetry_script._surrounding_box = _render_volume_info._surrounding_box.transform;
                        volumetry_script._volume_box_collider = _render_volume_info._surrounding_box.parent.GetComponent<BoxCollider>();
                        volumetry_script._label = (uint)i;
                        // The index this ellipsoid takes in its label's list, also shown as text
                        // on the sphere.
                        volumetry_script._count_number = _volumetry_array[i]._ellipsoids.Count;
                        volumetry_script._local_position = local_position;
                        volumetry_script.SetColor(Constants.LABEL_COLORS[i]);
                        // Loaded spheres start without collision until Enable turns it on.
                        volumetry_script._sphere_collider.enabled = false;
                        volumetry_script.SetSphere(local_position, local_end_position);
                        _volumetry_array[i]._volumetry_scripts.Add(volumetry_script);

                        volumetry_go.GetComponent<SphereCameraLook>()._text.text = volumetry_script._count_number.ToString();
                        volumetry_go.transform.SetParent(_volumetry_array[i]._root_go.transform);
                        volumetry_go.transform.localScale = Vector3.one;
                        volumetry_go.transform.localRotation = Quaternion.identity;
                        // After parenting, the prefab root is reset to the label root's origin;
                        // the sphere's actual place comes from SetSphere's local position.
                        volumetry_go.transform.localPosition = Vector3.zero;

                        Globals.GetControllerWidgetManager()?.SetCentreText(_volumetry_array[_current_label]._ellipsoids.Count.ToString());

                        // Added after its script, so the script and the ellipsoid sit at the same
                        // index in their lists.
                        _volumetry_array[i]._ellipsoids.Add(new_ellipsoid);
                    }
                }
            }
        }

        // Add new ellipsoid to scene
        // Return false when an ellipsoid is started
        // Return true when an ellipsoid is complete

        public bool ConnectVolumetry()
        {
            Vector3 box_local_position = _render_volume_info._box_interaction._controller_local_position;
            // Outside the volume nothing happens and true is returned, the same as for a completed
            // sphere.
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                // Checks if an Ellipsoid has been created
                if (_current_ellipsoid == null)
                {
                    // Middle position
                    Vector3 volume_position = Math.LocalToVolumePosition(box_local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
                    // The centre is fixed here; the radius is filled in by Update as the
                    // controller moves.
                    _current_ellipsoid = new Ellipsoid(volume_position);

                    GameObject volumetry_go = (GameObject)UnityEngine.Object.Instantiate(_sphere_prefab);
                    volumetry_go.name = "Ellipsoid " + _volumetry_array[_current_label]._ellipsoids.Count;
                    _current_volumetry_script = volumetry_go.GetComponentInChildren<VolumetryScript>();
                    _current_volumetry_script._render_resource_handle = _render_volume_info._render_resource_handle;
                    _current_volumetry_script._surrounding_box = _render_volume_info._surrounding_box.transform;
                    _current_volumetry_script._volume_box_collider = _render_volume_info._surrounding_box.parent.GetComponent<BoxCollider>();
                    _current_volumetry_script._label = _current_label;
                    // The count number is the index this ellipsoid will take once it is completed.
                    _current_volumetry_script._count_number = _volumetry_array[_current_label]._ellipsoids.Count;
                    _current_volumetry_script._local_position = box_local_position;
                    _current_volumetry_script.SetColor(Constants.LABEL_COLORS[_current_label]);
                    _current_volumetry_script._sphere_collider.enabled = true;
                    // The script is listed at once, but the ellipsoid joins _ellipsoids only on
                    // the second call, so until then this label's script list is one entry longer.
                    _volumetry_array[_current_label]._volumetry_scripts.Add(_current_volumetry_script);

                    volumetry_go.GetComponent<SphereCameraLook>()._text.text = _current_volumetry_script._count_number.ToString();
                    volumetry_go.transform.SetParent(_volumetry_array[_current_label]._root_go.transform);
                    volumetry_go.transform.localScale = Vector3.one;
                    volumetry_go.transform.localRotation = Quaternion.identity;
                    volumetry_go.transform.localPosition = Vector3.zero;

                    // The count shown does not yet include the sphere being placed.
                    Globals.GetControllerWidgetManager()?.SetCentreText(_volumetry_array[_current_label]._ellipsoids.Count.ToString());

                    return false;
                }
                else
                {
                    // End position
                    Vector3 end_position = Math.LocalToVolumePosition(box_local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);

                    // The stored radius is the one Update last wrote. Clearing the field ends the
                    // live sizing in Update.
                    _volumetry_array[_current_label]._ellipsoids.Add(_current_ellipsoid);
                    _current_ellipsoid = null;
                }
            }

            return true;
        }

        void DisplayDistance(float distance)
        {
            // Acts only while a sphere is being sized: it blanks all four icons and shows the
            // value in fixed-point format.
            if (_current_ellipsoid != null)
            {
                Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("empty"), Color.clear);
                Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, IconCache.GetIcon("empty"), Color.clear);
                Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, IconCache.GetIcon("empty"), Color.clear);
                Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, IconCache.GetIcon("empty"), Color.clear);
                Globals.GetControllerWidgetManager()?.SetCentreText(distance.ToString("F"));
            }
        }

        public void DeleteVolumetry(GameObject volumetry_go)
        {
            // Expects the VolumetryScript on the passed object itself. The ellipsoid is found
            // again from the script's position converted to volume coordinates. The count text is
            // refreshed whether or not a script was found.
            VolumetryScript script = volumetry_go.GetComponent<VolumetryScript>();
            if (script != null)
            {
                Vector3 volume_position = Math.LocalToVolumePosition(script._local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
                _volumetry_array[script._label].RemoveEllipsoid(volume_position);
                _volumetry_array[script._label]._volumetry_scripts.Remove(script);
                UnityEngine.Object.Destroy(script.gameObject);
            }
            Globals.GetControllerWidgetManager()?.SetCentreText(_volumetry_array[_current_label]._ellipsoids.Count.ToString());
        }

        public void DeleteVolumetry(int color_index, Vector3 position)
        {
            var volumetry_array = _volumetry_array[color_index]._ellipsoids;
            for(int i = 0; i < volumetry_array.Count; i++)
            {
                // Linear search: the first ellipsoid of that label within 0.01 volume units of
                // position is taken, and the script at the same index is taken as its sphere. With
                // no match nothing changes.
                if(Vector3.Distance(volumetry_array[i]._volume_position, position) < 0.01f)
                {
                    VolumetryScript script = _volumetry_array[color_index]._volumetry_scripts[i];
                    
                    Vector3 volume_position = Math.LocalToVolumePosition(script._local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
                    _volumetry_array[script._label].RemoveEllipsoid(volume_position);
                    _volumetry_array[script._label]._volumetry_scripts.Remove(script);

                    Globals.GetControllerWidgetManager()?.SetCentreText(_volumetry_array[_current_label]._ellipsoids.Count.ToString());
                    UnityEngine.Object.Destroy(script.gameObject);
                    return;
                }
            }
        }

        #endregion //Volumetry_Functions

        #region Unity_Functions

        // Update is called once per frame
        void Update()
        {
            // Runs only while a sphere is in progress, a master controller exists and the sphere's
            // script is known.
            if (_current_ellipsoid != null && Globals.GetMasterController() != null &&
                _current_volumetry_script != null)
            {
                Vector3 new_local_position = Math.VolumeToLocalPosition(_current_ellipsoid._volume_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);

                Vector3 box_local_position = _render_volume_info._box_interaction._controller_local_position;
                // The radius is the controller's offset from the centre in box-local units, scaled
                // per axis by the voxel scale. For example, offset (0.1, 0, 0) with voxel scale
                // (100, 100, 100) gives radius 10.
                float radius = Vector3.Magnitude(Vector3.Scale(box_local_position - new_local_position, _render_volume_info._voxel_scale));
                // Calculate volume
                float volume = (4.0f / 3.0f * Mathf.PI * radius * radius * radius) * 0.001f;
                Globals.GetControllerWidgetManager()?.SetCentreText(volume.ToString("F"));
                // Written every frame, so the second ConnectVolumetry stores the last frame's
                // radius.
                _current_ellipsoid._radius = radius;
                _current_volumetry_script.SetSphere(new_local_position, box_local_position);
            }
        }

        #endregion //Unity_Functions
    }

    public class VolumetryRotate : MonoBehaviour
    {
        public Axis _rotation_axis;
        float angle;

        void Update()
        {
            // Spins at 100 degrees per second; after 0.9 s the angle is 90, so the chosen axis is
            // at 180 degrees.
            angle += 100.0f * Time.deltaTime;
            switch (_rotation_axis)
            {
                case Axis.x:
                    // The 90-degree offset is the starting orientation about the chosen axis.
                    this.transform.localRotation = Quaternion.Euler(90.0f + angle, 0.0f, 0.0f);
                    break;
                case Axis.y:
                    this.transform.localRotation = Quaternion.Euler(0.0f, 90.0f + angle, 0.0f);
                    break;
                case Axis.z:
                    this.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f + angle);
                    break;
                // Any other axis value leaves the rotation unchanged.
                default:
                    break;
            }
        }
    }
}
