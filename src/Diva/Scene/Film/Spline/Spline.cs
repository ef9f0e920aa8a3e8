/*
 * Lets the user place camera control points inside a render volume, draws a Catmull-Rom curve
 * through them and flies the camera along it with squad-blended rotations. ConnectSegment opens a
 * segment and adds a point at the controller. UpdateGeometry stores each point as a volume-space
 * position and a rotation in the SplineSegment lists, adds a sphere carrying a SplineScript, then
 * redraws the line mesh. While a segment is open, Update stretches a yellow helper line to the
 * controller, and during playback it advances a progress value counted in control points.
 * FinishSegment, CancelSegment and UndoSegment edit or close the open segment, and DeleteSegment
 * tears it down.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.Film.Spline
{
    public class SplineInstance : VRFunction
    {
        //------------------------------------------------------------
        // MEMBERS
        private bool _segment_initiated;
        /// <summary>
        /// Setup assigns a bare new SplineSegment; the lists and objects read below are created by
        /// ConnectSegment or LoadSpline.
        /// </summary>
        private SplineSegment _spline_segment;

        /// <summary>
        /// Helper line from the last placed point to the controller: a two-vertex Lines mesh whose
        /// ends Update rewrites each frame while a segment is open.
        /// </summary>
        private GameObject _intermediate_line_go;
        private Mesh _intermediate_mesh;
        private MeshFilter _intermediate_mf;

        private Vector3 _sphere_scale = 0.01f * Vector3.one;

        /// <summary>
        /// Any prefab assigned in the inspector is replaced when Setup loads it from Resources.
        /// </summary>
        [Header("Spline Specific")]
        public GameObject _sphere_prefab;

        /// <summary>
        /// Index used by LinkCameraToSpline; SetControlPoint only accepts values below the point
        /// count.
        /// </summary>
        private uint _current_control_point;
        /// <summary>
        /// Playback position in control points: the integer part picks the curve section and the
        /// fraction is t within it, so 2.25 means a quarter of the way from point 2 to point 3.
        /// </summary>
        private float _spline_progress;
        /// <summary>
        /// Seconds spent per control point during playback; Update divides the frame time by it, so
        /// 2.0 halves the speed.
        /// </summary>
        private float _spline_speed = 1.0f;

        /// <summary>
        /// _play_spline makes Update drive the camera; _loop_spline makes index lookups wrap around
        /// and restarts progress at the end.
        /// </summary>
        private bool _play_spline;
        private bool _loop_spline;

        //------------------------------------------------------------
        // STATIC METHODS
        private Quaternion GetQuaternionIntermediate(Quaternion q0, Quaternion q1, Quaternion q2)
        {
            // Squad inner control point for q1: q1 * exp(-(log(q1^-1 q0) + log(q1^-1 q2)) / 4).
            // The conjugate stands in for the inverse, which is exact only for unit quaternions.
            Quaternion qi = GetConjugateQuaternion(q1);
            Quaternion qi_0 = GetLogQuaternion(qi * q0);
            Quaternion qi_2 = GetLogQuaternion(qi * q2);
            // The components are summed and scaled by -0.25 by hand because Unity's Quaternion has
            // no addition or scalar product operators.
            Quaternion sum = new Quaternion(-0.25f * (qi_0.x + qi_2.x),
                                            -0.25f * (qi_0.y + qi_2.y),
                                            -0.25f * (qi_0.z + qi_2.z), 
                                            -0.25f * (qi_0.w + qi_2.w));
            Quaternion result = q1 * GetExpQuaternion(sum);
            return result;
        }

        /// <summary>
        /// Squad blend: slerps the two endpoints and the two inner control points at t, then slerps
        /// those results by 2t(1-t). That weight is 0 at t = 0 and t = 1, so the curve passes
        /// through q0 and q1, and it peaks at 0.5 when t = 0.5.
        /// </summary>
        public static Quaternion GetSlerpQuaternion(float t, Quaternion q0,  Quaternion q1, Quaternion a0, Quaternion a1)
        {
            float helper = 2.0f * t * (1.0f - t);
            Quaternion left = Quaternion.Slerp(q0, q1, t);
            Quaternion right = Quaternion.Slerp(a0, a1, t);
            Quaternion result = Quaternion.Slerp(left, right, helper);
            return result;
        }

        /// <summary>
        /// Exponential of a pure quaternion: treats x, y and z as a vector of length mag and
        /// returns (sin(mag)/mag * v, cos(mag)); the input w is ignored.
        /// </summary>
        public static Quaternion GetExpQuaternion(Quaternion q)
        {
            Quaternion result = q;
            float mag = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z);
            float sine = Mathf.Sin(mag);
            result.w = Mathf.Cos(mag);
            // When |sin(mag)| is tiny, the vector part is copied unchanged, which avoids dividing
            // by a zero mag; near mag = 0 the factor sin(mag)/mag is close to 1 anyway.
            if (Mathf.Abs(sine) > 0.0001)
            {
                float ar = sine / mag;
                result.x = ar * q.x;
                result.y = ar * q.y;
                result.z = ar * q.z;
            }

            return result;
        }

        /// <summary>
        /// Negates the vector part; for a unit quaternion this equals the inverse, which is how
        /// GetQuaternionIntermediate uses it.
        /// </summary>
        public static Quaternion GetConjugateQuaternion(Quaternion q)
        {
            Quaternion conjugate = new Quaternion(-q.x, -q.y, -q.z, q.w);
            return conjugate;
        }

        /// <summary>
        /// Logarithm of a unit quaternion: angle = acos(w), the vector part is scaled by
        /// angle/sin(angle) and w is set to 0. The |w| &lt; 1 test keeps Acos inside its domain;
        /// otherwise the vector part is copied, so the identity (0,0,0,1) gives (0,0,0,0).
        /// </summary>
        public static Quaternion GetLogQuaternion(Quaternion q)
        {
            Quaternion result = q;
            result.w = 0.0f;
            if (Mathf.Abs(q.w) < 1.0f)
            {
                float mag = Mathf.Acos(q.w);
                float sine = Mathf.Sin(mag);
                if (Mathf.Abs(sine) > 0.0001)
                {
                    float ar = mag / sine;
                    result.x = q.x * ar;
                    result.y = q.y * ar;
                    result.z = q.z * ar;
                }
            }
            return result;
        }

        //------------------------------------------------------------
        // METHODS

        public override void Setup()
        {
            // UpdateGeometry instantiates this prefab and reads its MeshRenderer and SplineScript,
            // so the prefab must carry both.
            this._sphere_prefab = Resources.Load("Diva/Scene/VR/Film/Spline/Spline Sphere", typeof(GameObject)) as GameObject;
           
            // Gives Reset, ValidSpline and DeleteSegment a segment object before any point is
            // placed.
            _spline_segment = new SplineSegment();

            // The root copies the box's world scale, rotation and position; SetParent keeps these
            // world values, so the spheres under the root share the box's frame.
            this._root_gameobject.transform.localScale = this._render_volume_info._surrounding_box.lossyScale;
            this._root_gameobject.transform.rotation = this._render_volume_info._surrounding_box.rotation;
            this._root_gameobject.transform.position = this._render_volume_info._surrounding_box.position;
            this._root_gameobject.transform.SetParent(this._render_volume_info._surrounding_box.parent);

            // Starts with two zero vertices and hidden; UpdateGeometry shows it and Update moves
            // its ends.
            _intermediate_line_go = new GameObject("Intermediate Segment");
            _intermediate_line_go.transform.SetParent(this._root_gameobject.transform);
            _intermediate_line_go.transform.localScale = Vector3.one;
            _intermediate_line_go.transform.localRotation = Quaternion.identity;
            _intermediate_line_go.transform.localPosition = Vector3.zero;
            _intermediate_line_go.AddComponent<MeshRenderer>();
            _intermediate_line_go.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Diva/Line"));
            _intermediate_line_go.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Color.yellow);
            _intermediate_mf = _intermediate_line_go.AddComponent<MeshFilter>();
            _intermediate_mesh = new Mesh();
            _intermediate_mesh.vertices = new Vector3[] { Vector3.zero, Vector3.zero };
            _intermediate_mesh.SetIndices(new int[] { 0, 1 }, MeshTopology.Lines, 0);
            _intermediate_mf.mesh = _intermediate_mesh;
            _intermediate_line_go.SetActive(false);
        }

        public SplineSegment GetSplineSegment()
        {
            return _spline_segment;
        }

        /// <summary>
        /// Requires at least four points, the same minimum DrawSpline needs before it builds any
        /// curve.
        /// </summary>
        public bool ValidSpline()
        {
            bool is_nonzero = _spline_segment._volume_positions != null;
            bool is_valid = is_nonzero == true ? _spline_segment._volume_positions.Count > 3 : false;
            return is_valid;
        }

        /// <summary>
        /// Restarts progress at 0 and hides the root object, and with it the spheres and the curve,
        /// while Update drives the camera.
        /// </summary>
        public void PlaySpline()
        {
            this._play_spline = true;
            this._spline_progress = 0.0f;
            _root_gameobject.SetActive(false);
        }

        /// <summary>
        /// Also resets progress to 0, so the next PlaySpline starts from the first point instead of
        /// resuming.
        /// </summary>
        public void PauseSpline()
        {
            this._play_spline = false;
            this._spline_progress = 0.0f;
            _root_gameobject.SetActive(true);
        }

        public void SetControlPoint(uint control_point)
        {
            // control_point is unsigned, so the >= 0 test always holds. Out-of-range values are
            // ignored and the previous index is kept, and the segment's position list must exist.
            bool in_range = (control_point >= 0 && control_point < _spline_segment._volume_positions.Count);
            if (in_range)
            {
                this._current_control_point = control_point;
            }
        }


        /// <summary>
        /// Disables mouse rotation on the volume's parent and snaps the camera to the selected
        /// sphere's world pose. The sphere list and the position list are appended and trimmed
        /// together, so an index checked against positions also fits here.
        /// </summary>
        public void LinkCameraToSpline()
        {
            _render_volume_info._surrounding_box.parent.GetComponent<MouseballRotation>().enabled = false;

            Globals._camera.transform.position = this._spline_segment._spline_scripts[(int)this._current_control_point].transform.position;
            Globals._camera.transform.rotation = this._spline_segment._spline_scripts[(int)this._current_control_point].transform.rotation;
        }

        /// <summary>
        /// Re-enables mouse rotation and resets the camera's local transform to identity under its
        /// parent.
        /// </summary>
        public void LinkCameraToDesktop()
        {
            _render_volume_info._surrounding_box.parent.GetComponent<MouseballRotation>().enabled = true;

            Globals._camera.transform.localScale = Vector3.one;
            Globals._camera.transform.localRotation = Quaternion.identity;
            Globals._camera.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }

        public void SetSplineSpeed(float speed)
        {
            this._spline_speed = speed;
        }

        /// <summary>
        /// Takes a fraction of the whole path, not a time: it is multiplied by the point count to
        /// get progress. For example, 0.5 with 8 points gives progress 4.0, which is t = 0 at point
        /// 4. The camera rotation is the stored local rotation turned into world space by the box
        /// rotation.
        /// </summary>
        public void SetSplineDuration(float duration)
        {
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;
            GetSplineInformation(ref position, ref rotation, duration * this._spline_segment._spline_scripts.Count);
            Globals._camera.transform.position = position;
            Globals._camera.transform.rotation = this._render_volume_info._surrounding_box.rotation * rotation;
        }

        /// <summary>
        /// Reads the position list, so it needs a segment that has lists.
        /// </summary>
        public uint NumberOfControlPoints()
        {
            return (uint)this._spline_segment._volume_positions.Count;
        }

        /// <summary>
        /// Only sets finish, undo, close and plus icons on the controller widget; it places no
        /// points and starts nothing.
        /// </summary>
        public override void Enable()
        {
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.East, Interface.IconCache.GetIcon("finish"), Color.green);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.West, Interface.IconCache.GetIcon("undo"), Color.white);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.North, Interface.IconCache.GetIcon("close"), Color.red);
            Globals.GetControllerWidgetManager()?.SetIcon(ControllerIcon.South, Interface.IconCache.GetIcon("plus"), Color.white);
        }

        /// <summary>
        /// LoadSpline calls this first, so loading always discards the current segment.
        /// </summary>
        public override void Reset() 
        {
            // Remove the spline here
            DeleteSegment(this._spline_segment);
        }

        public override void Disable()
        {
            base.Disable();

            return;
        }

        /// <summary>
        /// Redraws at once because looping changes which neighbours DrawSpline uses at the ends,
        /// closing the curve back to the first point.
        /// </summary>
        public void LoopSpline(bool active)
        {
            this._loop_spline = active;
            DrawSpline();
        }

        /// <summary>
        /// Each call adds one control point at the controller. When no segment is open, the old
        /// segment is destroyed first and replaced by one with empty lists and a green line object.
        /// The point's rotation is the controller's world rotation made relative to the box by the
        /// inverse box rotation, which playback later multiplies back by the box rotation.
        /// </summary>
        public void ConnectSegment()
        {
            // Check if a segment already exists so it gets destroyed
            if (this._segment_initiated == false)
            {
                DeleteSegment(this._spline_segment);

                SplineSegment new_segment = new SplineSegment();
                new_segment._root_go = new GameObject("Spline Segment");
                new_segment._root_go.transform.SetParent(this._root_gameobject.transform);
                new_segment._root_go.transform.localScale = Vector3.one;
                new_segment._root_go.transform.localRotation = Quaternion.identity;
                new_segment._root_go.transform.localPosition = Vector3.zero;
                new_segment._volume_positions = new List<Vector3>();
                new_segment._local_rotations = new List<Quaternion>();
                new_segment._spline_scripts = new List<SplineScript>();

                new_segment._spline_section = new GameObject("Spline Section");
                new_segment._spline_section.transform.SetParent(new_segment._root_go.transform);
                new_segment._spline_section.transform.localPosition = Vector3.zero;
                new_segment._spline_section.transform.localScale = Vector3.one;
                new_segment._spline_section.transform.localRotation = Quaternion.identity;
                new_segment._spline_section.AddComponent<MeshFilter>();
                new_segment._spline_section.AddComponent<MeshRenderer>();
                new_segment._spline_section.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Diva/Line"));
                new_segment._spline_section.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Color.green);

                this._spline_segment = new_segment;
                this._segment_initiated = true;
            }

            // Create the control point
            UpdateGeometry(this._render_volume_info._box_interaction._controller_local_position, Quaternion.Inverse(_render_volume_info._surrounding_box.transform.rotation) * Globals.GetMasterController().transform.rotation);

            return;
        }

        /// <summary>
        /// Rebuilds a segment from saved data. Positions arrive in volume space, are converted to
        /// local space, and go through UpdateGeometry, which converts them back to volume space for
        /// storage. FinishSegment then closes the segment. The arrays are indexed together, so
        /// local_rotations needs at least as many entries as volume_positions.
        /// </summary>
        public void LoadSpline(Vector3[] volume_positions, Quaternion[] local_rotations)
        {
            // Runs before the null check, so even a load with missing arrays leaves no segment
            // behind.
            Reset();

            if (volume_positions == null || local_rotations == null)
            {
                Debug.LogError("No spline content");
                return;
            }

            DeleteSegment(this._spline_segment);

            SplineSegment new_segment = new SplineSegment();
            new_segment._root_go = new GameObject("Spline Segment");
            new_segment._root_go.transform.SetParent(this._root_gameobject.transform);
            new_segment._root_go.transform.localScale = Vector3.one;
            new_segment._root_go.transform.localRotation = Quaternion.identity;
            new_segment._root_go.transform.localPosition = Vector3.zero;
            new_segment._volume_positions = new List<Vector3>();
            new_segment._local_rotations = new List<Quaternion>();
            new_segment._spline_scripts = new List<SplineScript>();

            new_segment._spline_section = new GameObject("Spline Section");
            new_segment._spline_section.transform.SetParent(new_segment._root_go.transform);
            new_segment._spline_section.transform.localPosition = Vector3.zero;
            new_segment._spline_section.transform.localScale = Vector3.one;
            new_segment._spline_section.transform.localRotation = Quaternion.identity;
            new_segment._spline_section.AddComponent<MeshFilter>();
            new_segment._spline_section.AddComponent<MeshRenderer>();
            new_segment._spline_section.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Diva/Line"));
            new_segment._spline_section.GetComponent<MeshRenderer>().material.SetColor(Constants.SHADER_ID_COLOR, Color.green);

            this._spline_segment = new_segment;
            this._segment_initiated = true;

            for (int i = 0; i < volume_positions.Length; ++i)
            {
                Vector3 local_position = Diva.Utilities.Math.VolumeToLocalPosition(volume_positions[i], this._render_volume_info._width, this._render_volume_info._height, this._render_volume_info._depth);
                UpdateGeometry(local_position, local_rotations[i]);
            }

            // FinishSegment discards the segment if fewer than three points were loaded.
            FinishSegment();
        }

        //------------------------------------------------------------
        // PRIVATE METHODS
        private void UpdateGeometry(Vector3 local_position, Quaternion local_rotation)
        {
            // The lists store volume-space positions, converted with the render volume's width,
            // height and depth, while the sphere keeps the local position.
            Vector3 position = Diva.Utilities.Math.LocalToVolumePosition(local_position, this._render_volume_info._width, this._render_volume_info._height, this._render_volume_info._depth);

            // Rotation, position and sphere script are appended together so the three lists share
            // indices.
            this._spline_segment._local_rotations.Add(local_rotation);
            this._spline_segment._volume_positions.Add(position);

            GameObject new_sphere = (GameObject)GameObject.Instantiate(this._sphere_prefab);
            // Spheres are named by their index, so the fourth point becomes "Sphere 3".
            new_sphere.name = "Sphere " + this._spline_segment._spline_scripts.Count;
            new_sphere.transform.SetParent(_spline_segment._root_go.transform);
            new_sphere.GetComponent<MeshRenderer>().material.EnableKeyword("_EMISSION");
            new_sphere.transform.localScale = _sphere_scale;
            new_sphere.transform.localPosition = local_position;
            new_sphere.transform.localRotation = local_rotation;

            // The sphere's SplineScript gets the volume links and local pose; its own Update
            // reapplies _local_position every frame.
            SplineScript script = new_sphere.GetComponent<SplineScript>();
            script._render_resource_handle = this._render_volume_info._render_resource_handle;
            script._surrounding_box = this._render_volume_info._surrounding_box;
            script._volume_go = this._render_volume_info._surrounding_box.parent.gameObject;
            script._local_position = local_position;
            script._local_rotation = local_rotation;
            this._spline_segment._spline_scripts.Add(script);

            // DrawSpline does nothing until the segment has four points.
            DrawSpline();

            this._intermediate_line_go.SetActive(true);

            return;
        }

        private void DrawSpline()
        {
            // Below four points no curve is built and the mesh keeps whatever it held before.
            if (this._spline_segment._volume_positions.Count < 4) return;
            
            List<Vector3> position = new List<Vector3>();
            List<int> indices = new List<int>();

            int index_cntr = 0;
            // Each section is sampled every 0.05 in t, and j runs up to gizmo_sample_size
            // inclusive so the last sample reaches the end of the section.
            float gizmo_detail_interval = 0.05f;
            int gizmo_sample_size = Mathf.FloorToInt(1.0f / gizmo_detail_interval);

            // Every point starts a section, including the last. When not looping, the last point's
            // neighbours are clamped to itself, so its section begins and ends there; when
            // looping, the index wraps and the curve closes back to the first point.
            for (int i = 0; i < this._spline_segment._volume_positions.Count; ++i)
            {
                Vector3 p0 = Diva.Utilities.Math.VolumeToLocalPosition(this._spline_segment._volume_positions[this._loop_spline ? ClampListPosLoop(i - 1) : ClampListPos(i - 1)], this._render_volume_info._width, this._render_volume_info._height, this._render_volume_info._depth);
                Vector3 p1 = Diva.Utilities.Math.VolumeToLocalPosition(this._spline_segment._volume_positions[this._loop_spline ? ClampListPosLoop(i) : ClampListPos(i)], this._render_volume_info._width, this._render_volume_info._height, this._render_volume_info._depth);
                Vector3 p2 = Diva.Utilities.Math.VolumeToLocalPosition(this._spline_segment._volume_positions[this._loop_spline ? ClampListPosLoop(i + 1) : ClampListPos(i + 1)], this._render_volume_info._width, this._render_volume_info._height, this._render_volume_info._depth);
                Vector3 p3 = Diva.Utilities.Math.VolumeToLocalPosition(this._spline_segment._volume_positions[this._loop_spline ? ClampListPosLoop(i + 2) : ClampListPos(i + 2)], this._render_volume_info._width, this._render_volume_info._height, this._render_volume_info._depth);

                // Each sample adds a two-vertex line from the previous sample, so vertices are
                // duplicated and the indices run 0, 1, 2 and so on. The first pair, at t = 0, is a
                // zero-length line at p1.
                Vector3 lastPos = p1;

                for (int j = 0; j <= gizmo_sample_size; j++)
                {
                    float t = j * gizmo_detail_interval;
                    Vector3 newPos = GetSplinePosition(t, p0, p1, p2, p3);

                    position.Add(lastPos);
                    indices.Add(index_cntr++);
                    position.Add(newPos);
                    indices.Add(index_cntr++);

                    lastPos = newPos;
                }
            }

            if (position != null)
            {
                Mesh spline_mesh = this._spline_segment._spline_section.GetComponent<MeshFilter>().mesh;
                spline_mesh.vertices = position.ToArray();
                spline_mesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
            }
        }

        /// <summary>
        /// Wraps an index for a closed curve: any negative value maps to the last point, and values
        /// at or past the count wrap by modulo. With 5 points, -1 becomes 4, 5 becomes 0 and 6
        /// becomes 1.
        /// </summary>
        private int ClampListPosLoop(int pos)
        {
            int corrected_pos;

            if (pos < 0)
            {
                corrected_pos = this._spline_segment._volume_positions.Count - 1;
            }
            else
            {
                corrected_pos = pos % this._spline_segment._volume_positions.Count;
            }

            return corrected_pos;
        }

        /// <summary>
        /// Clamps an index to [0, last] for an open curve, so the end points act as their own
        /// neighbours; with 5 points, -1 becomes 0 and 6 becomes 4.
        /// </summary>
        private int ClampListPos(int pos)
        {
            int last = this._spline_segment._volume_positions.Count - 1;
            int position;
            if (pos < 0)
            {
                position = 0;
            }
            else if (pos > last)
            {
                position = last;
            }
            else position = pos;

            return position;
        }

        /// <summary>
        /// Uniform Catmull-Rom section from p1 to p2, with p0 and p3 shaping the tangents. At t = 0
        /// only a survives, giving p1, and at t = 1 the terms reduce to p2.
        /// </summary>
        private Vector3 GetSplinePosition(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            Vector3 a = 2.0f * p1;
            Vector3 b = p2 - p0;
            Vector3 c = 2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3;
            Vector3 d = -p0 + 3.0f * p1 - 3.0f * p2 + p3;

            Vector3 pos = 0.5f * (a + (b * t) + (c * t * t) + (d * t * t * t));

            return pos;
        }

        /// <summary>
        /// Turns progress into a world position and a box-relative rotation: floor(progress)
        /// selects p1 and the remainder is t, so 2.25 gives index 2 and t = 0.25. Positions come
        /// from the spheres' world transforms, while rotations come from the stored local list and
        /// callers turn them to world space with the box rotation.
        /// </summary>
        private void GetSplineInformation(ref Vector3 position, ref Quaternion rotation, float progress)
        {
            int point_index = Mathf.FloorToInt(progress);

            Vector3 p0 = this._spline_segment._spline_scripts[this._loop_spline ? ClampListPosLoop(point_index - 1) : ClampListPos(point_index - 1)].transform.position;
            Vector3 p1 = this._spline_segment._spline_scripts[this._loop_spline ? ClampListPosLoop(point_index) : ClampListPos(point_index)].transform.position;
            Vector3 p2 = this._spline_segment._spline_scripts[this._loop_spline ? ClampListPosLoop(point_index + 1) : ClampListPos(point_index + 1)].transform.position;
            Vector3 p3 = this._spline_segment._spline_scripts[this._loop_spline ? ClampListPosLoop(point_index + 2) : ClampListPos(point_index + 2)].transform.position;

            float t = progress - (float)point_index;
            position = GetSplinePosition(t, p0, p1, p2, p3);

            Quaternion r0 = this._spline_segment._local_rotations[this._loop_spline ? ClampListPosLoop(point_index - 1) : ClampListPos(point_index - 1)];
            Quaternion r1 = this._spline_segment._local_rotations[this._loop_spline ? ClampListPosLoop(point_index) : ClampListPos(point_index)];
            Quaternion r2 = this._spline_segment._local_rotations[this._loop_spline ? ClampListPosLoop(point_index + 1) : ClampListPos(point_index + 1)];
            Quaternion r3 = this._spline_segment._local_rotations[this._loop_spline ? ClampListPosLoop(point_index + 2) : ClampListPos(point_index + 2)];

            // Squad needs an inner control point at each end of the section: one around r1 built
            // from r0..r2, and one around r2 built from r1..r3.
            Quaternion intermediate_0 = GetQuaternionIntermediate(r0, r1, r2);
            Quaternion intermediate_1 = GetQuaternionIntermediate(r1, r2, r3);
            rotation = GetSlerpQuaternion(t, r1, r2, intermediate_0, intermediate_1);
        }

        // PUBLIC
        public void UndoSegment()
        {
            // Acts only on an open segment and only when it has more than one point, so the first
            // point is never removed; the flag is briefly cleared and ends up true again.
            if (this._segment_initiated == true)
            {
                this._segment_initiated = false;

                if (this._spline_segment._volume_positions.Count > 1)
                {
                    // Remove last point
                    this._spline_segment._volume_positions.RemoveAt(this._spline_segment._volume_positions.Count - 1);
                    this._spline_segment._local_rotations.RemoveAt(this._spline_segment._local_rotations.Count - 1);

                    // Remove sphere
                    GameObject last = this._spline_segment._spline_scripts[this._spline_segment._spline_scripts.Count - 1].gameObject;
                    // The sphere's GameObject is taken before its script leaves the list, and then
                    // the whole sphere is destroyed.
                    this._spline_segment._spline_scripts.RemoveAt(this._spline_segment._spline_scripts.Count - 1);
                    Destroy(last);

                    // Under four points DrawSpline returns without touching the mesh, so the old
                    // curve is cleared here first.
                    if (this._spline_segment._volume_positions.Count < 4) this._spline_segment._spline_section.GetComponent<MeshFilter>().mesh.Clear();
                    DrawSpline();
                }

                this._segment_initiated = true;
            }
        }

        /// <summary>
        /// Drops the whole open segment whatever its point count and hides the helper line; it does
        /// nothing when no segment is open.
        /// </summary>
        public void CancelSegment()
        {
            if (this._segment_initiated == true)
            {
                DeleteSegment(this._spline_segment);

                this._intermediate_line_go.SetActive(false);
                this._segment_initiated = false;
            }
        }

        /// <summary>
        /// Closes the open segment, keeping it with three or more points and deleting it with
        /// fewer. A kept three-point segment draws no curve and fails ValidSpline, which both need
        /// four.
        /// </summary>
        public void FinishSegment()
        {
            if (this._segment_initiated == true)
            {
                if (this._spline_segment._volume_positions.Count < 3)
                {
                    // Discard incomplete splines
                    DeleteSegment(this._spline_segment);
                }

                this._intermediate_line_go.SetActive(false);
                this._segment_initiated = false;
            }
        }

        /// <summary>
        /// Destroys each listed SplineScript, the line object and the root object, which takes the
        /// spheres under it along. The position and rotation lists are then nulled, so ValidSpline
        /// reports no spline.
        /// </summary>
        public void DeleteSegment(SplineSegment segment)
        {
            // Delete Game Objects
            if (segment._spline_scripts != null)
            {
                for (int i = 0; i < segment._spline_scripts.Count; ++i)
                {
                    Destroy(segment._spline_scripts[i]);
                }

                segment._spline_scripts.Clear();
            }

            if (segment._spline_section != null)
            {
                Destroy(segment._spline_section);
            }

            // Delete all volume and local positions
            if (segment._volume_positions != null)
            {
                segment._volume_positions.Clear();
                segment._volume_positions = null;
            }

            if (segment._local_rotations != null)
            {
                segment._local_rotations.Clear();
                segment._local_rotations = null;
            }

            // Destroy
            Destroy(segment._root_go);
        }

        /// <summary>
        /// Deletes the segment referenced by the object's SplineScript _segment field; objects
        /// without that script are ignored.
        /// </summary>
        public void DeleteSegment(GameObject line_go)
        {
            SplineScript line = line_go.GetComponent<SplineScript>();
            if (line != null)
            {
                DeleteSegment(line._segment);
            }
        }



        /// <summary>
        /// Two independent jobs run each frame. While a segment is open and a master controller
        /// exists, the helper line runs from the last stored point, converted back to local space,
        /// to the controller. While playing, the camera follows the curve.
        /// </summary>
        private void Update()
        {
            if (this._segment_initiated == true)
            {
                if (Globals.GetMasterController() != null)
                {
                    if (this._spline_segment._volume_positions.Count > 0)
                    {
                        Vector3 start_position = Diva.Utilities.Math.VolumeToLocalPosition(this._spline_segment._volume_positions[this._spline_segment._volume_positions.Count - 1], this._render_volume_info._width, this._render_volume_info._height, this._render_volume_info._depth);
                        Vector3 end_position = this._render_volume_info._box_interaction._controller_local_position;
                        this._intermediate_mesh.vertices = new Vector3[] { start_position, end_position };
                        this._intermediate_mf.mesh = this._intermediate_mesh;
                    }
                }
            }

            if (this._play_spline == true)
            {
                // Playback continues until progress reaches the point count, so the last section
                // is included. Progress grows by frame time over _spline_speed: a speed of 0.5 and
                // a 0.02 s frame add 0.04.
                if (this._spline_progress < this._spline_segment._volume_positions.Count)
                {
                    this._spline_progress += Time.deltaTime / this._spline_speed;
                    Vector3 position = Vector3.zero;
                    Quaternion rotation = Quaternion.identity;
                    GetSplineInformation(ref position, ref rotation, this._spline_progress);
                    Globals._camera.transform.position = position;
                    Globals._camera.transform.rotation = this._render_volume_info._surrounding_box.rotation * rotation;
                }
                else
                {
                    // At the end an open curve stops playback, leaving the camera at its last pose
                    // and the root hidden until PauseSpline; a looping curve restarts from 0.
                    if (this._loop_spline == false)
                    {
                        this._play_spline = false;
                    }
                    else if (this._loop_spline == true)
                    {
                        this._spline_progress = 0.0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Component on each control-point sphere, holding links to the volume and the point's local
    /// pose. Update resets the local position to _local_position every frame, so moving the
    /// transform directly is undone on the next frame. All of its interaction callbacks are empty.
    /// </summary>
    public class SplineScript : MonoBehaviour, IVRInteractable
    {
        public MeshRenderer _sphere_mesh_renderer;
        public MeshRenderer _capsule_mesh_renderer;

        private Vector3 _sphere_scale = 0.01f * Vector3.one;
        public float _line_length;
        public GameObject _volume_go;
        public SplineSegment _segment;
        public GameObject _renderer_go;
        public Vector3 _local_position;
        public Quaternion _local_rotation;
        public Transform _surrounding_box;

        /// <summary>
        /// Both renderers share one new line-shader material, so a colour set on one shows on both;
        /// both renderer fields must be assigned on the prefab or Awake throws.
        /// </summary>
        private void Awake()
        {
            this._sphere_mesh_renderer.material = new Material(Shader.Find("Diva/Line"));
            this._capsule_mesh_renderer.material = this._sphere_mesh_renderer.material;
        }

        #region "VRInteractable Implementation"
        public void OnControllerEnter()
        {
        }
        public void OnControllerExit()
        {
        }
        public void OnControllerTriggerDown(Transform controller)
        {
        }
        public void OnControllerTriggerStay(Transform controller)
        {
        }
        public void OnControllerTriggerUp(Transform controller)
        {
        }
        public void OnControllerStay()
        {
        }
        #endregion

        private Diva.Volume.RenderResourceHandle _render_resource_handle_internal;
        /// <summary>
        /// Property over the private backing field; UpdateGeometry sets it from the render volume
        /// info.
        /// </summary>
        public Diva.Volume.RenderResourceHandle _render_resource_handle { get { return this._render_resource_handle_internal; } set { this._render_resource_handle_internal = value; } }

        private void Update()
        {
            this.transform.localPosition = this._local_position;
        }

        /// <summary>
        /// These explicit interface callbacks that take collision parameters are all empty.
        /// </summary>
        void IVRInteractable.OnControllerEnter(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.OnControllerStay(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.OnControllerExit(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.TriggerDownAndCollision(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.TriggerStayAndCollision(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.TriggerUpAndCollision(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.LaserEnter(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.LaserStay(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.LaserExit(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.TriggerDownAndLaser(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.TriggerStayAndLaser(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.TriggerUpAndLaser(CollisionParameters collision_parameters)
        {

        }

        void IVRInteractable.OnLaserPointerMenuClicked(CollisionParameters collision_parameters)
        {

        }
    }

    /// <summary>
    /// Holds only the four button references of the spline widget, with no behaviour of its own.
    /// </summary>
    public class SplineWidgetInstance : MonoBehaviour 
    {
        public Button _cancel;
        public Button _undo;
        public Button _connect;
        public Button _finish;
    }
}
