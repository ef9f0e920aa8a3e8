/*
 * Connects VR controller input and panel or API calls to the per-volume projection, measurement
 * and selection tools. Each trackpad handler gets a render resource handle from the collision
 * parameters and turns the pressed compass direction into one action. After an add or delete, it
 * raises the tool's panel event with freshly read data and then OnUpdateWidgetPanelData. Public
 * methods find the RenderVolume in _render_volumes by the handle's _system_id and pass the call to
 * the matching instance under the volume's view, measure or interact object. Controller enter and
 * exit handlers only recolor the touched marker. The trajectory selector shares the last-used
 * handle through TrajectoriesManager.instance, which TrajectoryUpdate reads back.
 */
using System.Collections.Generic;
using Diva.Compute;
using Diva.Export;
using Diva.Interface;
using Diva.Scene.Interact.Selector;
using Diva.Scene.Measure;
using Diva.Scene.Measure.Counter;
using Diva.Scene.Measure.Ruler;
using Diva.Scene.Measure.Volumetry;
using Diva.Scene.View;
using Diva.Volume;
using UnityEngine;
using Valve.VR;
using WindowsInput;
using WindowsInput.Native;

namespace Diva.Scene
{
	public partial class ContextScene<T> where T : Diva.Volume.Volume
	{
		/// <summary>
		/// Projection trackpad mapping: North sets spherical, East cylindrical and West planar,
		/// South toggles the projection type, and Centre does nothing. If the collision has no
		/// handle, it logs and returns before any direction is handled.
		/// </summary>
		private void ProjectionsTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
			RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
			if (render_resource_handle == null)
			{
				Debug.Log("RenderResourceHandle null");
				return;
			}

			switch (trackpad_position)
			{
				case TrackpadPosition.Centre:
					break;
				case TrackpadPosition.North:
					SetProjectionShape(render_resource_handle, ProjectionShape.SPHERICAL);
					break;
				case TrackpadPosition.South:
					ToggleProjectionType(render_resource_handle);
					break;
				case TrackpadPosition.East:
					SetProjectionShape(render_resource_handle, ProjectionShape.CYLINDRICAL);
					break;
				case TrackpadPosition.West:
					SetProjectionShape(render_resource_handle, ProjectionShape.PLANAR);
					break;
			}
		}

		/// <summary>
		/// Reads the projection type stored on the volume's projections instance, reached through
		/// its view instance. The volume is found by the handle's system id.
		/// </summary>
		public ProjectionType GetProjectionType(RenderResourceHandle rrh)
		{
			RenderVolume<T> render_volume = _render_volumes[rrh._system_id];
			if (render_volume == null)
			{
				Debug.Log("error");
			}
			return render_volume._view_instance._projections_instance._projection_type;
		}


		/// <summary>
		/// Same lookup path as GetProjectionType, but reads the stored projection shape.
		/// </summary>
		public ProjectionShape GetProjectionShape(RenderResourceHandle rrh)
		{
			RenderVolume<T> render_volume = _render_volumes[rrh._system_id];
			if (render_volume == null)
			{
				Debug.Log("error");
			}
			return render_volume._view_instance._projections_instance._projection_shape;
		}

		/// <summary>
		/// Passes the shape straight to the projections instance. There is no null guard, so the
		/// handle's system id must refer to a registered volume.
		/// </summary>
		public void SetProjectionShape(RenderResourceHandle render_resource_handle, ProjectionShape shape)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

