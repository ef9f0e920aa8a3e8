/*
 * Builds polyline rulers inside a rendered volume. ConnectSegment (from the controller) and
 * LoadRuler (from stored voxel coordinates) pass each point to UpdateGeometry, which stores the
 * point's voxel position and places a sphere. From the second point on, it also adds a line mesh
 * and a trigger collider carrying a LineScript. _segment_initiated and _current_segment are the
 * shared state: a segment opens on its first point and stays open until FinishSegment,
 * CancelSegment or a delete clears the flag. While a segment is open, Update stretches a yellow
 * preview line from the last point to the controller and shows its scaled length. Setup must run
 * first, because it creates the list, prefab and preview line that the other methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Diva.Volume;
using Diva.Utilities;

namespace Diva.Scene.Measure.Ruler
{
    public class RulerInstance : VRFunction
    {
        #region DYNAMIC_VARIABLES
        /// <summary>
        /// True while a segment is open and receiving points; a new RulerSegment is created only
        /// when this is false.
        /// </summary>
        private bool _segment_initiated = false;
        /// <summary>
        /// The segment that UpdateGeometry appends to. It still refers to the last segment after
        /// that segment is finished, until the next one starts.
        /// </summary>
        private RulerSegment _current_segment;
        #endregion

        #region STATIC_VARIABLES
        /// <summary>
        /// Holds every segment, open or finished, in creation order. Its count names the segment
        /// roots and labels the spheres.
        /// </summary>
        [Header("Ruler Specific")]
        public List<RulerSegment> _ruler_list;

        /// <summary>
        /// The preview line from the last placed point to the controller. It is built once in
        /// Setup, and afterwards only its vertices change.
        /// </summary>
        private GameObject _intermediate_line_go;
        private Mesh _intermediate_mesh;
        private MeshFilter _intermediate_mesh_filter;

        public GameObject _sphere_prefab;

        /// <summary>
        /// The local scale given to each endpoint sphere, relative to a segment root that carries
        /// the volume box's scale.
        /// </summary>
        private Vector3 _sphere_scale = 0.01f * Vector3.one;
        private Vector3 _collider_scale = 0.005f * Vector3.one;
        #endregion

        #region ACCESSORS
        public RulerSegment[] GetRulerSegments() { return _ruler_list.ToArray(); }
        /// <summary>
        /// Returns one array of voxel positions per segment, in list order, which is the same shape
        /// that LoadRuler takes. ToArray copies each list, so callers get snapshots.
        /// </summary>
        public Vector3[][] GetRulerArray()
        {
            Vector3[][] array = new Vector3[_ruler_list.Count][];
            for (int i = 0; i < array.Length; i++)
                array[i] = _ruler_list[i]._volume_positions.ToArray();
            return array;
        }
        #endregion

        #region INHERITED_METHODS
        public override void Setup()
        {
            _sphere_prefab = Resources.Load("Diva/Scene/VR/Measure/Ruler/Ruler Sphere", typeof(GameObject)) as GameObject;
            _ruler_list = new List<RulerSegment>();
            // The root copies the surrounding box's world scale, rotation and position. As a
            // result, local coordinates under it match the box's own local space, the unit cube
            // centred on zero that LoadRuler maps into.
            _root_gameobject.transform.localScale = _render_volume_info._surrounding_box.lossyScale;
            _root_gameobject.transform.rotation = _render_volume_info._surrounding_box.rotation;
            _root_gameobject.transform.position = _render_volume_info._surrounding_box.position;
            // SetParent keeps the world pose just copied, so the root stays aligned with the box
            // and then follows the box's parent.
            _root_gameobject.transform.SetParent(_render_volume_info._surrounding_box.parent);

            // INITIALIZE INTERMEDIATE LINE
            _intermediate_line_go = new GameObject("Intermediate Segment");
            _intermediate_line_go.transform.SetParent(_root_gameobject.transform);
            _intermediate_line_go.transform.localScale = Vector3.one;
            _intermediate_line_go.transform.localRotation = Quaternion.identity;
            _intermediate_line_go.transform.localPosition = Vector3.zero;
            _intermediate_line_go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diva/Line"));
            _intermediate_line_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Color.yellow);
            _intermediate_mesh_filter = _intermediate_line_go.AddComponent<MeshFilter>();
            _intermediate_mesh = new Mesh();
            // Two placeholder vertices joined by one line index; Update replaces the vertices
            // while a segment is open.
            _intermediate_mesh.vertices = new Vector3[2] { Vector3.zero, Vector3.zero };
            _intermediate_mesh.SetIndices(new int[2] { 0, 1 }, MeshTopology.Lines, 0);
            _intermediate_mesh_filter.mesh = _intermediate_mesh;
            // Stays hidden until UpdateGeometry places a point.
            _intermediate_line_go.SetActive(false);
        }
        public override void Enable()
        {
            // Sets the ruler's four controller icons. RemoveDistance sets the same set, and
            // DisplayDistance blanks them.
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, Interface.IconCache.GetIcon("finish"), Color.green);
    		Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, Interface.IconCache.GetIcon("undo"), Color.white);
    		Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("close"), Color.red);
    		Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, Interface.IconCache.GetIcon("plus"), Color.white);
            // ENABLE ALL CURRENT COLLIDERS
            for (int i = 0; i < _ruler_list.Count; i++)
            {
                // Re-activates the line colliders that Disable turned off, so the lines can be hit
                // again.
                for (int j = 0; j < _ruler_list[i]._colliders_go.Count; j++)
                    _ruler_list[i]._colliders_go[j].SetActive(true);
            }
        }
        public override void Disable()
        {
            // base.Disable runs before the colliders are deactivated, so lines cannot be hit while
            // the tool is off.
            base.Disable();
            // DISABLE ALL COLLIDERS
            for (int i = 0; i < _ruler_list.Count; i++)
            {
                for (int j = 0; j < _ruler_list[i]._colliders_go.Count; j++)
                    _ruler_list[i]._colliders_go[j].SetActive(false);
            }
        }
        /// <summary>
        /// Destroys every segment with its line objects and endpoint spheres and empties _ruler_list.
        /// </summary>
        public override void Reset()
        {
            for (int i = 0; i < _ruler_list.Count; i++)
            {
                for (int j = 0; j < _ruler_list[i]._line_scripts.Count; j++)
                {
                    if (_ruler_list[i]._line_scripts[j]._sphere_1_go != null)
                        Destroy(_ruler_list[i]._line_scripts[j]._sphere_1_go);
                    if (_ruler_list[i]._line_scripts[j]._sphere_2_go != null)
                        Destroy(_ruler_list[i]._line_scripts[j]._sphere_2_go);
                    Destroy(_ruler_list[i]._line_scripts[j]._line_go);
                }

                _ruler_list[i]._lines.Clear();
                _ruler_list[i]._spheres.Clear();
                _ruler_list[i]._distances.Clear();
                _ruler_list[i]._volume_positions.Clear();
                _ruler_list[i]._line_scripts.Clear();
                _ruler_list[i]._colliders_go.Clear();
                // Destroying the root also removes the children parented under it, which covers
                // spheres of segments that have no line.
                Destroy(_ruler_list[i]._root_go);
            }
            _ruler_list.Clear();
            // With the flag cleared, the next ConnectSegment starts a fresh segment.
            _segment_initiated = false;
        }
        #endregion
        #region CUSTOM_METHODS
        /// <summary>
        /// Replaces all rulers with the given voxel polylines. Each non-null inner array becomes
        /// one segment, closed by FinishSegment. An inner array with one point therefore leaves
        /// nothing, and an empty inner array never opens a segment. Null inner arrays are skipped.
        /// </summary>
        public void LoadRuler(Vector3[][] volume_positions)
        {
            // Reset runs before the null check, so a null argument still clears the existing
            // rulers.
            Reset();
            if (volume_positions == null)
            {
                Debug.LogError("No ruler content");
                return;
            }
            for (int i = 0; i < volume_positions.Length; i++)
            {
                if (volume_positions[i] != null)
                {
                    // Forcing the flag off makes the first point of each inner array open a new
                    // segment.
                    _segment_initiated = false;
                    for (int j = 0; j < volume_positions[i].Length; j++)
                    {
                        // NORMALIZE THE POSITION
                        Vector3 voxel_position = volume_positions[i][j];
                        Vector3 local_pos = Vector3.zero;
                        // Maps voxel coordinates to box-local ones: with a width of 256, x = 64
                        // gives 64/256 - 0.5 = -0.25.
                        local_pos.x = voxel_position.x / _render_volume_info._width - 0.5f;
                        local_pos.y = voxel_position.y / _render_volume_info._height - 0.5f;
                        local_pos.z = voxel_position.z / _render_volume_info._depth - 0.5f;

                        // INITIALIZE THE SEGMENT
                        if (!_segment_initiated)
                        {
                            RulerSegment ruler_segment = new RulerSegment();
                            ruler_segment._root_go = new GameObject("Ruler " + _ruler_list.Count);
                            ruler_segment._root_go.transform.SetParent(_root_gameobject.transform);
                            ruler_segment._root_go.transform.localScale = Vector3.one;
                            ruler_segment._root_go.transform.localRotation = Quaternion.identity;
                            ruler_segment._root_go.transform.localPosition = Vector3.zero;
                            ruler_segment._volume_positions = new List<Vector3>();
                            ruler_segment._spheres = new List<GameObject>();
                            ruler_segment._lines = new List<GameObject>();
                            ruler_segment._colliders_go = new List<GameObject>();
                            ruler_segment._line_scripts = new List<LineScript>();
                            ruler_segment._distances = new List<float>();
                            _ruler_list.Add(ruler_segment);
                            _current_segment = ruler_segment;
                            _segment_initiated = true;
                        }
                        // UpdateGeometry converts the local position back to voxel coordinates
                        // when it stores the point.
                        UpdateGeometry(local_pos);
                    }
                    // Closes the segment and hides the preview line that each UpdateGeometry call
                    // showed.
                    FinishSegment();
                }
            }
        }
        /// <summary>
        /// Adds the controller's current box-local position as the next point, but only when the
        /// controller is inside the volume; otherwise the call does nothing. The first call after a
        /// segment is finished opens a new one.
        /// </summary>
        public void ConnectSegment()
        {
            Vector3 local_position = _render_volume_info._box_interaction._controller_local_position;
            if (_render_volume_info._box_interaction._controller_inside_volume)
            {
                // INITIALIZE THE SEGMENT
                if (!_segment_initiated)
                {
                    RulerSegment ruler_segment = new RulerSegment();
                    // Segment roots sit under the volume root with an identity local transform, so
                    // every point shares the box-local space.
                    ruler_segment._root_go = new GameObject("Ruler " + _ruler_list.Count);
                    ruler_segment._root_go.transform.SetParent(_root_gameobject.transform);
                    ruler_segment._root_go.transform.localScale = Vector3.one;
                    ruler_segment._root_go.transform.localRotation = Quaternion.identity;
                    ruler_segment._root_go.transform.localPosition = Vector3.zero;
                    ruler_segment._volume_positions = new List<Vector3>();
                    ruler_segment._spheres = new List<GameObject>();
                    ruler_segment._lines = new List<GameObject>();
                    ruler_segment._colliders_go = new List<GameObject>();
                    ruler_segment._line_scripts = new List<LineScript>();
                    ruler_segment._distances = new List<float>();
                    _ruler_list.Add(ruler_segment);
                    _current_segment = ruler_segment;
                    _segment_initiated = true;
                }
                // ADD POSITION, SPHERE, HANDLE ALREADY EXISTING EORS
                // LINE GO IS CREATED ONCE WE HAVE 2 POINTS
                UpdateGeometry(local_position);
            }
        }
        /// <summary>
        /// Shows the given distance in the widget centre and blanks the four icons, but only while
        /// no segment is open, because during an open segment Update writes the centre text. The
        /// "F" format prints fixed point, so 3.14159 typically shows as 3.14.
        /// </summary>
        public void DisplayDistance(float distance)
        {
            if (!_segment_initiated)
            {
				Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, Interface.IconCache.GetIcon("empty"), Color.clear);
				Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, Interface.IconCache.GetIcon("empty"), Color.clear);
				Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("empty"), Color.clear);
				Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, Interface.IconCache.GetIcon("empty"), Color.clear);
                Globals.GetControllerWidgetManager()?.SetCentreText(distance.ToString("F"));
            }
        }
        /// <summary>
        /// Reverses DisplayDistance by restoring the ruler icons set in Enable and emptying the
        /// centre text.
        /// </summary>
        public void RemoveDistance()
        {
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, Interface.IconCache.GetIcon("finish"), Color.green);
    		Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, Interface.IconCache.GetIcon("undo"), Color.white);
    		Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("close"), Color.red);
    		Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, Interface.IconCache.GetIcon("plus"), Color.white);
            Globals.GetControllerWidgetManager()?.SetCentreText("");
        }
        /// <summary>
        /// Appends one point to _current_segment, so a segment must already be open. It stores the
        /// voxel position and adds a grey sphere. From the second point on, it also builds the line
        /// from the previous point, a trigger collider at the line's midpoint, and the LineScript
        /// that links line, spheres and segment. Finally it shows the preview line.
        /// </summary>
        private void UpdateGeometry(Vector3 local_position)
        {
            Vector3 volume_position = Math.LocalToVolumePosition(local_position, _render_volume_info._width,
                                                                                 _render_volume_info._height,
                                                                                 _render_volume_info._depth);
            // ADD VOLUME POSITION
            _current_segment._volume_positions.Add(volume_position);

            // SPHERE
            GameObject sphere_go = Instantiate(_sphere_prefab);
            sphere_go.name = "Sphere " + _current_segment._spheres.Count;
            // The label is the number of segments in the list, which is the one-based index of the
            // newest segment.
            sphere_go.GetComponent<SphereCameraLook>()._text.text = _ruler_list.Count.ToString();
            sphere_go.transform.SetParent(_current_segment._root_go.transform);
            sphere_go.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Diva/Line"));
            sphere_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Color.grey);
            sphere_go.transform.localScale = _sphere_scale;
            sphere_go.transform.localPosition = local_position;
            _current_segment._spheres.Add(sphere_go);

            // Only the second and later points form a line back to the point before them.
            if (_current_segment._volume_positions.Count > 1)
            {
                // LINE
                GameObject line_go = new GameObject("Line " + _current_segment._lines.Count);
                line_go.transform.SetParent(_current_segment._root_go.transform);
                line_go.transform.localPosition = Vector3.zero;
                line_go.transform.localScale = Vector3.one;
                line_go.transform.localRotation = Quaternion.identity;

                // The start of the line is recovered from the previous point's stored voxel
                // position, not from its sphere.
                Vector3 start_position = Math.VolumeToLocalPosition(_current_segment._volume_positions[_current_segment._volume_positions.Count - 2],
                                                _render_volume_info._width,
                                                _render_volume_info._height,
                                                _render_volume_info._depth);
                Vector3[] vertices = new Vector3[2] { start_position, local_position };
                MeshRenderer mesh_renderer = line_go.AddComponent<MeshRenderer>();
                MeshFilter mesh_filter = line_go.AddComponent<MeshFilter>();
                mesh_renderer.material = new Material(Shader.Find("Diva/Line"));
                mesh_renderer.material.SetColor(Constants.SHADER_ID_COLOR, Color.grey);
                Mesh mesh = new Mesh();
                mesh.vertices = vertices;
                mesh.SetIndices(new int[2] { 0, 1 }, MeshTopology.Lines, 0);
                mesh_filter.mesh = mesh;

                GameObject segment_collider_go = new GameObject("Collider " + _current_segment._lines.Count);
                // COLLIDER
                BoxCollider box_collider = segment_collider_go.AddComponent<BoxCollider>();
                box_collider.isTrigger = true;
                box_collider.center = Vector3.zero;
                box_collider.size = Vector3.one;
                // A Rigidbody without gravity on the trigger's object lets Unity report trigger
                // contacts with colliders that have no Rigidbody of their own.
                Rigidbody rigidbody = segment_collider_go.AddComponent<Rigidbody>();
                rigidbody.isKinematic = false;
                rigidbody.useGravity = false;

                // Scales the local difference per axis by _voxel_scale before taking the
                // magnitude, so (0.5, 0, 0) with a voxel scale of (2, 1, 1) gives 1.
                float distance = Vector3.Magnitude(Vector3.Scale(vertices[0] - vertices[1], _render_volume_info._voxel_scale));

                // UPDATE THE LAST SEGMENT SCRIPT
                LineScript segment_script = segment_collider_go.AddComponent<LineScript>();
                // _line_length gets this scaled length, whereas _distance and the _distances list
                // below get the unscaled box-local length.
                segment_script._line_length = distance;

                // LINE SCRIPT
                segment_script._render_resource_handle = _render_volume_info._render_resource_handle;
                segment_script._surrounding_box = _render_volume_info._surrounding_box.transform;
                segment_script._volume_go = _render_volume_info._surrounding_box.parent.gameObject;
                segment_script._segment = _current_segment;
                // The previous sphere is second to last in the list, because the new sphere was
                // already added.
                segment_script._sphere_1_go = _current_segment._spheres[_current_segment._spheres.Count - 2];
                segment_script._local_position_1 = segment_script._sphere_1_go.transform.localPosition;
                segment_script._sphere_2_go = sphere_go;
                segment_script._local_position_2 = segment_script._sphere_2_go.transform.localPosition;
                segment_script._line_go = line_go;
                _current_segment._line_scripts.Add(segment_script);

                // The collider shares the line's parent, the segment root.
                segment_collider_go.transform.SetParent(line_go.transform.parent);
                segment_collider_go.transform.localScale = Vector3.one;
                // The rotation reset is overwritten by LookAt below, which points the collider's z
                // axis from the midpoint toward the new sphere.
                segment_collider_go.transform.rotation = Quaternion.identity;
                segment_collider_go.transform.localPosition = Vector3.zero;
                // This length is in box-local units, unlike the scaled distance above.
                float length = Vector3.Distance(vertices[0], vertices[1]);
                // START LOCAL POSITION -> END LOCAL POSITION IN DENORMALIZED SPACE
                Vector3 middle_position = ((segment_script._sphere_1_go.transform.localPosition + segment_script._sphere_2_go.transform.localPosition) / 2);
                segment_collider_go.transform.localPosition = middle_position;
                segment_collider_go.transform.LookAt(sphere_go.transform);


                // The line lists grow together, one entry per line, so index i in _lines,
                // _colliders_go, _distances and _line_scripts refers to the same line; a segment
                // with n points has n - 1 lines.
                _current_segment._colliders_go.Add(segment_collider_go);
                _current_segment._lines.Add(line_go);
                _current_segment._distances.Add(length);

                segment_script._local_position_collider = middle_position;
                segment_script._collider_go = segment_collider_go;
                segment_script._distance = length;
            }
            // Every point shows the preview line, the first point included; Update then fills in
            // the preview's vertices.
            _intermediate_line_go.SetActive(true);
        }
        /// <summary>
        /// Removes the last position, sphere and line with its collider, script and distance. A
        /// segment with a single point is left unchanged.
        /// </summary>
        public void UndoSegment()
        {
            // Does nothing when no segment is open.
            if (_segment_initiated)
            {
                // The flag goes off here and back on at the end, so the segment is still open
                // after the undo.
                _segment_initiated = false;
                if (_current_segment._volume_positions.Count > 1)
                {
                    // REMOVE THE LAST VOLUME POSITION
                    _current_segment._volume_positions.RemoveAt(_current_segment._volume_positions.Count - 1);
                    // REMOVE THE LAST SPHERE
                    GameObject sphere_go = _current_segment._spheres[_current_segment._spheres.Count - 1];
                    _current_segment._spheres.RemoveAt(_current_segment._spheres.Count - 1);
                    Destroy(sphere_go);
                    // REMOVE THE LAST LINE
                    if (_current_segment._lines.Count > 0)
                    {
                        // The last line always joins the last two points, so it goes together with
                        // the removed point.
                        GameObject line_go = _current_segment._lines[_current_segment._lines.Count - 1];
                        _current_segment._lines.RemoveAt(_current_segment._lines.Count - 1);
                        Destroy(line_go);
                        // The line's collider carries its LineScript; both go, with the line's distance.
                        Destroy(_current_segment._colliders_go[_current_segment._colliders_go.Count - 1]);
                        _current_segment._colliders_go.RemoveAt(_current_segment._colliders_go.Count - 1);
                        _current_segment._line_scripts.RemoveAt(_current_segment._line_scripts.Count - 1);
                        _current_segment._distances.RemoveAt(_current_segment._distances.Count - 1);
                    }
                }
                _segment_initiated = true;
            }
        }
        // CANCEL SEGMENT AND DISABLE INTERMEDIATE LINE
        public void CancelSegment()
        {
            if (_segment_initiated)
            {
                // Discards the whole open segment, every point and line of it, whereas UndoSegment
                // drops only one point.
                DeleteSegment(_current_segment);
                _intermediate_line_go.SetActive(false);
                Globals.GetControllerWidgetManager()?.SetCentreText("");
                _segment_initiated = false;
            }
        }
        // FINISH SEGMENT AND DISABLE INTERMEDIATE LINE //DELETE LAST POINTS IF THERE IS NO SPECIFIED SEGMENT
        public void FinishSegment()
        {
            if (_segment_initiated)
            {
                // A one-point segment has no line, so it is deleted rather than kept.
                if (_current_segment._volume_positions.Count == 1)
                    DeleteSegment(_current_segment);
                _intermediate_line_go.SetActive(false);
                Globals.GetControllerWidgetManager()?.SetCentreText("");
                _segment_initiated = false;
            }
        }
        /// <summary>
        /// Removes the segment from the list and destroys its objects. Clearing the flag and hiding
        /// the preview are left to the caller, as CancelSegment and the GameObject overload do.
        /// </summary>
        public void DeleteSegment(RulerSegment ruler_segment)
        {
            _ruler_list.Remove(ruler_segment);
            for (int i = 0; i < ruler_segment._spheres.Count; i++)
                Destroy(ruler_segment._spheres[i]);
            for (int i = 0; i < ruler_segment._lines.Count; i++)
                Destroy(ruler_segment._lines[i]);
            for (int i = 0; i < ruler_segment._colliders_go.Count; i++)
                Destroy(ruler_segment._colliders_go[i]);
            for (int i = 0; i < ruler_segment._line_scripts.Count; i++)
                Destroy(ruler_segment._line_scripts[i]);
            Destroy(ruler_segment._root_go);
        }
        /// <summary>
        /// Deletes the first segment whose first stored voxel position lies within 0.01 of the
        /// given position, comparing in voxel coordinates. Only that one segment is removed, and
        /// the open-segment flag is left as it was.
        /// </summary>
        public void DeleteSegment(Vector3 position) //SEARCH TO SEE IF THERE IS A SEGMENT AT A SPECIFIED POSITION
        {
            for (int i = 0; i < _ruler_list.Count; i++)
                if (Vector3.Distance(_ruler_list[i]._volume_positions[0], position) < 0.01f)
                {
                    RulerSegment ruler_segment = _ruler_list[i];
                    _ruler_list.Remove(ruler_segment);
                    for (int k = 0; k < ruler_segment._spheres.Count; k++)
                        Destroy(ruler_segment._spheres[k]);
                    for (int k = 0; k < ruler_segment._lines.Count; k++)
                        Destroy(ruler_segment._lines[k]);
                    for (int k = 0; k < ruler_segment._colliders_go.Count; k++)
                        Destroy(ruler_segment._colliders_go[k]);
                    for (int k = 0; k < ruler_segment._line_scripts.Count; k++)
                        Destroy(ruler_segment._line_scripts[k]);
                    Destroy(ruler_segment._root_go);
                    return;
                }
        }
        /// <summary>
        /// Finds the segment through the LineScript on the given object. That script sits on a
        /// line's collider object rather than on its mesh object, and objects without one are
        /// ignored. On a match, no segment is left open, the preview is hidden and the icons are
        /// restored.
        /// </summary>
        public void DeleteSegment(GameObject line_go) // SEARCH FOR A SEGMENT IN THE VOLUME
        {
            LineScript line_script = line_go.GetComponent<LineScript>();
            if (line_script != null)
            {
                DeleteSegment(line_script._segment);
                RemoveDistance();
                _intermediate_line_go.SetActive(false);
                _segment_initiated = false;
            }
        }
        #endregion

        #region UNITY_INTERACTIONS
        /// <summary>
        /// While a segment is open and a master controller exists, redraws the preview from the
        /// last stored point to the controller's box-local position. It also writes the preview's
        /// length, scaled by _voxel_scale as in UpdateGeometry, into the widget centre.
        /// </summary>
        private void Update()
        {
            if (_segment_initiated && Globals.GetMasterController() != null)
            {
                // Update Intermediate Line
                if (_current_segment._volume_positions.Count > 0)
                {
                    Vector3 start_position = Math.VolumeToLocalPosition(_current_segment._volume_positions[_current_segment._volume_positions.Count - 1],
                                                _render_volume_info._width,
                                                _render_volume_info._height,
                                                _render_volume_info._depth);
                    // SET THE END OF THE TEMP LINE TO THE LOCAL CONTROLLER POSITION
                    Vector3 local_position = _render_volume_info._box_interaction._controller_local_position;
                    _intermediate_mesh.vertices = new Vector3[2] { start_position, local_position };
                    _intermediate_mesh_filter.mesh = _intermediate_mesh;

                    float magnitude = Vector3.Magnitude(Vector3.Scale(local_position - start_position, _render_volume_info._voxel_scale));
                    Globals.GetControllerWidgetManager()?.SetCentreText(magnitude.ToString("F"));
                }
            }
        }
        #endregion
    }
}
