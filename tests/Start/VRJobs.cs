using System;
using System.IO;
using System.Linq;
using Diva;
using Diva.Scene;
using Diva.Scene.Volume;
using Diva.Volume;
using UnityEngine;
using Valve.VR;
using Xunit;

namespace Tests.Start
{
    // The VR jobs, played with the console's `vr` lines after the desktop's VR switch: the volume menu's tools, a
    // grip's screen capture, grabbing and scaling; and the top menu's other items.
    public class VRJobs : IDisposable
    {
        readonly StartJobs _start = new StartJobs();

        public void Dispose()
        {
            Globals.SetVRStatus(false);
            _start.Dispose();
        }

        static void Run(string line) => Host.Execute(line);

        // The hand at a world point, pointing forward (+z); the scene reads it in the next frames.
        void Hand(Vector3 world, string hand = "RightHand")
        {
            Vector3 pose = world - _start._main._context_scene._steamvr_camera_rig_gameobject.transform.position;
            Run(FormattableString.Invariant($"vr pose {hand} {pose.x} {pose.y} {pose.z}"));
            Run("frames 2");
        }

        static void Press(string action, string hand = "RightHand")
        {
            Run($"vr {action} {hand} down");
            Run($"vr {action} {hand} up");
        }

        // A trackpad click in one direction.
        static void Pad(string direction, float x, float y)
        {
            Run(FormattableString.Invariant($"vr TrackPadPosition RightHand {x} {y}"));
            Press("TrackPadClick" + direction);
        }

        Diva.Volume.Volume Volume(string example)
        {
            Diva.Volume.Volume volume = _start.Open("click " + example, "");
            Run("click _vr_toggle");
            Run("click _enable_steamvr");
            Run("frames 3");
            return volume;
        }

        Transform Box(Diva.Volume.Volume volume) => _start.Render(volume)._parent.transform;

        // Menu on the volume opens its menu; the laser presses each button 0.75 in front of it; Menu on the volume
        // again (from between the menu and the volume) closes it; then the hand goes into the volume.
        void Pick(Diva.Volume.Volume volume, params string[] buttons)
        {
            Hand(Box(volume).position - Vector3.forward);
            Press("Menu");
            Run("frames 40");
            foreach (string button in buttons)
            {
                Hand(Globals._camera.transform.Find("VolumeMenu(Clone)/" + button).position - 0.75f * Vector3.forward);
                Press("Menu");
            }
            Hand(Box(volume).position - Vector3.forward);
            Press("Menu");
            Run("frames 40");
            Hand(Box(volume).position);
        }

        string Tool => _start._main._context_scene.GetControllerCallbacksName(SteamVR_Input_Sources.RightHand);

        // The voxel of the light-sheet example (48 x 48 x 24) at the tool point of a hand at a world point: 0.05 along its laser.
        Vector3 Voxel(Diva.Volume.Volume volume, Vector3 hand) => Diva.Utilities.Math.LocalToVolumePosition(
            _start.Render(volume)._surrounding_box.transform.worldToLocalMatrix.MultiplyPoint3x4(hand + Globals._controller_offset_vector.z * Vector3.forward), 48, 48, 24);

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);

        [Fact]
        public void TheVolumeMenuPicksEachToolWhoseTrackpadActsOnTheVolume()
        {
            Diva.Volume.Volume volume = Volume("_example_2");
            RenderResourceHandle handle = volume._render_resource_handle;
            ContextScene<Diva.Volume.Volume> scene = _start._main._context_scene;
            VolumeShaderUpdate updater = _start.Render(volume)._updaters[0];

            Pick(volume, "_parent_panel/Film", "_parent_panel/Film/Player");
            Assert.Equal("Player", Tool);
            Pad("East", 1, 0);
            Run("frames 3");
            Assert.Equal(1u, volume._volume_data._current_frame);

            Pick(volume, "_parent_panel/Interact", "_parent_panel/Interact/Tagger");
            Assert.Equal("Tagger", Tool);
            Run("vr TrackPadTouch RightHand down");
            Pad("South", 0, -1);
            Run("vr TrackPadTouch RightHand up");
            Assert.NotEmpty(scene.GetTaggerArray(handle)[0]);

            Pick(volume, "_parent_panel/Measure", "_parent_panel/Measure/Ruler");
            Assert.Equal("Ruler", Tool);
            Vector3 a = Voxel(volume, Box(volume).position), b = Voxel(volume, Box(volume).position + 0.2f * Vector3.right);
            Pad("South", 0, -1);
            Hand(Box(volume).position + 0.2f * Vector3.right);
            Pad("South", 0, -1);
            // West undoes the second point with its line's collider; South places it again.
            Pad("West", -1, 0);
            Pad("South", 0, -1);
            Pad("East", 1, 0);
            Diva.Scene.Measure.Ruler.RulerSegment[] rulers = null;
            scene.GetRulers(handle, ref rulers);
            Assert.Single(rulers.Single()._colliders_go);
            Near(a, rulers.Single()._volume_positions[0]);
            Near(b, rulers.Single()._volume_positions[1]);

            Pick(volume, "_parent_panel/Measure/Counter");
            Assert.Equal("Counter", Tool);
            Pad("South", 0, -1);
            Near(Voxel(volume, Box(volume).position), scene.GetCounterArray(handle)[0].Single());

            // A point cloud of two trajectories: the selector's click at trajectory 2's first point selects it.
            string csv = Path.Combine(_start._folder, "tracks.csv");
            File.WriteAllLines(csv, new[] { "trajectory,time,x,y,z", "1,0.5,5,5,5", "2,0.5,40,40,12" });
            Run("click _advanced_toggle");
            Run("pointer _widgets/PointCloudTrajectory click");
            Host.In = new StringReader(csv + "\n");
            Run("click _open_button");
            Pick(volume, "_parent_panel/Measure/Trajectory Selector");
            Assert.Equal("Trajectory Selector", Tool);
            Transform box = _start.Render(volume)._surrounding_box.transform;
            Hand(box.localToWorldMatrix.MultiplyPoint3x4(Diva.Utilities.Math.VolumeToLocalPosition(new Vector3(40, 40, 12), 48, 48, 24)) - Globals._controller_offset_vector.z * Vector3.forward);
            Pad("South", 0, -1);
            Run("frames 1");
            Assert.Equal(new[] { 2f }, scene.GetSelectedTrajectoriesList(handle));

            Pick(volume, "_top_panel/Clipper");
            Assert.True(updater.KeywordEnabled("CLIPPING_PLANE"));

            Pick(volume, "_top_panel/Flashlight");
            Assert.True(updater.KeywordEnabled("FLASHLIGHT"));
            Assert.NotEqual(Constants.FAR_AWAY_MATRIX, updater._mesh_renderer.material.GetMatrix("_FlashlightWorldToLocal"));
            // Each closing slid the volume back to its place.
            Assert.Equal(-5f, Box(volume).position.z, 5);
        }