			render_volume._view_instance._projections_instance.SetProjectionShape(shape);
		}

		/// <summary>
		/// Toggling is left to the projections instance. This method never reads the current type,
		/// so two calls in a row go through two toggles.
		/// </summary>
		public void ToggleProjectionType(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

			render_volume._view_instance._projections_instance.ToggleProjectionType();
		}

		/// <summary>
		/// The float array is passed on unchanged. Its layout and length are whatever the
		/// projections instance's SetProjectionData expects.
		/// </summary>
		public void SetProjectionData(RenderResourceHandle render_resource_handle, float[] projection)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];

			render_volume._view_instance._projections_instance.SetProjectionData(projection);
		}

		/// <summary>
		/// Resetting is done by _view_manager, which receives the whole RenderVolume rather than
		/// its projections instance. A null lookup result returns silently with no log.
		/// </summary>
		public void ResetProjections(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}

			_view_manager.ResetProjections(render_volume);
		}

		/// <summary>
		/// Only volumes carry a measure instance. Surface and PointCloud handles fall through to
		/// null, so callers must handle null for those types.
		/// </summary>
		public MeasureInstance GetMeasureInstance(RenderResourceHandle render_resource_handle)
		{
			// The volume type comes from the handle itself, so a volume handle is looked up in
			// _render_volumes by its system id like every other call.
			switch (render_resource_handle._type)
			{
				case RenderResourceType.Volume:
					RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
					if (render_volume == null)
					{
						return null;
					}
					else
					{
						return render_volume._measure_instance;
					}
				case RenderResourceType.Surface:
					break;
				case RenderResourceType.PointCloud:
					break;
			}
			return null;
		}

		/// <summary>
		/// Flips the measure button flag on the volume's measure instance, so calling it twice
		/// restores the original value. A null lookup result logs and returns without touching any
		/// state.
		/// </summary>
		public void ToggleMeasureButton(RenderResourceHandle rrh)
		{
			RenderVolume<T> render_volume = _render_volumes[rrh._system_id];
			if (render_volume == null)
			{
				Debug.Log("RenderVolume not found");
				return;
			}
			render_volume._measure_instance._measure_button_enabled = !render_volume._measure_instance._measure_button_enabled;
		}

		/// <summary>
		/// On touch, an enabled ruler line turns green and its stored length is shown. The volume
		/// comes from the line's own _render_resource_handle, not from the collision. A disabled
		/// line is skipped completely: it gets no color change and no distance display.
		/// </summary>
		private void RulerControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				LineScript line_script = collision_parameters._colliding_object.GetComponent<LineScript>();
				if (line_script != null)
				{
					if (!line_script.enabled)
					{
						return;
					}
					line_script.SetColor(Color.green);
					// The stored _line_length is shown as it is; nothing here measures the line
					// again.
					RulerDisplayDistance(line_script._render_resource_handle, steam_vr_input_source, line_script._line_length);
				}
			}
		}

		/// <summary>
		/// Exit has no enabled check, so even a disabled line is set to grey and its distance
		/// display is removed when the controller leaves it.
		/// </summary>
		private void RulerControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				LineScript line_script = collision_parameters._colliding_object.GetComponent<LineScript>();
				if (line_script != null)
				{
					line_script.SetColor(Color.grey);
					RulerRemoveDistance(line_script._render_resource_handle, steam_vr_input_source, line_script._line_length);
				}
			}
		}

		/// <summary>
		/// Ruler trackpad mapping: North deletes the touched line or cancels the segment being
		/// drawn, South connects, East finishes, and West undoes. Only delete and finish refresh
		/// the ruler panel and widget data, in that order.
		/// </summary>
		private void RulerTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
			RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
			if (render_resource_handle == null)
			{
				Debug.Log("RenderResourceHandle null");
				return;
			}

			switch (trackpad_position)
			{
				case TrackpadPosition.Centre:
					break;
				case TrackpadPosition.North:
					// With no colliding object at all, North returns at once, so nothing is
					// cancelled.
					if (collision_parameters._colliding_object == null)
					{
						return;
					}
					LineScript line_script = collision_parameters._colliding_object.GetComponent<LineScript>();
					if (line_script != null)
					{
						RulerDelete(render_resource_handle, steam_vr_input_source, line_script.gameObject);
						// The ruler array is read after RulerDelete has run, so the panel gets the
						// state without the deleted line. Swapping these two lines would send
						// stale data.
						OnRulerPanelUpdate?.Invoke(render_resource_handle, GetRulerArray(render_resource_handle));
						OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Ruler);
					}
					else
					{
						// North on an object that is not a ruler line cancels the segment in
						// progress instead of deleting anything.
						RulerCancel(render_resource_handle, steam_vr_input_source);
					}
					break;
				case TrackpadPosition.South:
					RulerConnect(render_resource_handle);
					break;
				case TrackpadPosition.East:
					RulerFinish(render_resource_handle);
					// RulerFinish runs before the panel update, so the finished segment is already
					// part of GetRulerArray's result.
					OnRulerPanelUpdate?.Invoke(render_resource_handle, GetRulerArray(render_resource_handle));
					OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Ruler);
					break;
				case TrackpadPosition.West:
					RulerUndo(render_resource_handle, steam_vr_input_source);
					break;
			}
		}

		/// <summary>
		/// Shows the given distance on the volume's ruler instance. The volume is chosen only by
		/// the handle's system id.
		/// </summary>
		public void RulerDisplayDistance(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, float distance)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.DisplayDistance(distance);
		}

		/// <summary>
		/// Clears the distance display on the volume's ruler instance. DisplayDistance and
		/// RemoveDistance are called as a pair from the controller enter and exit handlers above.
		/// </summary>
		public void RulerRemoveDistance(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, float distance)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.RemoveDistance();
		}

		/// <summary>
		/// Connecting is handled entirely by the ruler instance's ConnectSegment. No panel event is
		/// raised here or from the South trackpad path.
		/// </summary>
		public void RulerConnect(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.ConnectSegment();
		}

		/// <summary>
		/// Passes the jagged array of local positions unchanged to the ruler instance's LoadRuler.
		/// No panel update is raised afterward.
		/// </summary>
		public void RulerLoad(RenderResourceHandle render_resource_handle, Vector3[][] local_positions)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.LoadRuler(local_positions);
		}

		public void RulerUndo(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			// Undo goes to UndoSegment on the ruler instance. The trackpad West path raises no
			// panel update after it.
			render_volume._measure_instance._ruler_instance.UndoSegment();
		}

		public void RulerCancel(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.CancelSegment();
		}

		/// <summary>
		/// This overload identifies the segment by its scene GameObject, as the trackpad handler
		/// does with the touched line.
		/// </summary>
		public void RulerDelete(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, GameObject line_go)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.DeleteSegment(line_go);
		}

		/// <summary>
		/// This overload identifies the segment by a Vector3 position, so the caller needs no scene
		/// object.
		/// </summary>
		public void RulerDelete(RenderResourceHandle render_resource_handle, Vector3 position)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.DeleteSegment(position);
		}

		public void RulerFinish(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._ruler_instance.FinishSegment();
		}

		/// <summary>
		/// Returns the ruler instance's positions as a jagged Vector3 array. This is the data sent
		/// with OnRulerPanelUpdate.
		/// </summary>
		public Vector3[][] GetRulerArray(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._measure_instance._ruler_instance.GetRulerArray();
		}

		/// <summary>
		/// Status-code convention shared with GetCount, GetVolumetry and GetSelector: segments is
		/// always overwritten through ref. The result is -1 when the instance returns null and 0
		/// otherwise, so an empty array still gives 0.
		/// </summary>
		public int GetRulers(RenderResourceHandle render_resource_handle, ref RulerSegment[] segments)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			segments = render_volume._measure_instance._ruler_instance.GetRulerSegments();
			if (segments == null)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Resetting goes through _measure_manager with the whole volume. A null lookup result
		/// returns silently.
		/// </summary>
		public void ResetRuler(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}

			_measure_manager.ResetRuler(render_volume);
		}

		/// <summary>
		/// Counter trackpad mapping: North deletes the touched count marker, South adds a count,
		/// East toggles labels, and West and Centre do nothing. Add and delete refresh the counter
		/// panel and then the widget data.
		/// </summary>
		private void CounterTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
			RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
			if (render_resource_handle == null)
			{
				Debug.Log("RenderResourceHandle null");
				return;
			}

			switch (trackpad_position)
			{
				case TrackpadPosition.Centre:
					break;
				case TrackpadPosition.North:
					// Unlike the ruler, North with no counter marker under the controller does
					// nothing: it has no cancel step.
					if (collision_parameters._colliding_object == null)
					{
						return;
					}
					CountScript count_script = collision_parameters._colliding_object.GetComponent<CountScript>();
					if (count_script != null)
					{
						CounterDelete(render_resource_handle, steam_vr_input_source, count_script.gameObject);
						OnCounterPanelUpdate?.Invoke(render_resource_handle, GetCounterArray(render_resource_handle));
						OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Counter);
					}
					break;
				case TrackpadPosition.South:
					CounterAdd(render_resource_handle);
					// The counter array is read after CounterAdd, so the panel already includes
					// the new count.
					OnCounterPanelUpdate?.Invoke(render_resource_handle, GetCounterArray(render_resource_handle));
					OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Counter);
					break;
				case TrackpadPosition.East:
					CounterToggleLabel(render_resource_handle, steam_vr_input_source);
					break;
				case TrackpadPosition.West:
					break;
			}
		}

		/// <summary>
		/// Enabled count markers switch to their collision color on touch. Disabled markers are
		/// left unchanged.
		/// </summary>
		private void CounterControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				CountScript count_script = collision_parameters._colliding_object.GetComponent<CountScript>();
				if (count_script != null)
				{
					if (!count_script.enabled)
					{
						return;
					}
					count_script.SetCollisionColor();
				}
			}
		}

		/// <summary>
		/// Exit calls UnsetCollisionColor without checking enabled, mirroring the ruler exit
		/// handler.
		/// </summary>
		private void CounterControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				CountScript count_script = collision_parameters._colliding_object.GetComponent<CountScript>();
				if (count_script != null)
				{
					count_script.UnsetCollisionColor();
				}
			}
		}

		/// <summary>
		/// Follows the same -1/0 convention as GetRulers. counts is null exactly when -1 is
		/// returned.
		/// </summary>
		public int GetCount(RenderResourceHandle render_resource_handle, ref Count[] counts)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			counts = render_volume._measure_instance._counter_instance.GetCountArray();
			if (counts == null)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		public void CounterDelete(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, GameObject count_go)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._counter_instance.DeleteCount(count_go);
		}

		/// <summary>
		/// Deletes by color index and position instead of by GameObject, so no scene reference is
		/// needed.
		/// </summary>
		public void CounterDelete(RenderResourceHandle render_resource_handle, int color_index, Vector3 position)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._counter_instance.DeleteCount(color_index, position);
		}

		/// <summary>
		/// Returns the counter positions as a jagged Vector3 array. This is the payload of
		/// OnCounterPanelUpdate.
		/// </summary>
		public Vector3[][] GetCounterArray(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._measure_instance._counter_instance.GetCounterArray();
		}

		public void CounterAdd(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._counter_instance.AddCount();
		}

		/// <summary>
		/// Passes the jagged array unchanged to the counter instance's LoadCounts. No panel event
		/// is raised.
		/// </summary>
		public void CounterLoad(RenderResourceHandle render_resource_handle, Vector3[][] local_positions)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._counter_instance.LoadCounts(local_positions);
		}

		public void CounterToggleLabel(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._counter_instance.ToggleLabel();
		}

		/// <summary>
		/// Resetting goes through _measure_manager. A missing volume returns silently.
		/// </summary>
		public void ResetCounter(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}

			_measure_manager.ResetCounter(render_volume);
		}

		/// <summary>
		/// Trajectory trackpad mapping: North deletes and South adds the selected trajectory. Both
		/// then store the handle in the TrajectoriesManager singleton. No panel event is raised
		/// here; that happens in TrajectoryUpdate.
		/// </summary>
		private void TrajectorySelectorTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
			RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
			if (render_resource_handle == null)
			{
				Debug.Log("RenderResourceHandle null");
				return;
			}

			switch (trackpad_position)
			{
				case TrackpadPosition.Centre:
					break;
				case TrackpadPosition.North:
					// North only checks that some object is being touched. Unlike the other tools,
					// it does not check which component that object carries.
					if (collision_parameters._colliding_object == null)
					{
						return;
					}
					TrajectoryDelete(render_resource_handle);
					// The handle is stored after the delete, so a later TrajectoryUpdate acts on
					// this same volume.
					TrajectoriesManager.instance._render_resource_handle_DIVA = render_resource_handle;
					break;
				case TrackpadPosition.South:
					TrajectoryAdd(render_resource_handle);
					TrajectoriesManager.instance._render_resource_handle_DIVA = render_resource_handle;
					break;
				case TrackpadPosition.East:
					break;
				case TrackpadPosition.West:
					break;
			}
		}

		public List<float> GetSelectedTrajectoriesList(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._measure_instance._trajectory_selector_instance.GetSelectedTrajectoriesList();
		}

		/// <summary>
		/// Takes no handle of its own. The volume comes from
		/// TrajectoriesManager.instance._render_resource_handle_DIVA, which the trackpad handler
		/// above sets. The selection display is updated first, and the list is then read back for
		/// the panel event, so the panel sees the new selection.
		/// </summary>
		public void TrajectoryUpdate(HashSet<float> selected_trajectories)
		{
			RenderResourceHandle render_resource_handle = TrajectoriesManager.instance._render_resource_handle_DIVA;
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._trajectory_selector_instance.UpdateSelectionDisplay(selected_trajectories);
			OnPointCloudTrajectoryPanelUpdate?.Invoke(render_resource_handle, GetSelectedTrajectoriesList(render_resource_handle));
			OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.PointCloudTrajectory);
		}

		/// <summary>
		/// Adds through AddSelectedTrajectory. The trackpad handler stores the handle immediately
		/// afterward.
		/// </summary>
		public void TrajectoryAdd(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._trajectory_selector_instance.AddSelectedTrajectory();
		}

		public void TrajectoryDelete(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._trajectory_selector_instance.DeleteSelectedTrajectory();
		}

		/// <summary>
		/// Touching and leaving trajectory objects has no effect: neither handler changes color or
		/// display.
		/// </summary>
		private void TrajectorySelectorControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
		}

		private void TrajectorySelectorControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
		}

		/// <summary>
		/// Resetting goes through _measure_manager's ResetTrajectorySelector. A null volume returns
		/// silently.
		/// </summary>
		public void ResetTrajectorySelector(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}

			_measure_manager.ResetTrajectorySelector(render_volume);
		}

		/// <summary>
		/// Volumetry trackpad mapping: North deletes the touched volumetry marker, South connects,
		/// and East toggles labels. Delete always refreshes the panels, while connect refreshes
		/// them only when it reports success.
		/// </summary>
		private void VolumetryTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
			RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
			if (render_resource_handle == null)
			{
				Debug.Log("RenderResourceHandle null");
				return;
			}

			switch (trackpad_position)
			{
				case TrackpadPosition.Centre:
					break;
				case TrackpadPosition.North:
					if (collision_parameters._colliding_object == null)
					{
						return;
					}
					VolumetryScript volumetry_script = collision_parameters._colliding_object.GetComponent<VolumetryScript>();
					if (volumetry_script != null)
					{
						VolumetryDelete(render_resource_handle, steam_vr_input_source, volumetry_script.gameObject);
						OnVolumetryPanelUpdate?.Invoke(render_resource_handle, GetVolumetryArray(render_resource_handle));
						OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Volumetry);
					}
					break;
				case TrackpadPosition.South:
					// ConnectVolumetry returns a bool. On false, neither panel event fires and the
					// panels keep their previous data.
					if (VolumetryConnect(render_resource_handle))
					{
						OnVolumetryPanelUpdate?.Invoke(render_resource_handle, GetVolumetryArray(render_resource_handle));
						OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Volumetry);
					}
					break;
				case TrackpadPosition.East:
					VolumetryToggleLabel(render_resource_handle, steam_vr_input_source);
					break;
				case TrackpadPosition.West:
					break;
			}
		}

		/// <summary>
		/// Enabled volumetry markers get their collision color on touch. Disabled ones are ignored.
		/// </summary>
		private void VolumetryControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				VolumetryScript volumetry_script = collision_parameters._colliding_object.GetComponent<VolumetryScript>();
				if (volumetry_script != null)
				{
					if (!volumetry_script.enabled)
					{
						return;
					}
					volumetry_script.SetCollisionColor();
				}
			}
		}

		/// <summary>
		/// Exit restores the color without checking enabled, like the counter exit handler.
		/// </summary>
		private void VolumetryControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				VolumetryScript volumetry_script = collision_parameters._colliding_object.GetComponent<VolumetryScript>();
				if (volumetry_script != null)
				{
					volumetry_script.UnsetCollisionColor();
				}
			}
		}

		public void VolumetryDelete(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, GameObject volumetry_go)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._volumetry_instance.DeleteVolumetry(volumetry_go);
		}

		/// <summary>
		/// Delete by color index and position, matching the counter overload. It needs no
		/// GameObject.
		/// </summary>
		public void VolumetryDelete(RenderResourceHandle render_resource_handle, int color_index, Vector3 position)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._volumetry_instance.DeleteVolumetry(color_index, position);
		}

		/// <summary>
		/// Passes on the instance's success flag unchanged. The trackpad handler uses it to decide
		/// whether to refresh the panels.
		/// </summary>
		public bool VolumetryConnect(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._measure_instance._volumetry_instance.ConnectVolumetry();
		}

		public void VolumetryToggleLabel(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._volumetry_instance.ToggleLabel();
		}

		/// <summary>
		/// Volumetry data is a jagged Vector4 array, not the Vector3 used by ruler and counter, so
		/// panel and load code must use the four-component form.
		/// </summary>
		public Vector4[][] GetVolumetryArray(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._measure_instance._volumetry_instance.GetVolumetryArray();
		}

		/// <summary>
		/// Passes the Vector4 arrays unchanged to LoadVolumetries.
		/// </summary>
		public void VolumetryLoad(RenderResourceHandle render_resource_handle, Vector4[][] local_positions)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._measure_instance._volumetry_instance.LoadVolumetries(local_positions);
		}

		/// <summary>
		/// Same -1/0 convention as the other getters. volumetry is overwritten through ref in both
		/// cases.
		/// </summary>
		public int GetVolumetry(RenderResourceHandle render_resource_handle, ref Volumetry[] volumetry)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			volumetry = render_volume._measure_instance._volumetry_instance.GetVolumetry();
			if (volumetry == null)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Resetting goes through _measure_manager. A null volume returns without logging.
		/// </summary>
		public void ResetVolumetry(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}
			_measure_manager.ResetVolumetry(render_volume);
		}

		// Interact
		#region Interact

		public void ToggleInteractButton(RenderResourceHandle rrh)
		{
			// The selector belongs to the volume's interact instance, not its measure instance.
			// This flips that instance's button flag, and a missing volume logs and returns.
			RenderVolume<T> render_volume = _render_volumes[rrh._system_id];
			if (render_volume == null)
			{
				Debug.Log("RenderVolume not found");
				return;
			}
			render_volume._interact_instance._interact_button_enabled = !render_volume._interact_instance._interact_button_enabled;
		}

		/// <summary>
		/// Selector trackpad mapping: North deletes the touched selector sphere, South adds a
		/// selection, East toggles the label, and West toggles the tool size. Only add and delete
		/// refresh the selector panel and the widget data.
		/// </summary>
		private void SelectorTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
		{
			RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
			if (render_resource_handle == null)
			{
				Debug.Log("RenderResourceHandle null");
				return;
			}

			switch (trackpad_position)
			{
				case TrackpadPosition.Centre:
					break;
				case TrackpadPosition.North:
					if (collision_parameters._colliding_object == null)
					{
						return;
					}
					SelectorSphereScript ss_script = collision_parameters._colliding_object.GetComponent<SelectorSphereScript>();
					if (ss_script != null)
					{
						SelectorDelete(render_resource_handle, steam_vr_input_source, ss_script.gameObject);
						OnSelectorPanelUpdate?.Invoke(render_resource_handle, GetSelectorPositions(render_resource_handle));
						OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Selector);
					}
					break;
				case TrackpadPosition.South:
					SelectorAdd(render_resource_handle);
					// Positions are read after SelectorAdd, so the panel includes the new
					// selection.
					OnSelectorPanelUpdate?.Invoke(render_resource_handle, GetSelectorPositions(render_resource_handle));
					OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Selector);
					break;
				case TrackpadPosition.East:
					SelectorToggleLabel(render_resource_handle, steam_vr_input_source);
					break;
				case TrackpadPosition.West:
					SelectorToggleTool(render_resource_handle, steam_vr_input_source);
					break;
			}
		}

		/// <summary>
		/// Enabled selector spheres turn gray on touch. Disabled spheres keep their color.
		/// </summary>
		private void SelectorControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				SelectorSphereScript selector_script = collision_parameters._colliding_object.GetComponent<SelectorSphereScript>();
				if (selector_script != null)
				{
					if (!selector_script.enabled)
					{
						return;
					}
					selector_script.SetColor(Color.gray);
				}
			}
		}

		private void SelectorControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
		{
			if (collision_parameters._colliding_object != null)
			{
				SelectorSphereScript selector_script = collision_parameters._colliding_object.GetComponent<SelectorSphereScript>();
				if (selector_script != null)
				{
					// The restored color is picked by casting the sphere's _label to int and
					// indexing Constants.LABEL_COLORS. Every label value therefore needs an entry
					// in that array.
					selector_script.SetColor(Constants.LABEL_COLORS[(int)selector_script._label]);
				}
			}
		}

		/// <summary>
		/// Same ref/status convention as GetRulers. selections is null exactly when -1 is returned.
		/// </summary>
		public int GetSelector(RenderResourceHandle render_resource_handle, ref Selection[] selections)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			selections = render_volume._interact_instance._selector_instance.GetSelectorArray();
			if (selections == null)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		public long[] GetSelectorVoxelCount(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._interact_instance._selector_instance.GetSelectorVoxelCount();
		}

		/// <summary>
		/// Reports whether the selector instance currently holds any selections, as given by
		/// SelectionsExist.
		/// </summary>
		public bool SelectorLoaded(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._interact_instance._selector_instance.SelectionsExist();
		}

		public void SelectorDelete(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, GameObject selector_go)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._interact_instance._selector_instance.DeleteSelection(selector_go);
		}

		/// <summary>
		/// Returns the selector's selected voxels as a jagged Vector3 array. This is the payload of
		/// OnSelectorPanelUpdate.
		/// </summary>
		public Vector3[][] GetSelectorPositions(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._interact_instance._selector_instance.GetSelectedVoxels();
		}

		public uint[][] GetSelectorSizes(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			return render_volume._interact_instance._selector_instance.GetSelectorSizes();
		}

		public void SelectorAdd(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._interact_instance._selector_instance.AddSelection();
		}

		/// <summary>
		/// Positions and sizes are passed together to LoadSelections, matching the separate getters
		/// GetSelectorPositions and GetSelectorSizes.
		/// </summary>
		public void SelectorLoad(RenderResourceHandle render_resource_handle, Vector3[][] local_positions, uint[][] selection_sizes)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._interact_instance._selector_instance.LoadSelections(local_positions, selection_sizes);
		}

		public void SelectorToggleLabel(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			render_volume._interact_instance._selector_instance.ToggleLabel();
		}

		public void SelectorToggleTool(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			// West on the trackpad ends here. The selector instance performs the change through
			// ToggleSize.
			render_volume._interact_instance._selector_instance.ToggleSize();
		}

		/// <summary>
		/// Resetting goes through _interact_manager, not _measure_manager. A null volume returns
		/// silently.
		/// </summary>
		public void ResetSelector(RenderResourceHandle render_resource_handle)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}
			_interact_manager.ResetSelector(render_volume);
		}

		/// <summary>
		/// Gets the voxels selected under color_index. A null result shows the "Nothing has been
		/// selected" modal and skips cropping. Any non-null array, even an empty one, goes to
		/// SetCroppedVolumeData along with data and the optional filter, which defaults to null.
		/// </summary>
		public void SelectorCrop(RenderResourceHandle render_resource_handle, byte[] data, uint color_index, byte[] filter = null)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}
			Vector3Int[] selection_voxels = render_volume._interact_instance._selector_instance.GetSelectorVoxels(color_index);
			if (selection_voxels != null)
			{
				SetCroppedVolumeData(render_resource_handle, selection_voxels, data, color_index, filter);
			}
			else
			{
				Globals.ShowModalWindow("Nothing has been selected in volume.");
			}
		}

		/// <summary>
		/// Same flow as SelectorCrop, but the voxels for color_index go to SetErasedVolumeData. A
		/// null selection shows the same modal.
		/// </summary>
		public void SelectorErase(RenderResourceHandle render_resource_handle, byte[] data, uint color_index, byte[] filter = null)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return;
			}
			Vector3Int[] selection_voxels = render_volume._interact_instance._selector_instance.GetSelectorVoxels(color_index);
			if (selection_voxels != null)
			{
				SetErasedVolumeData(render_resource_handle, selection_voxels, data, color_index, filter);
			}
			else
			{
				Globals.ShowModalWindow("Nothing has been selected in volume.");
			}
		}

		/// <summary>
		/// Maps the integer result of SaveSelectorMask to an export status: 0 gives SUCCESS, and
		/// any other value, for example -1, gives EXPORT_FAILED. A missing volume also gives
		/// EXPORT_FAILED without trying to save.
		/// </summary>
		public ExportStatus SelectorSaveMask(RenderResourceHandle render_resource_handle, uint color_index, string save_path)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return ExportStatus.EXPORT_FAILED;
			}
			if (render_volume._interact_instance._selector_instance.SaveSelectorMask(save_path, color_index) == 0)
			{
				return ExportStatus.SUCCESS;
			}
			return ExportStatus.EXPORT_FAILED;
		}

		/// <summary>
		/// Same mapping as SelectorSaveMask. The data array goes to SaveSelectorCrop along with the
		/// path and color index.
		/// </summary>
		public ExportStatus SelectorSaveCrop(RenderResourceHandle render_resource_handle, byte[] data, uint color_index, string save_path)
		{
			RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
			if (render_volume == null)
			{
				return ExportStatus.EXPORT_FAILED;
			}
			if (render_volume._interact_instance._selector_instance.SaveSelectorCrop(save_path, data, color_index) == 0)
			{
				return ExportStatus.SUCCESS;
			}
			return ExportStatus.EXPORT_FAILED;
		}
	}
    #endregion
}
