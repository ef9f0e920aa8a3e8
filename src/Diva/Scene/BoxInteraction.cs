/*
 * Tracks where the camera and the VR master controller sit relative to a box volume and keeps the
 * volume's shaders in step with it. Each Update rebuilds the world-to-local matrix, tests both
 * points against the box, and pushes the parent's matrices to every entry in _updaters. When the
 * camera crosses the box surface in VR, a flag starts a ramp that FixedUpdate runs, lowering step
 * counts on entry and raising them on exit. GetViewingCorner and GetViewingFace report which
 * corner or face the camera is looking at.
 */
using System.Collections.Generic;
using UnityEngine;
using Diva.Volume;
using Diva.Scene.Volume;

namespace Diva.Scene {
	public class BoxInteraction : MonoBehaviour {

		public GameObject _controller_go;
		/// <summary>
		/// World-to-local matrix of this transform, refreshed at the start of each Update;
		/// BoxLocalPosition and both inside tests read it.
		/// </summary>
		Matrix4x4 _matrix_4x4;
		public Vector3 _controller_world_position;
		public Vector3 _controller_local_position;
		public Vector3 _camera_world_position;
		public Vector3 _camera_local_position;
		Matrix4x4 _mvp_matrix;

		public bool _controller_inside_volume;
		public bool _camera_inside_volume;
		bool _previous_camera_inside_volume;
		float _reduce_steps_timer;
		/// <summary>
		/// Step-count factor reached inside the box: the entry ramp goes from 1 down to this value.
		/// </summary>
		float _reduce_percentage = 0.5f;
		bool _modulating_steps;


		public VolumeShaderUpdate[] _updaters;
		BoxFace _previous_box_face;

		/// <summary>
		/// Maps a rounded camera-forward direction, in box axes, to the face it sees; looking along
		/// +y (upward) sees the Bottom, along -z the Back. Diagonal directions are not listed.
		/// </summary>
		Dictionary<Vector3Int, BoxFace> _box_face_dictionary = new Dictionary<Vector3Int, BoxFace>() {
			{new Vector3Int(0, 0, -1), BoxFace.Back},
			{new Vector3Int(0, 0, 1), BoxFace.Front},
			{new Vector3Int(0, 1, 0), BoxFace.Bottom},
			{new Vector3Int(0, -1, 0), BoxFace.Top},
			{new Vector3Int(1, 0, 0), BoxFace.Right},
			{new Vector3Int(-1, 0, 0), BoxFace.Left}
		};

		/// <summary>
		/// Local space of the box is a unit cube centred on the origin, so a point is inside when
		/// every coordinate lies within [-0.5, 0.5]; the boundary counts as inside.
		/// </summary>
		bool InsideVolume(Vector3 point_local_position) {
			if (Mathf.Abs(point_local_position.x) > 0.5f) {
				return false;
			}

			if (Mathf.Abs(point_local_position.y) > 0.5f) {
				return false;
			}

			if (Mathf.Abs(point_local_position.z) > 0.5f) {
				return false;
			}

			return true;
		}

		public BoxCorner GetViewingCorner() {
			BoxCorner corner = BoxCorner.FrontTopRight;
			float min_z_value = 1e7f;

			float[] z_values = new float[8];

			Vector3 local_minimum = -transform.lossyScale / 2.0f;
			Vector3 local_maximum = transform.lossyScale / 2.0f;

			_mvp_matrix = Globals._camera.projectionMatrix * Globals._camera.worldToCameraMatrix * transform.parent.localToWorldMatrix;

			// Each entry applies row 2 of the MVP matrix (Unity's column-major indices 2, 6, 10,
			// 14) to one corner, giving that corner's clip-space z before the perspective divide.
			z_values[(int)(BoxCorner.BackBottomLeft)] = _mvp_matrix[2] * local_minimum.x + _mvp_matrix[6] * local_minimum.y + _mvp_matrix[10] * local_minimum.z + _mvp_matrix[14];
			z_values[(int)(BoxCorner.BackBottomRight)] = _mvp_matrix[2] * local_maximum.x + _mvp_matrix[6] * local_minimum.y + _mvp_matrix[10] * local_minimum.z + _mvp_matrix[14];
			z_values[(int)(BoxCorner.BackTopRight)] = _mvp_matrix[2] * local_maximum.x + _mvp_matrix[6] * local_maximum.y + _mvp_matrix[10] * local_minimum.z + _mvp_matrix[14];
			z_values[(int)(BoxCorner.BackTopLeft)] = _mvp_matrix[2] * local_minimum.x + _mvp_matrix[6] * local_maximum.y + _mvp_matrix[10] * local_minimum.z + _mvp_matrix[14];

			z_values[(int)(BoxCorner.FrontBottomLeft)] = _mvp_matrix[2] * local_minimum.x + _mvp_matrix[6] * local_minimum.y + _mvp_matrix[10] * local_maximum.z + _mvp_matrix[14];
			z_values[(int)(BoxCorner.FrontBottomRight)] = _mvp_matrix[2] * local_maximum.x + _mvp_matrix[6] * local_minimum.y + _mvp_matrix[10] * local_maximum.z + _mvp_matrix[14];
			z_values[(int)(BoxCorner.FrontTopRight)] = _mvp_matrix[2] * local_maximum.x + _mvp_matrix[6] * local_maximum.y + _mvp_matrix[10] * local_maximum.z + _mvp_matrix[14];
			z_values[(int)(BoxCorner.FrontTopLeft)] = _mvp_matrix[2] * local_minimum.x + _mvp_matrix[6] * local_maximum.y + _mvp_matrix[10] * local_maximum.z + _mvp_matrix[14];

			for (int i = 0; i < 8; i++) {
				// The >= makes ties go to the later index; with all eight values equal the result
				// is (BoxCorner)7.
				if (min_z_value >= z_values[i]) {
					min_z_value = z_values[i];
					corner = (BoxCorner)i;
				}
			}

			return corner;
		}
		public BoxFace GetViewingFace() {

			// Each dot product lies in [-1, 1] and rounds to -1, 0 or 1, so only a view close to
			// one box axis gives a single non-zero component; dots (0.7, 0, 0.7) round to (1, 0,
			// 1), which has no entry.
			Vector3Int face_direction = new Vector3Int(Mathf.RoundToInt(Vector3.Dot(Globals._camera.transform.forward, transform.right)),
													   Mathf.RoundToInt(Vector3.Dot(Globals._camera.transform.forward, transform.up)),
													   Mathf.RoundToInt(Vector3.Dot(Globals._camera.transform.forward, transform.forward)));

			// Unlisted directions keep the last face found; before any match this is the default
			// BoxFace value.
			if (!_box_face_dictionary.ContainsKey(face_direction)) {
				return _previous_box_face;
			}

			_previous_box_face = _box_face_dictionary[face_direction];

			return _previous_box_face;
		}

