/*
 * Routes scene requests for one rendered volume to its interaction tools (selector, convex-hull
 * cropper, tagger) and its film tools (spline, player), finding the RenderVolume by the handle's
 * _system_id in _render_volumes. Controller enter and exit handlers recolour hovered hull points
 * and spline lines. Trackpad click handlers map the pressed region to an action, then raise panel
 * events so UI panels pick up the new data. Results come back as 0 or -1, or as an ExportStatus
 * for saves. Some methods test the volume entry for null and log or return early, while others
 * index straight through to the tool.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Valve.VR;
using Dicom;

using Diva.Volume;
using Diva.Export;
using Diva.Events;

using Diva.Scene.Measure;
using Diva.Scene.Measure.Ruler;



using Diva.Scene.Interact;
using Diva.Scene.Interact.Cropper;
using Diva.Scene.Interact.Selector;
using Diva.Scene.Interact.Tagger;


using Diva.Scene.Film;
using Diva.Scene.Film.Spline;


using Diva.Interface;






using Diva.Scene.IndicatorArrow;
using System.Linq;
using System;

namespace Diva.Scene
{
    public partial class ContextScene<T> where T : Diva.Volume.Volume
    {
        #region IO
        /// <summary>
        /// Converts the selector's integer result into an ExportStatus: a null volume entry or any
        /// nonzero return from SaveSelectorErase gives EXPORT_FAILED, and only a zero return gives
        /// SUCCESS.
        /// </summary>
        public ExportStatus SelectorSaveErase(RenderResourceHandle render_resource_handle, byte[] data, uint color_index, string save_path)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                return ExportStatus.EXPORT_FAILED;
            }
            if (rv._interact_instance._selector_instance.SaveSelectorErase(save_path, data, color_index) != 0)
            {
                return ExportStatus.EXPORT_FAILED;
            }
            return ExportStatus.SUCCESS;
        }

        #endregion IO

        #region Cropper

        private void ConvexHullTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
        {

        }

        /// <summary>
        /// Greys a convex-hull point while a controller touches it. Collisions with no object, or
        /// with an object lacking a ConvexHullPointScript, change nothing.
        /// </summary>
        private void ConvexHullControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            if (collision_parameters._colliding_object != null)
            {
                ConvexHullPointScript point_script = collision_parameters._colliding_object.GetComponent<ConvexHullPointScript>();
                if (point_script != null)
                {
                    point_script.SetColor(Color.gray);
                }
            }
        }

        /// <summary>
        /// Restores the point's own colour by using its _number as an index into
        /// Constants.LABEL_COLORS, so _number has to lie within that table.
        /// </summary>
        private void ConvexHullControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            if (collision_parameters._colliding_object != null)
            {
                ConvexHullPointScript point_script = collision_parameters._colliding_object.GetComponent<ConvexHullPointScript>();
                if (point_script != null)
                {
                    point_script.SetColor(Constants.LABEL_COLORS[point_script._number]);
                }
            }
        }
        
        /// <summary>
        /// Returns 0 when the cropper currently has a convex hull array and -1 when it is null;
        /// unlike GetConvexHull, it does not hand the array back.
        /// </summary>
        public int ConvexHullActive(RenderResourceHandle render_resource_handle)
        {
            if (_render_volumes[render_resource_handle._system_id]._interact_instance._cropper_instance.GetConvexHullArray() == null)
            {
                return -1;
            }
            return 0;
        }

        public int GetConvexHull(RenderResourceHandle render_resource_handle, ref ConvexHullData[] convex_hulls)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            // The ref argument is overwritten before the check, so after a -1 return the caller's
            // array reference is null.
            convex_hulls = rv._interact_instance._cropper_instance.GetConvexHullArray();
            if (convex_hulls != null)
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Differs from the overload below only in what it passes to AddPoint: the fixed label 999u
        /// and an empty position array, rather than the caller's label and one local position.
        /// </summary>
        public void ConvexHullAddPoint(RenderResourceHandle render_resource_handle)
        {
            _render_volumes[render_resource_handle._system_id]._interact_instance._cropper_instance.AddPoint(999u, new Vector3[] { });
        }

        public void ConvexHullDeletePoint(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, GameObject convex_hull_go)
        {
            // Removal is keyed by the hull point's GameObject, not by its label or number.
            _render_volumes[render_resource_handle._system_id]._interact_instance._cropper_instance.DeletePoint(convex_hull_go);
        }

        public void ConvexHullAddPoint(RenderResourceHandle render_resource_handle, Vector3 local_position, uint label)
        {
            _render_volumes[render_resource_handle._system_id]._interact_instance._cropper_instance.AddPoint(label, new Vector3[] { local_position});
        }
        public void ConvexHullToggleNumber(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._interact_instance._cropper_instance.ToggleNumber();
        }

        /// <summary>
        /// Starts rasterization on the cropper; ConvexHullRasterizationFinished below returns the
        /// cropper's RasterizationFinished result, which callers can poll after this call.
        /// </summary>
        public void ConvexHullRasterize(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            _render_volumes[render_resource_handle._system_id]._interact_instance._cropper_instance.RasterizeConvexHull();
        }

        public bool ConvexHullRasterizationFinished(RenderResourceHandle render_resource_handle)
        {
            return _render_volumes[render_resource_handle._system_id]._interact_instance._cropper_instance.RasterizationFinished();
        }

        public void ConvexHullResetVolume(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            // The only cropper call made here is SetCropButtonActive.
            _render_volumes[render_resource_handle._system_id]._interact_instance._cropper_instance.SetCropButtonActive();
        }

        public void ResetCropper(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                return;
            }
            // The reset goes through _interact_manager with the whole RenderVolume instead of
            // calling the cropper instance directly, as the other cropper methods do.
            _interact_manager.ResetCropper(rv);
        }

        #endregion Cropper
        
        #region Tagger

        /// <summary>
        /// Maps trackpad regions to tagger actions: North starts erasing, South starts drawing,
        /// East toggles the label, West toggles the size, and Centre does nothing. The handle comes
        /// from the collision, so a press with no resolved handle is logged and dropped.
        /// </summary>
        private void TaggerTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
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
                    EraseTagOn(render_resource_handle, steam_vr_input_source);

                    break;
                case TrackpadPosition.South:
                    DrawTagOn(render_resource_handle, steam_vr_input_source);

                    break;
                case TrackpadPosition.East:
                    TaggerToggleLabel(render_resource_handle, steam_vr_input_source);

                    break;
                case TrackpadPosition.West:
                    TaggerToggleTool(render_resource_handle, steam_vr_input_source);

                    break;
            }
        }

        /// <summary>
        /// A release in any trackpad region stops drawing or erasing, because DrawTagOff and
        /// EraseTagOff make the same StopTaggingOrErasing call. The panels are refreshed
        /// afterwards, so they see the tag arrays as they stand after the stroke.
        /// </summary>
        private void TaggerTrackpadClickUp(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
        {
            RenderResourceHandle render_resource_handle = collision_parameters.GetRenderResourceHandle();
            if (render_resource_handle == null)
            {
                Debug.Log("RenderResourceHandle null");
                return;
            }
            DrawTagOff(render_resource_handle, steam_vr_input_source);
            // Order of events: the tagger panel first gets the current tag arrays, then the widget
            // panel is told that tagger data changed.
            OnTaggerPanelUpdate?.Invoke(render_resource_handle, GetTaggerArray(render_resource_handle));
            OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Tagger);
        }

        private void TaggerControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            if (collision_parameters._colliding_object != null)
            {
                
            }
        }

        private void TaggerControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            if (collision_parameters._colliding_object != null)
            {
                
            }
        }

        public void TaggerToggleLabel(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.ToggleLabel();
        }

        public void TaggerToggleTool(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            // What this method calls the tool is the tagger's size, switched through ToggleSize.
            _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.ToggleSize();
        }

        public void DrawTagOn(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.StartTagging();
        }

        public void DrawTagOff(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            // Both DrawTagOff and EraseTagOff end whichever mode is active, so either one can
            // close a draw or an erase.
            _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.StopTaggingOrErasing();
        }

        public void EraseTagOn(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.StartErasing();
        }

        public void EraseTagOff(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.StopTaggingOrErasing();
        }

        public int GetTags(RenderResourceHandle render_resource_handle, ref Vector3Int[][] tags_array)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            // As with GetConvexHull, the ref argument is assigned before the null test, so a -1
            // return leaves the caller holding null.
            tags_array = rv._interact_instance._tagger_instance.GetTagsArray();
            if (tags_array != null)
            {
                return 0;
            }
            return -1;
        }

        public bool TagsExist(RenderResourceHandle render_resource_handle)
        {
            Vector3Int[][] tags = _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.GetTagsArray();
            // Needs at least two inner arrays and returns true only when index 0 and index 1 are
            // both non-empty; for example, one voxel in [0] and none in [1] gives false.
            if (tags == null || tags[0].Length == 0 || tags[1].Length == 0)
            {
                return false;
            }
            return true;
        }

        public void TaggerLoad(RenderResourceHandle render_resource_handle, Vector3Int[][] voxels)
        {
            // The voxel arrays are handed to LoadTags as given; any shape checks are left to the
            // tagger.
            _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.LoadTags(voxels);
        }

        public void ResetTagger(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                return;
            }
            _interact_manager.ResetTagger(rv);
        }


        public ExportStatus TaggerSaveMask(RenderResourceHandle render_resource_handle, uint color_index, string save_path)
        {

            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                return ExportStatus.EXPORT_FAILED;
            }
            // The tagger's SaveSelectorMask reports success as 0, and any other value becomes
            // EXPORT_FAILED.
            if (rv._interact_instance._tagger_instance.SaveSelectorMask(save_path, color_index) != 0)
            {
                return ExportStatus.EXPORT_FAILED;
            }
            return ExportStatus.SUCCESS;
        }

        public Vector3Int[][] GetTaggerArray(RenderResourceHandle render_resource_handle)
        {
            // Returns the same array GetTags hands back, but with no status code;
            // TaggerTrackpadClickUp feeds it straight to the tagger panel.
            return _render_volumes[render_resource_handle._system_id]._interact_instance._tagger_instance.GetTagsArray();
        }

        #endregion Tagger

        #region Film

        private void SplineControllerEnter(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {
            if (collision_parameters._colliding_object != null)
            {
                LineScript line_script = collision_parameters._colliding_object.GetComponent<LineScript>();
                // Only enabled LineScripts are highlighted on enter, but SplineControllerExit
                // greys any LineScript, enabled or not.
                if (line_script != null && line_script.enabled)
                {
                    line_script.SetColor(Color.green);
                }
            }
        }

        private void SplineControllerExit(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters)
        {

            if (collision_parameters._colliding_object != null)
            {
                LineScript line_script = collision_parameters._colliding_object.GetComponent<LineScript>();
                if (line_script != null)
                {
                    line_script.SetColor(Color.grey);
                }
            }
        }

        /// <summary>
        /// Maps trackpad regions to spline editing: North deletes or cancels, South connects and
        /// republishes the spline, East finishes the segment, West undoes it, and Centre does
        /// nothing.
        /// </summary>
        private void SplineTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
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
                    // North deletes the touched segment when the collided object carries a
                    // SplineScript; otherwise it cancels the segment being drawn.
                    SplineScript spline_script = collision_parameters._colliding_object.GetComponent<SplineScript>();
                    if (spline_script != null)
                    {
                        SplineDelete(render_resource_handle, steam_vr_input_source, spline_script.gameObject);
                    }
                    else
                    {
                        SplineCancel(render_resource_handle, steam_vr_input_source);
                    }
                    break;
                case TrackpadPosition.South:
                    // South connects first, then reads the spline back so the panel gets its
                    // volume positions and local rotations as arrays; the widget panel is notified
                    // even when no segment comes back.
                    SplineConnect(render_resource_handle);
                    SplineSegment spline_segment = null;
                    GetSpline(render_resource_handle, ref spline_segment);
                    if (spline_segment != null)
                    {
                        OnSplinePanelUpdate?.Invoke(render_resource_handle, spline_segment._volume_positions.ToArray(), spline_segment._local_rotations.ToArray());
                    }
                    OnUpdateWidgetPanelData?.Invoke(render_resource_handle, WidgetType.Spline);
                    break;
                case TrackpadPosition.East:

                    SplineFinish(render_resource_handle);

                    break;
                case TrackpadPosition.West:

                    SplineUndo(render_resource_handle, steam_vr_input_source);

                    break;
            }
        }

        /// <summary>
        /// Checks both the volume entry and its _film_instance before asking the spline whether it
        /// is valid, and returns false if either is missing. The spline methods below check only
        /// the volume entry.
        /// </summary>
        public bool SplineLoaded(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return false;
            }
            if (rv._film_instance == null)
            {
                return false;
            }
            return rv._film_instance._spline_instance.ValidSpline();
        }
        public void SplinePlay(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];

            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._spline_instance.PlaySpline();
        }

        public void SplinePause(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._spline_instance.PauseSpline();
        }

        public void SplineToggleLinkCamera(RenderResourceHandle render_resource_handle, bool link)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            // true links the camera to the spline; false makes the same LinkCameraToDesktop call
            // as SplineLinkCameraToDesktop.
            if (link)
            {
                rv._film_instance._spline_instance.LinkCameraToSpline();
            }
            else
            {
                rv._film_instance._spline_instance.LinkCameraToDesktop();
            }
        }

        public void SplineToggleLoop(RenderResourceHandle render_resource_handle, bool loop)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._spline_instance.LoopSpline(loop);
        }

        public void SplineLinkCameraToDesktop(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._spline_instance.LinkCameraToDesktop();
        }

        /// <summary>
        /// Speed and duration are passed through to the spline unchanged, with no range check at
        /// this level.
        /// </summary>
        public void SplineSetSpeed(RenderResourceHandle render_resource_handle, float speed)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._spline_instance.SetSplineSpeed(speed);
        }

        public void SplineSetDuration(RenderResourceHandle render_resource_handle, float duration)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._spline_instance.SetSplineDuration(duration);
        }

        public int DisableSpline(uint controller_index, RenderResourceHandle volume)
        {
            // Returns -1 for a handle whose _type is not Volume or whose entry is null. Otherwise
            // it returns 0 once _film_manager.DisableSpline has been called, and that 0 carries no
            // result from the manager.
            if (volume._type != RenderResourceType.Volume)
            {
                return -1;
            }
            RenderVolume<T> rv = _render_volumes[volume._system_id];
            if (rv == null)
            {
                return -1;
            }
            _film_manager.DisableSpline(rv);
            return 0;
        }
        
        /// <summary>
        /// A missing volume returns 0, which callers cannot tell apart from a spline with no
        /// control points.
        /// </summary>
        public uint SplineNumberOfControlPoints(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return 0;
            }
            return rv._film_instance._spline_instance.NumberOfControlPoints();
        }

        /// <summary>
        /// The methods from here to SplineFinish index straight into
        /// _film_instance._spline_instance, with no null checks on the way.
        /// </summary>
        public void SplineConnect(RenderResourceHandle render_resource_handle)
        {
            _render_volumes[render_resource_handle._system_id]._film_instance._spline_instance.ConnectSegment();
        }

        public void SplineLoad(RenderResourceHandle render_resource_handle, Vector3[] local_position, Quaternion[] local_rotation)
        {
            _render_volumes[render_resource_handle._system_id]._film_instance._spline_instance.LoadSpline(local_position, local_rotation);
        }

        public void SplineUndo(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            _render_volumes[render_resource_handle._system_id]._film_instance._spline_instance.UndoSegment();
        }

        public void SplineCancel(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source)
        {
            _render_volumes[render_resource_handle._system_id]._film_instance._spline_instance.CancelSegment();
        }

        public void SplineDelete(RenderResourceHandle render_resource_handle, SteamVR_Input_Sources steam_vr_input_source, GameObject line_go)
        {
            _render_volumes[render_resource_handle._system_id]._film_instance._spline_instance.DeleteSegment(line_go);
        }

        public void SplineFinish(RenderResourceHandle render_resource_handle)
        {
            _render_volumes[render_resource_handle._system_id]._film_instance._spline_instance.FinishSegment();
        }

        /// <summary>
        /// Returns the segment by ref, giving -1 when it is null; SplineTrackpadClickDown checks
        /// the segment for null before publishing it.
        /// </summary>
        public int GetSpline(RenderResourceHandle render_resource_handle, ref SplineSegment segments)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            segments = rv._film_instance._spline_instance.GetSplineSegment();
            if (segments != null)
            {
                return 0;
            }
            return -1;
        }
        
        public void ResetSpline(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                return;
            }

            // As with ResetCropper, the reset goes through a manager, here _film_manager, with the
            // whole RenderVolume.
            _film_manager.ResetSpline(rv);
        }
        #endregion Film

        #region Player Methods
        /// <summary>
        /// Only East and West act, raising OnPlayerNext and OnPlayerPrevious for the handle; North,
        /// Centre and South do nothing.
        /// </summary>
        private void PlayerTrackpadClickDown(SteamVR_Input_Sources steam_vr_input_source, CollisionParameters collision_parameters, TrackpadPosition trackpad_position)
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
                case TrackpadPosition.East:

                    OnPlayerNext?.Invoke(render_resource_handle);

                    break;
                case TrackpadPosition.West:
                    OnPlayerPrevious?.Invoke(render_resource_handle);
                    break;
            }
        }

        public void ToggleFilmButton(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }

            // Flips only the button flag; the player itself is not started, paused or disabled
            // here.
            rv._film_instance._player_button_enabled = !rv._film_instance._player_button_enabled;
        }

        public void DisableFilmPlayer(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            // Pauses before disabling, then clears the button flag so it matches the player's
            // state.
            rv._film_instance._player_instance.Pause();
            rv._film_instance._player_instance.Disable();
            rv._film_instance._player_button_enabled = false;
        }

        public void EnableFilmPlayer(uint controller_id, RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            // Enables the player and sets the button flag but does not start playback; PlayerPlay
            // does that.
            rv._film_instance._player_instance.Enable();
            rv._film_instance._player_button_enabled = true;
        }

        public bool PlayerPlaying(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return false;
            }
            return rv._film_instance._player_instance.IsPlaying();
        }

        public void PlayerPlay(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._player_instance.Play();
        }

        public void PlayerPause(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._player_instance.Pause();
        }

        public void FilmSetCurrentFrame(RenderResourceHandle render_resource_handle, uint current_frame)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                Debug.Log("RenderVolume not found");
                return;
            }
            rv._film_instance._player_instance.SetCurrentFrame(current_frame);
        }

        #endregion Player Methods
        #region Arrow

        /// <summary>
        /// Points the indicator arrow at this volume and its surrounding box only when the arrow is
        /// not already on that volume, so repeated events for the same volume leave it alone.
        /// </summary>
        private void OnIndicatorArrowEvent(RenderResourceHandle render_resource_handle)
        {
            RenderVolume<T> rv = _render_volumes[render_resource_handle._system_id];
            if (rv == null)
            {
                return;
            }
            T volume = rv._external_id;

            if (!_indicator_arrow.GetCurrentVolume().Equals(volume))
            {
                _indicator_arrow.Enable(volume, rv._surrounding_box);
            }
        }

        /// <summary>
        /// Targets a GameObject, null by default, instead of the volume and surrounding box that
        /// the event handler above passes.
        /// </summary>
        public void EnableIndicatorArrow(GameObject target = null)
        {
            _indicator_arrow.Enable(target);
        }

        public void DisableIndicatorArrow()
        {
            _indicator_arrow.Disable();
        }

        #endregion Arrow
        public void SetFilterApplied(RenderResourceHandle render_resource_handle, bool applied)
        {
            // The flag is stored on the RenderVolume entry itself, so each volume keeps its own
            // value; neither this setter nor GetFilterApplied checks the entry for null.
            _render_volumes[render_resource_handle._system_id]._filter_applied = applied;
        }

        public bool GetFilterApplied(RenderResourceHandle render_resource_handle)
        {
            return _render_volumes[render_resource_handle._system_id]._filter_applied;
        }
    }


}
