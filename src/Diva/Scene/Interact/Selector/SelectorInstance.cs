using System;
using System.Collections.Generic;
using System.Linq;
using Diva.Export;
using Diva.Interface;
using Diva.Scene.Interact.Cropper;
using UnityEngine;

namespace Diva.Scene.Interact.Selector
{
    /// <summary>
    /// One Selection per label colour. Each sphere selects the voxels whose centres lie within half
    /// its size (a diameter in voxels) of its centre; a label selects the union of its spheres. In
    /// each Selection, _volume_positions[i], _tool_sizes[i] and _selector_sphere_scripts[i] belong
    /// to the same sphere.
    /// </summary>
    public class SelectorInstance : VRFunction
    {
        [Header("Selector Specific")]
        public Selection[] _selection_array;
        public GameObject _sphere_prefab;
        private uint _current_label;
        private SelectorSize _current_size = SelectorSize.Small;

        public override void Setup()
        {
            _sphere_prefab = Resources.Load("Diva/Scene/VR/Interact/Selector/Selector Sphere", typeof(GameObject)) as GameObject;
            _selection_array = new Selection[Constants.LABEL_COLORS.Length];

            // The root takes the box's world pose and keeps it under the box's parent, so sphere
            // local positions are box-local positions.
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            for (int i = 0; i < _selection_array.Length; i++)
            {
                _selection_array[i] = new Selection();
                _selection_array[i]._label = (uint)i;
                _selection_array[i]._volume_positions = new List<Vector3>();
                _selection_array[i]._tool_sizes = new List<uint>();
                _selection_array[i]._selector_sphere_scripts = new List<SelectorSphereScript>();
                _selection_array[i]._label_root_go = new GameObject("Label " + i);
                _selection_array[i]._label_root_go.transform.SetParent(_root_gameobject.transform);
                _selection_array[i]._label_root_go.transform.localScale = Vector3.one;
                _selection_array[i]._label_root_go.transform.localRotation = Quaternion.identity;
                _selection_array[i]._label_root_go.transform.localPosition = Vector3.zero;
            }
        }

