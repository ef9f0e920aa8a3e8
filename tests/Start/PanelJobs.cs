/*
 * Drives the volume's panels with console lines through Host.Execute, and borrows a StartJobs
 * instance for its booted Main, temp folder, log and Open helper. Each test opens a volume with
 * _start.Open, then clicks buttons, sets sliders or answers file panels through Host.In. It then
 * checks the render volume's transform, materials, first brick texture or volume data. Loading,
 * filtering, playing and learning finish over several frames or waits, so Run repeats a line until
 * a condition holds. Dispose passes on to StartJobs.
 */
using System;
using System.IO;
using System.Linq;
using Diva.Interface;
using Diva.Scene;
using Diva.Volume;
using UnityEngine;
using Xunit;
using static Tests.Start.StartJobs;

namespace Tests.Start
{
    // The jobs of the volume's panels (parameters, volume, player, filters, trajectories, voxel learning), played
    // through the root script as in StartJobs.
    public class PanelJobs : IDisposable
    {
        /// <summary>
        /// Constructing StartJobs boots Main and points persistent data at a fresh temp folder. The
        /// using static import brings in its Value, W (32), H (32) and D (24).
        /// </summary>
        readonly StartJobs _start = new StartJobs();

        /// <summary>
        /// StartJobs.Dispose deletes the temp folder, and with it every CSV, TIFF and classifier
        /// written there.
        /// </summary>
        public void Dispose() => _start.Dispose();

        // The texels that the volume's first brick shows, and one of them.
        Color[] Shown(Diva.Volume.Volume volume) => ((Texture3D)_start.Render(volume)._materials[0].GetTexture("_VolumeTex")).GetPixels();

        /// <summary>
        /// Each call reads the whole texture again, so the texel reflects the current frame.
        /// Example: (9, 17, 5) indexes (5 * 64 + 17) * 64 + 9 = 21577.
        /// </summary>
        Color32 Shown(Diva.Volume.Volume volume, int x, int y, int z) => Shown(volume)[(z * 64 + y) * 64 + x];

        /// <summary>
        /// done is checked before each run, so a condition that already holds runs nothing. The
        /// final assert turns a run of 1000 tries without success into a failure instead of an
        /// endless loop.
        /// </summary>
        static void Run(string line, Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++)
                Host.Execute(line);
            Assert.True(done());
        }

        [Fact]
        public void TheParametersPanelScalesOneAxisKeepingTheOthersAndSetsTheQuality()
        {
            Diva.Volume.Volume volume = _start.Open("click _stack_button", _start.Stack());
            RenderVolume<Diva.Volume.Volume> render = _start.Render(volume);
            Host.Execute("click _visualization_parameters");
            Host.Execute("set _x_scale_slider 2");
            Host.Execute("set _global_scale_slider 1.5");
            Host.Execute("set _quality_slider 100");

            Vector3 scale = render._parent.transform.localScale;
            // The localScale is each axis factor times that axis's slider times the global slider:
            // x gets 2 * 1.5 = 3, and z keeps its own 1 and gets only 1.5.
            Assert.Equal((render._scale_x_factor * 3, render._scale_z_factor * 1.5f), (scale.x, scale.z));
            // The quality slider's value becomes the first updater's ray-march step count.
            Assert.Equal(100, render._updaters[0].GetStepCount());
        }

        [Fact]
        public void TheVolumePanelTogglesTheBoxGridsScalerAndOrientationLabel()
        {
            RenderVolume<Diva.Volume.Volume> render = _start.Render(_start.Open("click _stack_button", _start.Stack()));
            Host.Execute("frames 1");
            Host.Execute("click _view_toggle");
            Host.Execute("pointer _widgets/Annotations click");
            // Each button is clicked exactly once, so the asserts give every object's state after
            // one toggle.
            foreach (string button in new[] { "_box_button", "_grids_button", "_spheres_button", "_orientation_button" })
                Host.Execute("click " + button);

            Assert.False(render._surrounding_box.activeSelf);
            Assert.True(render._view_instance._grids_instance._root_gameobject.activeSelf);
            Assert.True(render._view_instance._scaler_instance._root_gameobject.activeSelf);
            Assert.False(render._view_instance._orientation_label_instance._root_gameobject.activeSelf);
        }

