/*
 * Lets the user place numbered, label-coloured marker spheres inside a volume. For each colour in
 * Constants.LABEL_COLORS it keeps a Count holding the markers' volume-space positions and their
 * CountScript components, and the two lists are always appended together. Setup must run first: it
 * loads the sphere prefab, builds the Counts and creates one root object per label that matches
 * the volume's surrounding box in world space. AddCount places a marker at the controller,
 * LoadCounts rebuilds markers from saved positions, and the DeleteCount overloads remove them.
 * ToggleLabel picks the label for new markers, and Enable and Disable switch all marker colliders.
 */
using Diva.Interface;
using Diva.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Measure.Counter
{
    public class CounterInstance : VRFunction
    {
        [Header("Counter Specific")]
        public Count[] _count_array;
        /// <summary>
        /// Index into LABEL_COLORS and _count_array for the label that new markers get; it starts
        /// at 0 and only ToggleLabel changes it.
        /// </summary>
        private uint _current_label;
        /// <summary>
        /// Local scale applied to each sphere after parenting, so its world size also follows the
        /// label root, which copies the surrounding box's lossy scale.
        /// </summary>
        Vector3 _sphere_scale = 0.015f * Vector3.one;

        public GameObject _sphere_prefab;

        //returns the counts of every label
        public Count[] GetCountArray()
        { return _count_array; }

        //returns volume positions
        public Vector3[][] GetCounterArray()
        {
            // Sized by LABEL_COLORS, which is also how Setup sizes _count_array. Each slot holds a
            // copy of one label's positions, e.g. two markers on label 1 give counter[1] two
            // Vector3s, and the result matches what LoadCounts expects.
            Vector3[][] counter = new Vector3[Constants.LABEL_COLORS.Length][];
            for (int label = 0; label < _count_array.Length; label++)
            {
                counter[label] = _count_array[label]._volume_positions.ToArray();
            }
            return counter;
        }

        #region Public Functions

        //Instantiate components and objects
        //create empty game objects for count widget positions
        public override void Setup()
        {
            _sphere_prefab = Resources.Load("Diva/Scene/VR/Measure/Counter/Counter Sphere", typeof(GameObject)) as GameObject;

            //count array
            _count_array = new Count[Constants.LABEL_COLORS.Length];

            //set transform of the count root gameobject to follow render volume
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.transform.lossyScale;
            // The root gets the box's scale, rotation and position while it has no parent.
            // SetParent then keeps the world pose by default, so after reparenting to the box's
            // parent the root still coincides with the box.
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.transform.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.transform.position;
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            for (int i = 0; i < _count_array.Length; i++)
            {
                // Each label gets empty lists and a child root at the identity local transform.
                // Sphere local positions are therefore expressed in the root's box-matched space.
                _count_array[i] = new Count();
                _count_array[i]._count_scripts = new List<CountScript>();
                _count_array[i]._volume_positions = new List<Vector3>();
                _count_array[i]._label = (uint)i;
                _count_array[i]._root_go = new GameObject("Label " + i);
                _count_array[i]._root_go.transform.SetParent(_root_gameobject.transform);
                _count_array[i]._root_go.transform.localScale = Vector3.one;
                _count_array[i]._root_go.transform.localRotation = Quaternion.identity;
                _count_array[i]._root_go.transform.localPosition = Vector3.zero;
            }
        }

        public override void Enable()
        {
            // The ?. skips each icon update when no controller widget manager is returned. The
            // east icon shows the current label's colour.
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, IconCache.GetIcon("empty"), Color.clear);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, IconCache.GetIcon("close"), Color.red);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, IconCache.GetIcon("plus"), Color.white);

            // Turns every marker collider back on so the spheres can be hit again while the tool
            // is active.
            for (int i = 0; i < _count_array.Length; i++)
            {
                 for (int j = 0; j < _count_array[i]._count_scripts.Count; j++)
                {
                    _count_array[i]._count_scripts[j]._collider.enabled = true;
                }
            }
        }

        public override void Disable()
        {
            // The base Disable runs first, then all marker colliders are switched off, so markers
            // are not hit while the tool is inactive.
            base.Disable();
            
            for (int i = 0; i < _count_array.Length; i++)
            {
                for (int j = 0; j < _count_array[i]._count_scripts.Count; j++)
                {
                    _count_array[i]._count_scripts[j]._collider.enabled = false;
                }
            }  
        }
        
        //Reset count to factory settings
        public override void Reset()
        {
            // Each label's sphere objects are destroyed before both lists are cleared, because
            // clearing first would drop the only references to them. The label roots and
            // _current_label are kept.
            for (int i = 0; i < _count_array.Length; i++)
            {
                //remove all instantiated counter gameobjects and scripts associated
                for(int j = 0; j < _count_array[i]._count_scripts.Count; j++)
                    GameObject.Destroy(_count_array[i]._count_scripts[j].gameObject);
                
                //clear private arrays containing volume and local positions
                _count_array[i]._volume_positions.Clear();
                _count_array[i]._count_scripts.Clear();
            }

        }

        public void ToggleLabel()
        {
            // Cycles through labels and wraps to 0, e.g. with 5 colours the index goes
            // 0,1,2,3,4,0. The widget then shows the marker count of the newly selected label.
            if (_current_label < Constants.LABEL_COLORS.Length - 1) ++_current_label;
            else _current_label = 0;

            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, IconCache.GetIcon("tag"), Constants.LABEL_COLORS[_current_label]);
            Globals.GetControllerWidgetManager()?.SetCentreText(_count_array[_current_label]._volume_positions.Count.ToString());
        }

        public void LoadCounts(Vector3[][] volume_positions)
        {
            // Existing markers are always cleared first. A null outer array logs an error and
            // leaves the counter empty, null inner arrays are skipped, and an outer array longer
            // than _count_array throws on indexing.
            Reset();

            if (volume_positions == null)
            {
                Debug.LogError("No counter content");
                return;
            }

            //create counters from saved files
            for (int label = 0; label < volume_positions.Length; label++)
            {
                if (volume_positions[label] != null)
                {
                    for (int i = 0; i < volume_positions[label].Length; i++)
                    {
                        Vector3 vp = volume_positions[label][i];
                        // The saved value is a volume position; this converts it back to the local
                        // position used for placement, the inverse of the conversion in AddCount.
                        Vector3 lp = Math.VolumeToLocalPosition(vp, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);

                        //add counter to the volume position array of the count
                        _count_array[label]._volume_positions.Add(vp);

                        //create game object from counter sphere prefab
                        GameObject counter_sphere = Object.Instantiate(_sphere_prefab);
                        // Numbered by the label's list length after the add, so a label's first
                        // marker is "Sphere 1".
                        counter_sphere.name = "Sphere " + _count_array[label]._volume_positions.Count;

                        //make a script instance to store reference to this count's data and input handling
                        CountScript cs = counter_sphere.GetComponent<CountScript>();
                        cs._render_resource_handle = _render_volume_info._render_resource_handle;
                        cs._surrounding_box = _render_volume_info._surrounding_box.transform;
                        cs._volume_box_collider = _render_volume_info._surrounding_box.parent.GetComponent<BoxCollider>();
                        cs._label = (uint)label;
                        cs._renderer_go = counter_sphere;
                        cs._count_number = _count_array[label]._volume_positions.Count;
                        cs._local_position = lp;
                        cs.SetColor(Constants.LABEL_COLORS[label]);
                        // Loaded markers start with colliders off, and Enable turns them on.
                        cs._collider.enabled = false; //disable for start
                        _count_array[label]._count_scripts.Add(cs);

                        counter_sphere.GetComponent<SphereCameraLook>()._text.text = cs._count_number.ToString();
                        counter_sphere.transform.SetParent(_count_array[label]._root_go.transform);
                        // Reading .material gives this sphere its own material instance, so the
                        // keyword affects only this marker.
                        counter_sphere.GetComponent<MeshRenderer>().material.EnableKeyword("_EMISSION");
                        counter_sphere.transform.localScale = _sphere_scale;
                        //since the parent has it's own scaling we want to set local position at the very end
                        //this ensures that it is inside the volume and it's raycast will function properly
                        counter_sphere.transform.localPosition = lp;

                        // Shows the count of the current label, not of the label being loaded, and
                        // refreshes once per loaded marker.
                        Globals.GetControllerWidgetManager()?.SetCentreText(_count_array[_current_label]._volume_positions.Count.ToString());
                    }
                }
            }
        }

        public void AddCount()
        {
            //get local hit pos
            Vector3 local_pos = _render_volume_info._box_interaction._controller_local_position;

            // Nothing is added unless the box interaction reports the controller inside the
            // volume. The local position read above is only used inside this branch.
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                // The list stores the volume-space position, while the sphere is placed at the
                // local position.
                Vector3 volume_pos = Math.LocalToVolumePosition(local_pos, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth);

                //add counter to the volume position array of the count
                _count_array[_current_label]._volume_positions.Add(volume_pos);

                //create game object from counter sphere prefab
                GameObject counter_sphere = Object.Instantiate(_sphere_prefab);
                counter_sphere.name = "Sphere " + _count_array[_current_label]._volume_positions.Count;

                //make a script instance to store reference to this count's data and input handling
                CountScript cs = counter_sphere.GetComponent<CountScript>();
                cs._render_resource_handle = _render_volume_info._render_resource_handle;
                cs._surrounding_box = _render_volume_info._surrounding_box.transform;
                cs._volume_box_collider = _render_volume_info._surrounding_box.parent.GetComponent<BoxCollider>();
                cs._label = _current_label;
                cs._renderer_go = counter_sphere;
                // Equals the label's list length after the add, e.g. the third marker shows 3.
                // Deletions shorten the list, so after deleting marker 1 of 3, the next marker is
                // numbered 3 again.
                cs._count_number = _count_array[_current_label]._volume_positions.Count;
                cs._local_position = local_pos;
                cs.SetColor(Constants.LABEL_COLORS[_current_label]);
                // Enabled at once, unlike loaded markers, because adding happens while the tool is
                // in use.
                cs._collider.enabled = true;
                _count_array[_current_label]._count_scripts.Add(cs);

                counter_sphere.GetComponent<SphereCameraLook>()._text.text = cs._count_number.ToString();
                counter_sphere.transform.SetParent(_count_array[_current_label]._root_go.transform);
                counter_sphere.GetComponent<MeshRenderer>().material.EnableKeyword("_EMISSION");
                counter_sphere.transform.localScale = _sphere_scale;
                //since the parent has it's own scaling we want to set local position at the very end
                //this ensures that it is inside the volume and it's raycast will function properly
                counter_sphere.transform.localPosition = local_pos;

                Globals.GetControllerWidgetManager()?.SetCentreText(_count_array[_current_label]._volume_positions.Count.ToString());
            }
        }

        public void DeleteCount(GameObject counter_go)
        {
            //get the private count store
            CountScript cs = counter_go.GetComponent<CountScript>();
            // Objects without a CountScript remove nothing, but the widget text is still refreshed
            // below.
            if (cs != null)
            {
                //remove the counter
                _count_array[cs._label]._volume_positions.Remove(Math.LocalToVolumePosition(cs._local_position, _render_volume_info._width, _render_volume_info._height, _render_volume_info._depth));
                _count_array[cs._label]._count_scripts.Remove(cs);
                // Destroy is deferred to the end of the frame, and the script has already been
                // removed from the list.
                Destroy(cs.gameObject);
            }
            Globals.GetControllerWidgetManager()?.SetCentreText(_count_array[_current_label]._volume_positions.Count.ToString());
        }
        
        public void DeleteCount(int color_index, Vector3 position)
        {
            // Finds the first position within 0.01 of the given one and removes the script at the
            // same index, which relies on both lists being appended in step. Two markers at one
            // spot therefore need two calls, and an out-of-range color_index throws.
            for (int i = 0; i < _count_array[color_index]._volume_positions.Count; i++)
            {
                if (Vector3.Distance(_count_array[color_index]._volume_positions[i], position) < 0.01f)
                {
                    CountScript cs = _count_array[color_index]._count_scripts[i];
                    // cs._label equals color_index here, because scripts are only added to the
                    // Count of their own label.
                    _count_array[cs._label]._volume_positions.RemoveAt(i);
                    _count_array[cs._label]._count_scripts.Remove(cs);
                    Globals.GetControllerWidgetManager()?.SetCentreText(_count_array[_current_label]._volume_positions.Count.ToString());
                    Destroy(cs.gameObject);
                    return;
                }
            } 
        }
        #endregion

    }
}
