using System.Collections.Generic;
using System.Linq;
using Diva.Export;
using Diva.Interface;
using Diva.Scene.Interact.Cropper;
using Diva.Scene.Interact.Selector;
using UnityEngine;

namespace Diva.Scene.Interact.Tagger
{
    /// <summary>
    /// Paints labels into a voxel mask with a spherical brush at the controller. Between
    /// StartTagging (or StartErasing) and StopTaggingOrErasing, every frame with the controller
    /// inside the volume gives the current label to the brush's voxels (or clears them). A voxel
    /// holds one label at most. The brush size is a SelectorSize, a diameter in voxels.
    /// </summary>
    public class TaggerInstance : VRFunction
    {
        private GameObject _brush;
        // The label of each tagged voxel; untagged voxels are absent
        private Dictionary<Vector3Int, uint> _tags = new Dictionary<Vector3Int, uint>();
        private uint _current_label;
        private SelectorSize _current_size = SelectorSize.Small;
        private bool _tagging, _erasing;

        public override void Setup()
        {
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            _brush = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            _brush.name = "Brush";
            _brush.GetComponent<Collider>().enabled = false;
            _brush.transform.SetParent(_root_gameobject.transform);
            SetBrush();
            _root_gameobject.SetActive(false);
        }

        public override void Enable()
        {
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, IconCache.GetIcon("size"), Color.white);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, IconCache.GetIcon("eraser"), Color.white);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, IconCache.GetIcon("tagging"), Color.white);
            _root_gameobject.SetActive(true);
        }

        public override void Disable()
        {
            base.Disable();
            StopTaggingOrErasing();
            _root_gameobject.SetActive(false);
        }

        public override void Reset()
        {
            _tags.Clear();
        }

        public void ToggleLabel()
        {
            _current_label = (_current_label + 1) % (uint)Constants.LABEL_COLORS.Length;
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
            SetBrush();
        }

        public void ToggleSize()
        {
            _current_size = SelectorInstance.NextSize(_current_size);
            SetBrush();
        }

        public void StartTagging()
        {
            _tagging = true;
            _erasing = false;
        }

        public void StartErasing()
        {
            _erasing = true;
            _tagging = false;
        }

        public void StopTaggingOrErasing()
        {
            _tagging = false;
            _erasing = false;
        }

        /// <summary>
        /// One array of voxels per label colour, or null when nothing is tagged.
        /// </summary>
        public Vector3Int[][] GetTagsArray()
        {
            if (_tags.Count == 0)
            {
                return null;
            }
            Vector3Int[][] tags = new Vector3Int[Constants.LABEL_COLORS.Length][];
            for (uint label = 0; label < tags.Length; label++)
            {
                tags[label] = _tags.Where(tag => tag.Value == label).Select(tag => tag.Key).ToArray();
            }
            return tags;
        }

        /// <summary>
        /// Replaces the tags; voxels[i] holds the voxels of label i.
        /// </summary>
        public void LoadTags(Vector3Int[][] voxels)
        {
            Reset();
            for (uint label = 0; label < voxels.Length; label++)
            {
                foreach (Vector3Int voxel in voxels[label])
                {
                    _tags[voxel] = label;
                }
            }
        }

        /// <summary>
        /// Writes one label's mask as a TIFF stack; returns 0, or -1 when the label tags nothing.
        /// </summary>
        public int SaveSelectorMask(string save_path, uint color_index)
        {
            Vector3Int[] voxels = _tags.Where(tag => tag.Value == color_index).Select(tag => tag.Key).ToArray();
            return ConvexHullSaver.Save(voxels, null, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth, 8, save_path, TIFFType.Tagger);
        }

        void Update()
        {
            if (!Active())
            {
                return;
            }
            _brush.transform.localPosition = _render_volume_info._box_interaction._controller_local_position;
            if ((_tagging || _erasing) && _render_volume_info._box_interaction._controller_inside_volume)
            {
                Vector3 centre = Utilities.Math.LocalToVolumePosition(_render_volume_info._box_interaction._controller_local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);
                foreach (Vector3Int voxel in SelectorInstance.SphereVoxels(centre, (uint)_current_size, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth))
                {
                    if (_tagging)
                    {
                        _tags[voxel] = _current_label;
                    }
                    else
                    {
                        _tags.Remove(voxel);
                    }
                }
            }
        }

        // The brush shows the current size (a diameter in voxels, in box-local units) and label.
        private void SetBrush()
        {
            _brush.transform.localScale = new Vector3((float)_current_size / _render_volume_info._width, (float)_current_size / _render_volume_info._height, (float)_current_size / _render_volume_info._depth);
            _brush.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Constants.LABEL_COLORS[_current_label]);
        }
    }
}