        [Fact]
        public void ThePlayerStepsThroughTheLightSheetFramesAndPlaysThem()
        {
            Diva.Volume.Volume volume = _start.Open("click _example_2", "");
            VolumeData data = volume._volume_data;
            // One frame's bytes at 8 bits: 48 * 48 * 24 = 55296.
            const int size = 48 * 48 * 24;
            // The four frames are compared as hex strings and all four differ, so Shows can tell
            // which frame is on screen.
            Assert.Equal(4, Enumerable.Range(0, 4).Select(f => Convert.ToHexString(data._image_data, f * size, size)).Distinct().Count());
            bool Shows(uint frame)
            {
                Color[] texels = Shown(volume);
                // The frame-local index i is split into x = i % 48, y = i / 48 % 48 and z = i / 48
                // / 48, then placed in the 64^3 brick. Example: i = 2354 gives (2, 1, 1), which is
                // texel (1 * 64 + 1) * 64 + 2 = 4162.
                return Enumerable.Range(0, size).All(i => ((Color32)texels[(i / 48 / 48 * 64 + i / 48 % 48) * 64 + i % 48]).r == data._image_data[frame * size + i]);
            }
            Host.Execute("pointer _widgets/Player click");

            Host.Execute("click _next_button");
            // Next moves from frame 0 to frame 1.
            Run("frames 1", () => Shows(1));
            Host.Execute("click _previous_button");
            Host.Execute("click _previous_button");
            // Two steps back from frame 1 wrap past frame 0 to the last of the four frames, 3.
            Run("frames 1", () => Shows(3));
            // The log is cleared so that the Contains check below sees only the output of the tree
            // command.
            _start._log.GetStringBuilder().Clear();
            Host.Execute("tree _frame_slider");
            Assert.Contains("Slider value=3", _start._log.ToString());

            Host.Execute("click _play_button");
            // Playing from frame 3 wraps to 0 and then goes on to 1.
            Run("frames 1", () => Shows(0));
            Run("frames 1", () => Shows(1));
            Host.Execute("click _pause_button");
            uint paused = data._current_frame;
            Host.Execute("frames 10");
            // After the pause, ten frames leave the current frame unchanged, and the texels still
            // match it.
            Assert.Equal(paused, data._current_frame);
            Assert.True(Shows(paused));
        }

        [Fact]
        public void AFilterIsAppliedToTheShownDataAndReset()
        {
            Diva.Volume.Volume volume = _start.Open("click _stack_button", _start.Stack());
            // The filters panel has no icon: it is initialized and shown as an icon would do it.
            AnnotationPanelInstance panel = Diva.Globals.yes_no_cancel_window.transform.parent.GetComponentsInChildren<AnnotationPanelInstance>(true).Single();
            panel._filters_panel_instance.Initialize();
            panel.SetWidgetPanel(WidgetType.Filters);
            // Only the maximum 3x3x3 entry is turned on before applying.
            panel.GetComponentsInChildren<FiltersEntryInstance>().Single(entry => entry.GetFilter() == FeatureType.MAXIMUM_3x3x3)._toggle.isOn = true;

            Host.Execute("click _apply_filter_button");
            // Value rises with x, y and z and does not wrap here, so the 3x3x3 maximum at (9, 17,
            // 5) is its (+1, +1, +1) neighbour. Channel 0: 20 + (10 + 54 + 42) = 126 instead of
            // 115.
            Run("frames 1", () => Shown(volume, 9, 17, 5).r == Value(0, 10, 18, 6));
            // The green channel is filtered too: 20 + (106 + 50) = 176.
            Assert.Equal(Value(1, 10, 18, 6), Shown(volume, 9, 17, 5).g);
            Assert.True(_start.Render(volume)._filter_applied);

            Host.Execute("click _reset_filter_button");
            Run("frames 1", () => Shown(volume, 9, 17, 5).r == Value(0, 9, 17, 5));
            Assert.False(_start.Render(volume)._filter_applied);
        }
        [Fact]
        public void ATrajectoryCsvOpensUnderTheVolumeShowsItsTimeStepsAndExportsTheSelection()
        {
            Diva.Volume.Volume volume = _start.Open("click _stack_button", _start.Stack());
            string csv = Path.Combine(_start._folder, "tracks.csv"), exported = Path.Combine(_start._folder, "selected.csv");
            Host.Execute("frames 1");
            // Two trajectories with two points each. Vertex 2 of the mesh is trajectory 2's first
            // point, at voxel (8, 8, 8).
            File.WriteAllLines(csv, new[] { "trajectory,time,x,y,z", "1,0.5,1,1,1", "1,1.5,2,1,1", "2,0.5,8,8,8", "2,1.5,9,8,8" });
            Host.Execute("click _advanced_toggle");
            Host.Execute("pointer _widgets/PointCloudTrajectory click");
            // The first line answers the open panel. The second is kept for the export panel later
            // in the test.
            Host.In = new StringReader(csv + "\n" + exported + "\n");
            Host.Execute("click _open_button");

            VolumeTable.CloudData cloud = TrajectoriesManager.instance.data;
            Assert.Same(_start.Render(volume)._parent.transform, cloud.transform.parent.parent);
            // Trajectory 2's first point is drawn where its voxel (8, 8, 8) is in the volume's box.
            Vector3 drawn = cloud.transform.localToWorldMatrix.MultiplyPoint3x4(cloud.GetComponent<MeshFilter>().mesh.vertices[2]);
            // Dividing by W, H and D and subtracting 0.5 puts the voxel in the box's -0.5..0.5
            // local space: (8, 8, 8) becomes (-0.25, -0.25, -0.167).
            Assert.True(Vector3.Distance(_start.Render(volume)._surrounding_box.transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(8f / W, 8f / H, 8f / D) - 0.5f * Vector3.one), drawn) < 1e-5f);
            Host.Execute("set _min_time_step_slider 1");
            Host.Execute("set _point_size_slider 0.02");
            // The y flags come out as 1 for the two time-0.5 points and 0 for the two time-1.5
            // points.
            Assert.Equal(new[] { 1f, 0f, 1f, 0f }, cloud.GetComponent<MeshFilter>().mesh.uv3.Select(flags => flags.y));
            Assert.Equal(0.02f, cloud.GetComponent<MeshRenderer>().material.GetFloat("Size"));