        [Fact]
        public void AGripInAVolumeSavesAScreenCaptureThatItsPanelListsAndDeletes()
        {
            Diva.Volume.Volume volume = Volume("_example_1");
            string folder = Path.Combine(_start._folder, "data/Export/neurons", volume._volume_data._md5);
            // The left hand made master grips in the default state.
            Run("click _right_hand_master");
            Hand(Box(volume).position, "LeftHand");
            Press("Grip", "LeftHand");

            string capture = Directory.GetFiles(folder, "*.png").Single();
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(capture).Take(4));
            // Its entry keeps the PNG's full path, which the deletion uses.
            string[] names = null;
            _start._main._context_scene.GetScreenCaptureNames(ref names, volume._render_resource_handle);
            Assert.Equal(new[] { capture }, names);
            Run("tree _screen_capture_panel_instance");
            Assert.Contains("_thumbnail_image [RectTransform, RawImage texture=1920x1080]", _start._log.ToString());
            // Its thumbnail shows it in the desktop GUI's preview, which a click hides.
            Run("click _thumbnail_button");
            Run("tree _screen_capture_preview");
            Run("click _screen_capture_preview");
            Run("tree _screen_capture_preview");
            Assert.Contains("_screen_capture_preview [RectTransform, RawImage texture=1920x1080, Button]\nError: no active object _screen_capture_preview", _start._log.ToString().Replace("\r", ""));
            // Saved and opened again from its icon's panel, it is listed once.
            Run("click _view_toggle");
            Run("pointer _widgets/ScreenCapture click");
            Run("click _save_annotation");
            Run("click _open_annotation");
            _start._log.GetStringBuilder().Clear();
            Run("tree _screen_capture_panel_instance");
            Assert.Single(_start._log.ToString().Split('\n'), line => line.Contains("ScreenCaptureEntry(Clone)"));

            Run("click _delete_button");
            Run("click _yes_yn_button");
            Assert.False(File.Exists(capture));
            _start._log.GetStringBuilder().Clear();
            Run("tree _screen_capture_panel_instance");
            Assert.DoesNotContain("ScreenCaptureEntry", _start._log.ToString());
            _start._main._context_scene.GetScreenCaptureNames(ref names, volume._render_resource_handle);
            Assert.Empty(names);
        }

        [Fact]
        public void AHandInAVolumeGrabsItAndTheOtherHandScalesIt()
        {
            Diva.Volume.Volume volume = Volume("_example_1");
            Transform box = Box(volume);
            Vector3 start = box.position, scale = box.localScale;
            Hand(start);
            Run("vr Grab RightHand down");
            Hand(start + 0.3f * Vector3.right);
            Run("vr Grab RightHand up");
            Hand(start);
            Assert.Equal(start + 0.3f * Vector3.right, box.position);

            // The left hand holds the volume; the master hand, 0.4 from it, moves to 0.8: the volume doubles.
            Vector3 centre = box.position;
            Hand(centre - 0.1f * Vector3.right, "LeftHand");
            Hand(centre + 0.3f * Vector3.right);
            Run("vr Grab LeftHand down");
            Hand(centre + 0.7f * Vector3.right);
            Run("vr Grab LeftHand up");
            Assert.True(2 * scale == box.localScale, box.localScale.ToString());
            Assert.Equal(centre, box.position);
        }

        [Fact]
        public void TheTopMenuRecordsTimesOpensLinksAndHidesTheGUI()
        {
            Run("click _record_toggle");
            Run("click _stop_watch_toggle");
            Run("click _timer_button");
            Run("frames 60");
            Run("click _timer_button");
            Run("click _reset_button");
            Run("click _info_toggle");
            Run("click _about_button");
            Run("click _website_button");
            Run("click _system_button");
            Run("tree _computer_identification");
            Run("tree _stop_watch_widget");
            Run("click _hide_interface_button");
            Run("tree _vr_toggle");

            string log = _start._log.ToString();
            Assert.Contains("Key down: LWIN\nKey down: VK_G\n", log.Replace("\r", ""));
            Assert.Contains("_second_row_text [RectTransform, Text text=\"00 : 01 : ", log);
            Assert.Contains("OpenURL: http://", log);
            Assert.Contains($"_computer_identification [RectTransform, Text text=\"{SystemInfo.deviceUniqueIdentifier}\"]", log);
            Assert.Contains("Error: no active object _vr_toggle", log);
        }
    }
}