        public override void Enable()
        {
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, IconCache.GetIcon("size"), Color.white);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, IconCache.GetIcon("minus"), Color.white);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, IconCache.GetIcon("plus"), Color.white);
            SetSpheresEnabled(true);
        }

        public override void Disable()
        {
            base.Disable();
            SetSpheresEnabled(false);
        }

        /// <summary>
        /// Removes every sphere; the label roots, the current label and the size are kept.
        /// </summary>
        public override void Reset()
        {
            foreach (Selection selection in _selection_array)
            {
                foreach (SelectorSphereScript script in selection._selector_sphere_scripts)
                {
                    Destroy(script.gameObject);
                }
                selection._volume_positions.Clear();
                selection._tool_sizes.Clear();
                selection._selector_sphere_scripts.Clear();
            }
        }

        public void ToggleLabel()
        {
            _current_label = (_current_label + 1) % (uint)Constants.LABEL_COLORS.Length;
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
        }

        /// <summary>
        /// Cycles through the SelectorSize values, Small to ExtraExtraLarge and back to Small.
        /// </summary>
        public void ToggleSize()
        {
            _current_size = NextSize(_current_size);
        }

        /// <summary>
        /// Adds a sphere of the current label and size at the controller, only while the
        /// controller is inside the volume.
        /// </summary>
        public void AddSelection()
        {
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                AddSphere(_current_label, Utilities.Math.LocalToVolumePosition(_render_volume_info._box_interaction._controller_local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth), (uint)_current_size, true);
            }
        }

        /// <summary>
        /// Replaces every selection with the given volume positions and sizes, label by label.
        /// The loaded spheres stay inactive until the tool is enabled.
        /// </summary>
        public void LoadSelections(Vector3[][] volume_positions, uint[][] sizes)
        {
            Reset();
            for (int label = 0; label < volume_positions.Length; label++)
            {
                for (int i = 0; i < volume_positions[label].Length; i++)
                {
                    AddSphere((uint)label, volume_positions[label][i], sizes[label][i], false);
                }
            }
        }

        /// <summary>
        /// Objects without a SelectorSphereScript are ignored.
        /// </summary>
        public void DeleteSelection(GameObject selector_go)
        {
            SelectorSphereScript script = selector_go.GetComponent<SelectorSphereScript>();
            if (script == null)
            {
                return;
            }
            Selection selection = _selection_array[script._label];
            int index = selection._selector_sphere_scripts.IndexOf(script);
            selection._volume_positions.RemoveAt(index);
            selection._tool_sizes.RemoveAt(index);
            selection._selector_sphere_scripts.RemoveAt(index);
            Destroy(selector_go);
        }

        public Selection[] GetSelectorArray()
        {
            return _selection_array;
        }

        // The sphere centres of each label, in volume coordinates
        public Vector3[][] GetSelectedVoxels()
        {
            return _selection_array.Select(selection => selection._volume_positions.ToArray()).ToArray();
        }

        public uint[][] GetSelectorSizes()
        {
            return _selection_array.Select(selection => selection._tool_sizes.ToArray()).ToArray();
        }

        public bool SelectionsExist()
        {
            return _selection_array.Any(selection => selection._volume_positions.Count > 0);
        }

        // The number of selected voxels of each label
        public long[] GetSelectorVoxelCount()
        {
            return _selection_array.Select(selection => (long)SelectedVoxels(selection).Count).ToArray();
        }

        /// <summary>
        /// The voxels selected by one label, or null when it selects none.
        /// </summary>
        public Vector3Int[] GetSelectorVoxels(uint color_index)
        {
            HashSet<Vector3Int> voxels = SelectedVoxels(_selection_array[color_index]);
            return voxels.Count == 0 ? null : voxels.ToArray();
        }

        // The Save calls write a TIFF stack and return 0, or -1 when the label selects nothing.
        public int SaveSelectorMask(string save_path, uint color_index)
        {
            return ConvexHullSaver.Save(GetSelectorVoxels(color_index), null, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth, 8, save_path, TIFFType.SelectorMask);
        }

        public int SaveSelectorCrop(string save_path, byte[] data, uint color_index)
        {
            return ConvexHullSaver.Save(GetSelectorVoxels(color_index), data, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth, _render_volume_info._bits_per_sample, save_path, TIFFType.SelectorCrop);
        }

        public int SaveSelectorErase(string save_path, byte[] data, uint color_index)
        {
            return ConvexHullSaver.Save(GetSelectorVoxels(color_index), data, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth, _render_volume_info._bits_per_sample, save_path, TIFFType.SelectorErase);
        }

        public static SelectorSize NextSize(SelectorSize size)
        {
            SelectorSize[] sizes = (SelectorSize[])Enum.GetValues(typeof(SelectorSize));
            return sizes[(Array.IndexOf(sizes, size) + 1) % sizes.Length];
        }

        /// <summary>
        /// The voxels of the volume whose centres lie within size / 2 of the volume position.
        /// </summary>
        public static List<Vector3Int> SphereVoxels(Vector3 volume_position, uint size, uint width, uint height, uint depth)
        {
            float radius = size / 2f;
            return BoxVoxels(volume_position - radius * Vector3.one, volume_position + radius * Vector3.one, width, height, depth,
                             centre => Vector3.Distance(centre, volume_position) <= radius);
        }

        /// <summary>
        /// The voxels of the box from minimum to maximum (volume positions), clamped to the volume, whose centres are
        /// inside.
        /// </summary>
        public static List<Vector3Int> BoxVoxels(Vector3 minimum, Vector3 maximum, uint width, uint height, uint depth, Predicate<Vector3> inside)
        {
            List<Vector3Int> voxels = new List<Vector3Int>();
            for (int z = Mathf.Max(0, Mathf.FloorToInt(minimum.z)); z < Mathf.Min((int)depth, (int)Mathf.Ceil(maximum.z)); z++)
            {
                for (int y = Mathf.Max(0, Mathf.FloorToInt(minimum.y)); y < Mathf.Min((int)height, (int)Mathf.Ceil(maximum.y)); y++)
                {
                    for (int x = Mathf.Max(0, Mathf.FloorToInt(minimum.x)); x < Mathf.Min((int)width, (int)Mathf.Ceil(maximum.x)); x++)
                    {
                        if (inside(new Vector3(x + 0.5f, y + 0.5f, z + 0.5f)))
                        {
                            voxels.Add(new Vector3Int(x, y, z));
                        }
                    }
                }
            }
            return voxels;
        }

        private HashSet<Vector3Int> SelectedVoxels(Selection selection)
        {
            HashSet<Vector3Int> voxels = new HashSet<Vector3Int>();
            for (int i = 0; i < selection._volume_positions.Count; i++)
            {
                voxels.UnionWith(SphereVoxels(selection._volume_positions[i], selection._tool_sizes[i], _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth));
            }
            return voxels;
        }

        // The sphere's diameter in box-local units is its size over the volume's size.
        private void AddSphere(uint label, Vector3 volume_position, uint size, bool enabled)
        {
            GameObject sphere = Instantiate(_sphere_prefab);
            sphere.name = "Sphere " + (_selection_array[label]._volume_positions.Count + 1);
            SelectorSphereScript script = sphere.GetComponent<SelectorSphereScript>();
            script._label = label;
            script._render_resource_handle = _render_volume_info._render_resource_handle;
            script.SetColor(Constants.LABEL_COLORS[label]);
            script.enabled = enabled;
            script._collider.enabled = enabled;
            sphere.transform.SetParent(_selection_array[label]._label_root_go.transform);
            sphere.transform.localRotation = Quaternion.identity;
            sphere.transform.localScale = new Vector3((float)size / _render_volume_info._width, (float)size / _render_volume_info._height, (float)size / _render_volume_info._depth);
            sphere.transform.localPosition = Utilities.Math.VolumeToLocalPosition(volume_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);

            _selection_array[label]._volume_positions.Add(volume_position);
            _selection_array[label]._tool_sizes.Add(size);
            _selection_array[label]._selector_sphere_scripts.Add(script);
        }

        private void SetSpheresEnabled(bool enabled)
        {
            foreach (Selection selection in _selection_array)
            {
                foreach (SelectorSphereScript script in selection._selector_sphere_scripts)
                {
                    script.enabled = enabled;
                    script._collider.enabled = enabled;
                }
            }
        }
    }
}