            // The VR trajectory selector's hit on trajectory 2's shown point.
            TrajectoriesManager.instance._render_resource_handle_DIVA = volume._render_resource_handle;
            TrajectoriesManager.instance.SelectPoint(new Vector3(9, 8, 8), 32);
            Host.Execute("frames 1");
            // Hitting one point of trajectory 2 flags both of its vertices in x, and trajectory
            // 1's vertices stay 0.
            Assert.Equal(new[] { 0f, 0f, 1f, 1f }, cloud.GetComponent<MeshFilter>().mesh.uv3.Select(flags => flags.x));
            Host.Execute("click _export_button");
            // The export writes the header plus only the selected rows, each ending with an extra
            // comma.
            Assert.Equal(new[] { "trajectory,time,x,y,z", "2,0.5,8,8,8,", "2,1.5,9,8,8," }, File.ReadAllLines(exported));
            // A second CSV starts with nothing selected, for the export too.
            File.WriteAllLines(csv, new[] { "trajectory,time,x,y,z", "2,0.5,3,3,3", "3,1.5,4,4,4" });
            // The first reader's lines are used up, so a new one answers both panels again.
            Host.In = new StringReader(csv + "\n" + exported + "\n");
            Host.Execute("click _open_button");
            Host.Execute("click _export_button");
            Assert.Equal(new[] { "trajectory,time,x,y,z" }, File.ReadAllLines(exported));
        }

        [Fact]
        public void VoxelLearningTrainsOnTheTagsThenShowsTheInferredClasses()
        {
            // Dark left half, bright right half; the tagger's red (class 1) and green (class 2) tags on a slab of each.
            string path = Path.Combine(_start._folder, "halves.tif");
            // With W = 32, columns 0 to 15 hold 30 and columns 16 to 31 hold 200, on each of the D
            // pages.
            LibTiffWrapperTests.WriteTiff(path, W, H, Enumerable.Range(0, D).Select(z => Enumerable.Range(0, W * H).Select(i => (byte)(i % W < W / 2 ? 30 : 200)).ToArray()).ToArray(), $"ImageJ=1.53 images={D} slices={D}");
            Diva.Volume.Volume volume = _start.Open("click _stack_button", path);
            // A slab is 8 columns by all 32 rows by slices 10 to 12, which is 768 voxels. Slab(0)
            // lies in the dark half and Slab(24) in the bright half.
            Vector3Int[] Slab(int x0) => (from z in Enumerable.Range(10, 3) from y in Enumerable.Range(0, H) from x in Enumerable.Range(x0, 8) select new Vector3Int(x, y, z)).ToArray();
            _start._main._context_scene.TaggerLoad(volume._render_resource_handle, new[] { Slab(0), Slab(W - 8) });
            string classifier = Path.Combine(_start._folder, "halves.pckl");
            Host.Execute("frames 1");
            Host.Execute("click _advanced_toggle");
            Host.Execute("pointer _widgets/VoxelLearning click");
            // The same path answers two panels: first the new-classifier panel, then the
            // infer-classifier panel.
            Host.In = new StringReader(classifier + "\n" + classifier + "\n");
            Host.Execute("click _voxel_learning_train_new_classifier");
            Host.Execute("set _voxel_learning_classification_strength 7");
            Host.Execute("click _voxel_learning_train");
            // Training runs apart from the frames, so the test waits 0.05 s at a time until the
            // classifier file appears.
            Run("wait 0.05", () => File.Exists(classifier));
            // The strength slider's value is passed on to the logged training command line.
            Assert.Contains("--classification-strength 7", _start._log.ToString());

            Host.Execute("click _voxel_learning_infer_classifier");
            Host.Execute("click _voxel_learning_infer");
            // Class 1 is shown as 255 / 4 = 63, and class 2 as 126.
            Run("wait 0.05", () => Shown(volume, 0, 0, 0).r == 255 / 4);
            byte[] classes = volume._volume_data._feature;
            for (int i = 0; i < W * H * D; i++)
                if (Math.Abs(i % W - (W - 1) / 2f) > 2)
                    Assert.Equal(i % W < W / 2 ? 255 / 4 : 2 * 255 / 4, classes[i]);
            Assert.Equal(2 * 255 / 4, Shown(volume, W - 1, 5, 20).r);
        }
    }
}