		public Vector3 BoxLocalPosition(Vector3 world_position) {
			// Before the first Update the matrix is all zeros, so every point maps to the origin.
			return _matrix_4x4.MultiplyPoint3x4(world_position);
		}

		/// <summary>
		/// Update is called every frame, if the MonoBehaviour is enabled.
		/// </summary>
		void Update() {
			_controller_go = Globals.GetMasterController();
			_matrix_4x4 = transform.worldToLocalMatrix;
			// The camera test point is pushed forward by the z component of the shared controller
			// offset.
			_camera_world_position = Globals._camera.transform.position + Globals._controller_offset_vector.z * Globals._camera.transform.forward;
			_camera_local_position = _matrix_4x4.MultiplyPoint3x4(_camera_world_position);
			_camera_inside_volume = InsideVolume(_camera_local_position);

			if (Globals.IsVREnabled()) {
				if (_controller_go != null) {
					_controller_world_position = _controller_go.transform.position + Globals._controller_offset_vector.z * _controller_go.transform.forward + Globals._controller_offset_vector.y * _controller_go.transform.up;
					_controller_local_position = _matrix_4x4.MultiplyPoint3x4(_controller_world_position);
					_controller_inside_volume = InsideVolume(_controller_local_position);
				}

				// Only a change of inside state starts a ramp; staying inside or outside leaves
				// step counts alone.
				if (_camera_inside_volume != _previous_camera_inside_volume) {
					_modulating_steps = true;
				}

				_previous_camera_inside_volume = _camera_inside_volume;
			} else {
				// Outside VR the controller never counts as inside and any running ramp stops.
				_controller_inside_volume = false;
				_modulating_steps = false;
			}

			for (int i = 0; i < _updaters.Length; i++) {
				_updaters[i].SetMatrix(Constants.SHADER_ID_CUBE_GROUP_WORLD_TO_LOCAL, transform.parent.worldToLocalMatrix);
				_updaters[i].SetMatrix(Constants.SHADER_ID_CUBE_GROUP_LOCAL_TO_WORLD, transform.parent.localToWorldMatrix);
			}
		}

		/// <summary>
		/// This function is called every fixed framerate frame, if the MonoBehaviour is enabled.
		/// </summary>
		void FixedUpdate() {
			if (_modulating_steps) {
				if (_reduce_steps_timer < 1.0f) {
					// In FixedUpdate, Time.deltaTime equals the fixed timestep, so with a 0.02 s
					// step the timer gains 0.04 per tick and a ramp lasts about 25 ticks, or 0.5
					// s.
					_reduce_steps_timer += 2.0f * Time.deltaTime;
					if (_camera_inside_volume) {
						for (int i = 0; i < _updaters.Length; i++) {
							// Entering: at timer 0.5 the factor is Lerp(1, 0.5, 0.5) = 0.75.
							_updaters[i].ModulateStepCount(Mathf.Lerp(1.0f, _reduce_percentage, _reduce_steps_timer));
						}
					} else {
						for (int i = 0; i < _updaters.Length; i++) {
							// Leaving: starts from each updater's own _step_modulation_percentage
							// rather than a fixed value and ends at 1.
							_updaters[i].ModulateStepCount(Mathf.Lerp(_updaters[i]._step_modulation_percentage, 1.0f, _reduce_steps_timer));
						}
					}
				} else {
					// The timer resets on the tick after it passes 1; Mathf.Lerp clamps, so the
					// last value applied is the endpoint.
					_modulating_steps = false;
					_reduce_steps_timer = 0.0f;
				}
			}
		}
	}
}
