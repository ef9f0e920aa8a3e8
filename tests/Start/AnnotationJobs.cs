/*
 * Plays the volume's annotation features through the booted Start scene held by a StartJobs
 * instance: each test opens a stack with StartJobs.Open, then drives the interface with
 * Host.Execute console lines (click, pointer, frames, wait, tree, mouse). Results are checked
 * three ways: through the ContextScene getters, through material keywords and textures, and
 * through files written under the data export folder named after the volume's md5. Host.In is
 * loaded beforehand with one path per line, which answer the file prompts in the order the test
 * raises them. Tree, Rows and Mask turn console output and saved TIFF masks into values to assert
 * on.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Diva;
using Diva.Events;
using Diva.Interface;
using Diva.Scene;
using Diva.Scene.View.DesktopClipper;
using Diva.Volume;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The jobs of the volume's annotations (information, annotation JSON icons, measure panels, masks, desktop clipper,
    // summary), played through the root script as in StartJobs.
    public class AnnotationJobs : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so every test gets its own
        /// booted scene, folder and log.
        /// </summary>
        readonly StartJobs _start = new StartJobs();

        /// <summary>
        /// StartJobs owns the scene's setup, so its teardown is run here.
        /// </summary>
        public void Dispose() => _start.Dispose();

        string Tree(string name)
        {
            // Clearing the shared log first leaves only this tree's output in the returned text,
            // not that of earlier commands.
            _start._log.GetStringBuilder().Clear();
            Host.Execute("tree " + name);
            return _start._log.ToString();
        }

        /// <summary>
        /// Counts the lines that contain the row's name: a tree with three CountEntryInstance lines
        /// gives 3. It is a substring match, so any line naming the row counts.
        /// </summary>
        static int Rows(string tree, string row) => tree.Split('\n').Count(line => line.Contains(row));

        static byte[] Mask(string path)
        {
            Assert.True(File.Exists(path), path);
            // Reads the mask with the Start stack's dimensions rather than ReadStack's defaults of
            // 100x64x40.
            return Tests.Scene.ContextSceneJobs.ReadStack(path, StartJobs.W, StartJobs.H, StartJobs.D);
        }

        [Fact]
        public void TheInformationPanelShowsTheFactsOfAStackAndOfADicomSeries()
        {
            _start.Open("click _stack_button", _start.Stack());
            Host.Execute("frames 1");
            Host.Execute("click VolumeWidget(Clone)/_info_toggle");
            Host.Execute("pointer _widgets/Information click");
            Assert.Contains("Text text=\"file name: cells.tif\\ndirectory: " + _start._folder + "\\ndimensions: 32 x 32 x 24\\nbit depth: 8\\nchannels: 2\\nframes: 1\\n", Tree("_information_text"));
            Host.Execute("click _delete");
            Host.Execute("click _no_ync_button");

            _start.Open("click _dicom_button", Path.Combine(Application.dataPath, "Tests/Dicom/slice1.dcm"));
            Host.Execute("frames 1");
            Host.Execute("click VolumeWidget(Clone)/_info_toggle");
            Host.Execute("pointer _widgets/Information click");
            string text = Tree("_information_text");
            Assert.Contains("dimensions: 4 x 4 x 2\\n", text);
            Assert.Contains("series number: 3\\n", text);
        }

        /// <summary>
        /// Each group becomes one entry indexed by its position: Json("_a", new[] { p, q }, new[] {
        /// r }) gives
        /// {"_a":[{"_index":0,"_volume_positions":[p,q]},{"_index":1,"_volume_positions":[r]}]}.
        /// </summary>
        static string Json(string array, params string[][] groups) =>
            "{\"" + array + "\":[" + string.Join(",", groups.Select((positions, i) => "{\"_index\":" + i + ",\"_volume_positions\":[" + string.Join(",", positions) + "]}")) + "]}";

        /// <summary>
        /// The invariant culture keeps a dot as the decimal mark, and the doubled braces are
        /// literal: Point(10, 20, 5) gives {"x":10,"y":20,"z":5}.
        /// </summary>
        static string Point(float x, float y, float z) => FormattableString.Invariant($"{{\"x\":{x},\"y\":{y},\"z\":{z}}}");

        // The volumetry and selector have no icon (nor a VR menu button): the scene's loaders put their measures on the
        // volume, and their panel is filled and shown as the scene's update and an icon would do it.
        AnnotationPanelInstance Show(WidgetType type, AnnotationData data)
        {
            // Single asserts that the panel under the yes/no/cancel window's parent exists exactly
            // once, inactive ones included.
            AnnotationPanelInstance panel = Globals.yes_no_cancel_window.transform.parent.GetComponentsInChildren<AnnotationPanelInstance>(true).Single();
            panel._annotation_panel_dictionary[type].UpdateData(data);
            panel.SetWidgetPanel(type);
            // One frame lets the panel build its rows before the test reads the tree.
            Host.Execute("frames 1");
            return panel;
        }

        // A selection 4 voxels across around the stack's centre voxel.
        SelectorData Select(RenderResourceHandle handle)
        {
            // One selection with a single centre and size 4, set straight on the scene.
            _start._main._context_scene.SelectorLoad(handle, new[] { new[] { new Vector3(16.5f, 16.5f, 12.5f) } }, new[] { new uint[] { 4 } });
            // The positions are read back from the scene, so the panel shows what the scene
            // stored.
            return new SelectorData { _volume_positions = _start._main._context_scene.GetSelectorPositions(handle) };
        }

        [Fact]
        public void CountsOpenFromTheCounterIconAndAreListedDeletedSavedReopenedExportedAndCleared()
        {
            Diva.Volume.Volume volume = _start.Open("click _stack_button", _start.Stack());
            RenderResourceHandle handle = volume._render_resource_handle;
            string counts = Path.Combine(_start._folder, "counts.json"), csv = Path.Combine(_start._folder, "counts.csv");
            string saved = Path.Combine(_start._folder, "data/Export/cells", volume._volume_data._md5, "counter.json");
            // Colour 0 gets two points and colour 1 gets one, so the opened panel lists three
            // entries.
            File.WriteAllText(counts, Json("_counter_parameters", new[] { Point(10, 20, 5), Point(30, 4, 12) }, new[] { Point(5, 8, 20) }));
            Host.Execute("frames 1");
            Host.Execute("click _vr_annotations_toggle");
            Host.Execute("pointer _widgets/Counter click");
            Host.In = new StringReader(counts + "\n" + saved + "\n" + csv + "\n");

            Host.Execute("click _open_annotation");
            Assert.Equal(3, Rows(Tree("_counter_panel_instance"), "CountEntryInstance"));
            Host.Execute("click _colors_parent/0/CountEntry(Clone)/_delete_button");
            Host.Execute("click _yes_yn_button");
            // Deleting the first entry of colour 0 removes (10, 20, 5) and leaves (30, 4, 12).
            Assert.Equal(new[] { new Vector3(30, 4, 12) }, _start._main._context_scene.GetCounterArray(handle)[0]);
            // The summary of the selected volume lists a first colour that holds one count.
            Host.Execute("click _widget_button");
            string results = Path.Combine(_start._folder, "data/Export/cells", volume._volume_data._md5, "results.html");
            DesktopInterfaceEvents.LaunchSummaryEvent.Invoke();
            // The summary is written asynchronously: this polls up to 500 waits of 0.01 s for the
            // file.
            for (int i = 0; i < 500 && !File.Exists(results); i++)
                Host.Execute("wait 0.01");
            Assert.Contains("<h2>Counts</h2>", File.ReadAllText(results));
            Host.Execute("click _save_annotation");
            Host.Execute("click _colors_parent/1/CountEntry(Clone)/_delete_button");
            Host.Execute("click _yes_yn_button");
            // The point of colour 1 is deleted after the save, so the reopening below can only
            // bring it back from the saved file.
            Assert.Empty(_start._main._context_scene.GetCounterArray(handle)[1]);
            Host.Execute("click _open_annotation");
            Assert.Equal(new[] { new Vector3(5, 8, 20) }, _start._main._context_scene.GetCounterArray(handle)[1]);
            Assert.Equal(2, Rows(Tree("_counter_panel_instance"), "CountEntryInstance"));
            Host.Execute("click _export_annotation");
            // The CSV numbers colours from 1: colour 0's remaining count is row 1 and colour 1's
            // is row 2.
            Assert.Equal(new[] { "Color ID,X,Y,Z", "1,30,4,12", "2,5,8,20" }, File.ReadAllLines(csv));

            Host.Execute("click _delete_annotation");
            Host.Execute("click _yes_yn_button");
            // Deleting the annotation removes the saved file as well as emptying every colour
            // group and every row.
            Assert.False(File.Exists(saved));
            Assert.All(_start._main._context_scene.GetCounterArray(handle), Assert.Empty);
            Assert.Equal(0, Rows(Tree("_colors_parent"), "CountEntryInstance"));
        }

        [Fact]
        public void ARightClickOnTheDesktopClipperIconShowsItsSpheresAndADragMovesItsClippingPlane()
        {
            RenderVolume<Diva.Volume.Volume> render = _start.Render(_start.Open("click _stack_button", _start.Stack()));
            // The material is taken once, so the keyword checks below read the same instance.
            Material material = render._updaters[0]._mesh_renderer.material;
            Host.Execute("frames 1");
            Host.Execute("click _view_toggle");
            Assert.False(material.IsKeywordEnabled("DESKTOP_CLIPPING_PLANE"));
            // A right click, not a left one, turns on the clipping-plane keyword.
            Host.Execute("pointer _widgets/DesktopClipper click right");
            Assert.True(material.IsKeywordEnabled("DESKTOP_CLIPPING_PLANE"));

            // The positive-X sphere is chosen by its shader uniform id, since the clipper has
            // several spheres.
            Transform sphere = render._view_instance._desktop_clipper_instance._root_gameobject.GetComponentsInChildren<DesktopClipperSphereScript>()
                .Single(s => s._uniform_id == Constants.SHADER_ID_DESKTOP_WORLD_TO_LOCAL_X_POSITIVE).transform;
            Matrix4x4 before = material.GetMatrix("_DesktopWorldToLocalXPositive");
            Vector3 screen = Camera.main.WorldToScreenPoint(sphere.position);
            Host.Execute(FormattableString.Invariant($"mouse {screen.x} {screen.y}"));
            Host.Execute("mouse button 0 down");
            // Drags 60 pixels to the right from the sphere's projected screen position.
            Host.Execute(FormattableString.Invariant($"mouse {screen.x + 60} {screen.y}"));
            Host.Execute("mouse button 0 up");
            Host.Execute("frames 1");

            Assert.True(sphere.parent.localPosition.x > -0.4f, sphere.parent.localPosition.ToString());
            Assert.NotEqual(before, material.GetMatrix("_DesktopWorldToLocalXPositive"));
            // The shader's matrix equals the sphere parent's world-to-local matrix, so the plane
            // follows wherever the drag left that transform.
            Assert.Equal(sphere.parent.worldToLocalMatrix, material.GetMatrix("_DesktopWorldToLocalXPositive"));
        }

        [Fact]
        public void TheSelectedVolumeIsCroppedToItsSelectionThenResetAndSummarized()
        {
            Diva.Volume.Volume volume = _start.Open("click _stack_button", _start.Stack());
            // Reads a texel of the first brick's texture in its 64^3 layout; red and green hold
            // the stack's channels 0 and 1, matching StartJobs.Value(channel, ...).
            Color32 Shown(int x, int y, int z) => ((Texture3D)_start.Render(volume)._materials[0].GetTexture("_VolumeTex")).GetPixels()[(z * 64 + y) * 64 + x];
            Host.Execute("click _widget_button");
            Show(WidgetType.Selector, Select(volume._render_resource_handle));

            Host.Execute("click _selector_panel_instance/0/_crop_button");
            Assert.Equal((StartJobs.Value(0, 16, 16, 12), StartJobs.Value(1, 16, 16, 12)), (Shown(16, 16, 12).r, Shown(16, 16, 12).g));
            // Voxel (2, 2, 2) lies outside the selection, so the crop zeroes both of its channels
            // while the centre voxel keeps its values.
            Assert.Equal((0, 0), (Shown(2, 2, 2).r, Shown(2, 2, 2).g));
            // The reset and summary hubs have no icon either: they are raised as their icons would raise them.
            DesktopInterfaceEvents.ResetVolumeEvent.Invoke();
            // The reset refills asynchronously: this polls until the red channel of (2, 2, 2) is
            // non-zero again.
            for (int i = 0; i < 100 && Shown(2, 2, 2).r == 0; i++)
                Host.Execute("wait 0.01");
            Assert.Equal((StartJobs.Value(0, 2, 2, 2), StartJobs.Value(1, 2, 2, 2)), (Shown(2, 2, 2).r, Shown(2, 2, 2).g));

            // The volume's histogram is computed first.
            string results = Path.Combine(_start._folder, "data/Export/cells", volume._volume_data._md5, "results.html");
            DesktopInterfaceEvents.LaunchSummaryEvent.Invoke();
            for (int i = 0; i < 500 && !File.Exists(results); i++)
                Host.Execute("wait 0.01");
            string html = File.ReadAllText(results);
            Assert.Contains("<h2>cells.tif</h2>", html);
            Assert.Contains("<td>32 x 32 x 24</td>", html);
            Assert.Contains("data: image/png; base64,", html);

            // A 4-channel stack three bricks wide whose middle bricks hold nothing: the reset refills its last brick
            // only as far as the image's rows go.
            const int width = 150, channels = 4;
            string wide = Path.Combine(_start._folder, "wide.tif");
            // Column i % width holds 100 + channel outside columns 63 to 127 and 0 inside them.
            byte[] Page(int channel) => Enumerable.Range(0, width * StartJobs.H).Select(i => (byte)(i % width < 63 || i % width > 127 ? 100 + channel : 0)).ToArray();
            // Pages run with the channel changing fastest (p % channels), giving H slices of four
            // channels.
            LibTiffWrapperTests.WriteTiff(wide, width, StartJobs.H, Enumerable.Range(0, channels * StartJobs.H).Select(p => Page(p % channels)).ToArray(),
                $"ImageJ=1.53 images={channels * StartJobs.H} channels={channels} slices={StartJobs.H} hyperstack=true");
            volume = _start.Open("click _stack_button", wide);
            // Bricks start at columns 0, 63 and 126. The middle brick covers columns 63 to 126,
            // which are all zero, so it is left out; the last brick also holds the non-zero
            // columns 128 to 149.
            Assert.Equal(new uint[] { 0, 2 }, _start.Render(volume)._brick_indices);
            Color32 Last(int x) => ((Texture3D)_start.Render(volume)._materials[1].GetTexture("_VolumeTex")).GetPixels()[(5 * 64 + 5) * 64 + x];
            // The [1] picks the second volume's widget, so the reset acts on the wide stack.
            Host.Execute("click VolumeWidget(Clone)[1]/_widget_button");
            DesktopInterfaceEvents.ResetVolumeEvent.Invoke();
            Host.Execute("wait 0.1");
            // Texel x 20 of the last brick is column 146: channel 0 reads 100 in red and channel 3
            // reads 103 in alpha. Texel x 30 would be column 156, past the 150 columns, so it
            // stays 0.
            Assert.Equal((100, 103, 0), (Last(20).r, Last(20).a, Last(30).a));
        }

        [Fact]
        public void MeasuresListedInThePanelsAreDeletedThereAndTheTaggerAndSelectorSaveTheirMasks()
        {
            string rulers = Path.Combine(_start._folder, "rulers.json"), tagger = Path.Combine(_start._folder, "tagger.json");
            string tags = Path.Combine(_start._folder, "tags.tif"), selection = Path.Combine(_start._folder, "selection.tif");
            File.WriteAllText(rulers, Json("_ruler_parameters", new[] { Point(1, 1, 1), Point(4, 5, 1) }, new[] { Point(10, 10, 10), Point(20, 10, 10) }));
            File.WriteAllText(tagger, "{\"_tagger_parameters\":[" + string.Join(",", Enumerable.Range(0, 4).Select(label =>
                "{\"_label\":" + label + ",\"_voxel_positions\":[" + (label == 1 ? Point(3, 4, 5) : "") + "]}")) + "]}");
            Diva.Volume.Volume volume = _start.Open("click _stack_button", _start.Stack());
            RenderResourceHandle handle = volume._render_resource_handle;
            Host.Execute("frames 1");
            Host.Execute("click _vr_annotations_toggle");
            // Answers in order: the ruler file twice, the tagger file, the tag mask, the empty
            // label's mask path and the selection mask.
            Host.In = new StringReader(rulers + "\n" + rulers + "\n" + tagger + "\n" + tags + "\n" + tags + ".none\n" + selection + "\n");

            // Opened again, the file's rulers replace the first ones.
            Host.Execute("pointer _widgets/Ruler click");
            Host.Execute("click _open_annotation");
            Host.Execute("click _open_annotation");
            Assert.Equal(2, Rows(Tree("_ruler_panel_instance"), "RulerEntryInstance"));
            Host.Execute("click _entries/RulerEntry(Clone)/_delete_button");
            Host.Execute("click _yes_yn_button");
            // Deleting the first listed ruler leaves only the one from (10, 10, 10) to (20, 10,
            // 10).
            Assert.Equal(new[] { new Vector3(10, 10, 10), new Vector3(20, 10, 10) }, _start._main._context_scene.GetRulerArray(handle).Single());

            Host.Execute("pointer _widgets/Tagger click");
            Host.Execute("click _open_annotation");
            Host.Execute("click _tagger_panel_instance/1/_save_mask_button");
            // The tag at (3, 4, 5) sits at index (z * H + y) * W + x of the mask.
            Assert.Equal(255, Mask(tags)[(5 * StartJobs.H + 4) * StartJobs.W + 3]);
            // A label with no tag writes nothing.
            Host.Execute("click _tagger_panel_instance/0/_save_mask_button");
            Assert.False(File.Exists(tags + ".none"));

            _start._main._context_scene.VolumetryLoad(handle, new[] { new[] { new Vector4(8, 8, 8, 3), new Vector4(20, 8, 8, 2) } });
            Show(WidgetType.Volumetry, new VolumetryData { _volumetries = _start._main._context_scene.GetVolumetryArray(handle) });
            Assert.Equal(2, Rows(Tree("_volumetry_panel_instance"), "VolumetryEntryInstance"));
            Host.Execute("click _volumetry_panel_instance/_colors_parent/0/VolumetryEntry(Clone)/_delete_button");
            Host.Execute("click _yes_yn_button");
            // Deleting entry 0 of the first volumetry group leaves only its second measure.
            Assert.Equal(new Vector4(20, 8, 8, 2), _start._main._context_scene.GetVolumetryArray(handle)[0].Single());

            Show(WidgetType.Selector, Select(handle));
            Host.Execute("click _selector_panel_instance/0/_save_mask_button");
            byte[] mask = Mask(selection);
            // The voxels whose centres lie within 2 of the selection's centre.
            Assert.Equal(_start._main._context_scene.GetSelectorVoxelCount(handle)[0], mask.Count(v => v == 255));
            // With centre x 16.5, voxel 18's centre lies 2 away and is in the mask, while voxel
            // 19's lies 3 away and is out.
            Assert.Equal(255, mask[(12 * StartJobs.H + 16) * StartJobs.W + 18]);
            Assert.Equal(0, mask[(12 * StartJobs.H + 16) * StartJobs.W + 19]);

            // Closing the volume with its metadata saves its measures.
            Host.Execute("click _delete");
            // Answering yes in the yes/no/cancel window closes the volume and writes its measures
            // to the md5 folder.
            Host.Execute("click _yes_ync_button");
            string folder = Path.Combine(_start._folder, "data/Export/cells", volume._volume_data._md5);
            // Only the remaining ruler is saved, now with index 0, and its floats are written with
            // a decimal point.
            Assert.Equal(Json("_ruler_parameters", new[] { "{\"x\":10.0,\"y\":10.0,\"z\":10.0}", "{\"x\":20.0,\"y\":10.0,\"z\":10.0}" }), File.ReadAllText(Path.Combine(folder, "ruler.json")).Trim());
            Assert.Contains("{\"x\":20.0,\"y\":8.0,\"z\":8.0,\"w\":2.0}", File.ReadAllText(Path.Combine(folder, "volumetry.json")));
            // The tagger's file is written on a WritingThread: it is there once the thread has written it.
            string saved_tags = Path.Combine(folder, "tagger.json");
            // Waits up to 10 s for the file to exist and to hold the tag.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(saved_tags) && File.ReadAllText(saved_tags).Contains("{\"x\":3,\"y\":4,\"z\":5}"), 10000));
        }
    }
}
