/*
 * Boots Main through the Player host, points its persistent data at a temp folder and captures
 * every console output in _log. Tests then act as a user would: console clicks, answers to file
 * panels fed through Host.In, and frames or waits. Value, Page and Stack build TIFF pixels that
 * can be predicted. Open drives a file panel and waits for the loading thread's volume. Render,
 * Texel and Listed read back the render volume, its brick and the side panel. The tests cover TIFF
 * stacks, slice folders, DICOM series, examples, rotating and deleting volumes, the VR menu and
 * closing.
 */
using System;
using System.IO;
using System.Linq;
using Diva;
using Diva.Volume;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The jobs of the root script, played as the Player plays it: console lines, file panel answers, frames.
    public class StartJobs : IDisposable
    {
        /// <summary>
        /// These sizes keep each volume inside one 64^3 brick, which Texel relies on.
        /// </summary>
        internal const int W = 32, H = 32, D = 24;
        /// <summary>
        /// Each instance gets a fresh folder; Dispose deletes it with everything written inside.
        /// </summary>
        internal readonly string _folder = Directory.CreateTempSubdirectory("start-").FullName;
        /// <summary>
        /// Tests search the whole accumulated text, so they clear it when only output that comes
        /// later should count.
        /// </summary>
        internal readonly StringWriter _log = new StringWriter();
        internal readonly Main _main;

        public StartJobs()
        {
            // The variable is set before booting, so the path is in place when Main starts. The
            // close test looks for exported metadata under this data folder.
            Environment.SetEnvironmentVariable("DIVA_PERSISTENT_DATA_PATH", Path.Combine(_folder, "data"));
            Host.Out = _log;
            _main = PlayerHost.Boot(typeof(Main)).GetComponent<Main>();
        }

        public void Dispose()
        {
            // The variable is cleared so a later test does not inherit the path of a deleted
            // folder.
            Environment.SetEnvironmentVariable("DIVA_PERSISTENT_DATA_PATH", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Results lie in 20 to 219 and are never 0, so texels outside the data (which are 0)
        /// cannot be mistaken for data. Example: channel 0 at (9, 17, 5) is 115; channel 1 adds 50,
        /// giving 165.
        /// </summary>
        internal static byte Value(int channel, int x, int y, int z) => (byte)(20 + (x + 3 * y + 7 * z + 50 * channel) % 200);

        /// <summary>
        /// Row-major page: i gives x = i % W and y = i / W.
        /// </summary>
        static byte[] Page(int channel, int z) => Enumerable.Range(0, W * H).Select(i => Value(channel, i % W, i / W, z)).ToArray();

        // Answers the file panel that the line opens, then runs frames until the loading thread's volume is added. As a
        // user, it first opens the file menu from the bar, and the examples for an example, where they are hidden.
        internal Diva.Volume.Volume Open(string line, string answer)
        {
            // The volume count taken before opening is what the wait loop below compares against.
            int count = _main._volumes.Count;
            var gui = Globals.yes_no_window.transform.parent.GetComponent<Diva.Interface.Desktop.DesktopGUIInstance>();
            if (!gui._file_menu.activeSelf)
                Host.Execute("click _file_toggle");
            if (line.StartsWith("click _example_") && !gui._examples_group.activeSelf)
                Host.Execute("click _examples_button");
            Host.In = new StringReader(answer + "\n");
            Host.Execute(line);
            // The loop waits at most 600 waits of 0.01 s. If no volume is added, Last returns the
            // newest earlier volume, or throws when there is none.
            for (int i = 0; i < 600 && _main._volumes.Count == count; i++)
                Host.Execute("wait 0.01");
            return _main._volumes.Last();
        }

        // A 2-channel ImageJ hyperstack: a page a channel, channel after channel, slice after slice.
        internal string Stack()
        {
            string path = Path.Combine(_folder, "cells.tif");
            // Page p holds channel p % 2 of slice p / 2, so page 5 is channel 1 of slice 2. The
            // description declares 48 images.
            LibTiffWrapperTests.WriteTiff(path, W, H, Enumerable.Range(0, 2 * D).Select(p => Page(p % 2, p / 2)).ToArray(), $"ImageJ=1.53 images={2 * D} channels=2 slices={D} hyperstack=true");
            return path;
        }

        /// <summary>
        /// The system id is used directly as the index into the scene's render volume list.
        /// </summary>
        internal RenderVolume<Diva.Volume.Volume> Render(Diva.Volume.Volume volume) => _main._context_scene._render_volumes[volume._render_resource_handle._system_id];

        // A texel of the volume's only 64^3 brick.
        Color32 Texel(Diva.Volume.Volume volume, int x, int y, int z) => Render(volume)._textures[0].GetPixels()[(z * 64 + y) * 64 + x];

        bool Listed(string name)
        {
            Host.Execute("tree _volume_side_panel");
            // The whole log is searched, so a name printed by an earlier tree command also counts.
            // The text field holds the name after a leading space.
            return _log.ToString().Contains($"_filename_text [RectTransform, Text text=\" {name}\"]");
        }

        [Fact]
        public void TheStackButtonOpensAHyperstackWhoseBricksHoldItsChannels()
        {
            Diva.Volume.Volume volume = Open("click _stack_button", Stack());

            Color32 texel = Texel(volume, 9, 17, 5);
            // Red holds channel 0 and green holds channel 1 of the same voxel.
            Assert.Equal((Value(0, 9, 17, 5), Value(1, 9, 17, 5)), (texel.r, texel.g));
            Assert.Equal((2u, 24u), (volume._volume_data._samples_per_pixel, volume._volume_data._depth));
            Assert.True(Listed("cells.tif"));
            // An empty answer cancels the panel: nothing opens.
            Host.In = new StringReader("\n");
            Host.Execute("click _stack_button");
            Host.Execute("frames 2");
            Assert.Single(_main._volumes);
            Assert.Contains("Open file: Open TIFF Stack", _log.ToString());

            // A time series of single images, as ImageJ writes it (no "slices"): a slice a frame.
            string series = Path.Combine(_folder, "series.tif");
            // With frames=3 and no slices, each page becomes a frame of depth 1.
            LibTiffWrapperTests.WriteTiff(series, W, H, new[] { Page(0, 0), Page(0, 1), Page(0, 2) }, "ImageJ=1.53 images=3 frames=3");
            volume = Open("click _stack_button", series);
            Assert.Equal((1u, 3u), (volume._volume_data._depth, volume._volume_data._number_of_frames));
            // Skipping 2 * W * H bytes leaves the third page, which is frame 2.
            Assert.Equal(Page(0, 2), volume._volume_data._image_data.Skip(2 * W * H));
        }

        [Fact]
        public void TheSequenceButtonOpensAFolderOfSlices()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_folder, "series")).FullName;
            for (int z = 0; z < D; z++)
                LibTiffWrapperTests.WriteTiff(Path.Combine(folder, $"slice{z:D2}.tif"), W, H, new[] { Page(0, z) }, "one slice");

            Diva.Volume.Volume volume = Open("click _sequence_button", folder);

            Assert.Equal(24u, volume._volume_data._depth);
            Assert.Equal(Page(0, 13), volume._volume_data._image_data.Skip(13 * W * H).Take(W * H));
            // (31, 2, 20) lies near the far x edge of the 32 x 32 x 24 data inside the 64^3 brick.
            Assert.Equal(Value(0, 31, 2, 20), Texel(volume, 31, 2, 20).r);
            Assert.True(Listed("series"));
        }

        [Fact]
        public void TheDICOMButtonOpensTheFolderOfASingleSeries()
        {
            string slice1 = Path.Combine(Application.dataPath, "Tests/Dicom/slice1.dcm"), slice2 = Path.Combine(Application.dataPath, "Tests/Dicom/slice2.dcm");

            Diva.Volume.Volume volume = Open("click _dicom_button", slice1);

            Assert.Equal(new[] { slice1, slice2 }, volume._volume_data._file_handles_dicom);
            // Each file ends in its 4 x 4 pixels of 16 bits, which is 32 bytes; the volume holds
            // both slices' bytes one after the other.
            Assert.Equal(File.ReadAllBytes(slice1)[^32..].Concat(File.ReadAllBytes(slice2)[^32..]), volume._volume_data._image_data);
            Assert.Equal((4u, 4u, 2u, 16u), (volume._volume_data._width, volume._volume_data._height, volume._volume_data._depth, volume._volume_data._bits_per_sample));
            Assert.True(Listed("Dicom"));
            // The slices' positions give the series its orientation label.
            Assert.True(Render(volume)._view_instance._orientation_label_instance._root_gameobject.activeSelf);
        }

        [Fact]
        public void SeveralSeriesAreOfferedAndTheChosenOneOpensOrIsExported()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_folder, "dicom")).FullName, copies = Directory.CreateDirectory(Path.Combine(_folder, "copies")).FullName;
            foreach (int series in new[] { 7, 8 })
                for (int z = 0; z < 2; z++)
                {
                    // Six pixel values per slice, series * 100 + z * 10 + i: series 7 has 700 to
                    // 705 at z 0 and 710 to 715 at z 1.
                    var slice = DicomSeriesTests.Slice(z, Enumerable.Range(0, 6).Select(i => (ushort)(series * 100 + z * 10 + i)).ToArray());
                    // DICOM tag (0020,0011) is the series number, which splits the four files into
                    // two series.
                    slice[0x00200011] = ("IS", DicomSeriesTests.Text(series.ToString()));
                    // The slices' instance numbers, not their files' names, give their order.
                    slice[0x00200013] = ("IS", DicomSeriesTests.Text((2 - z).ToString()));
                    // The intercept is a decimal string, which scanners often write with a fraction.
                    slice[0x00281052] = ("DS", DicomSeriesTests.Text("-1024.0"));
                    // z 0 gets instance number 2 and z 1 gets 1, so z 1's slice comes first in the
                    // volume.
                    DicomSeriesTests.WriteDicom(Path.Combine(folder, $"s{series}-{z}.dcm"), slice);
                }

            // The first line answers the DICOM panel and the second answers the export panel.
            Host.In = new StringReader(Path.Combine(folder, "s7-0.dcm") + "\n" + copies + "\n");
            Host.Execute("click _file_toggle");
            Host.Execute("click _dicom_button");
            Host.Execute("tree _series_parent");
            // One entry is listed per series.
            Assert.Equal(2, _log.ToString().Split('\n').Count(l => l.Contains("SeriesEntryInstance")));
            Host.Execute("click _export_button");
            // Only series 7's two files are copied.
            Assert.Equal(new[] { "s7-0.dcm", "s7-1.dcm" }, Directory.GetFiles(copies).Select(Path.GetFileName).OrderBy(f => f));

            Diva.Volume.Volume volume = Open("click _select_button", "");

            // Read as 16-bit values: z 1's six pixels (710 to 715) come first, then z 0's (700,
            // 701, …). They are the stored values, not shifted by the -1024 intercept.
            Assert.Equal(new ushort[] { 710, 711, 712, 713, 714, 715, 700, 701 }, Enumerable.Range(0, 8).Select(i => BitConverter.ToUInt16(volume._volume_data._image_data, 2 * i)));
            Assert.Equal((3u, 2u, 0.75f, 2.5f), (volume._volume_data._width, volume._volume_data._height, volume._volume_data._voxel_size_x, volume._volume_data._voxel_size_z));
        }

        [Fact]
        public void AnExampleOpensWithItsVisualizationParameters()
        {
            Diva.Volume.Volume volume = Open("click _example_2", "");

            RenderVolume<Diva.Volume.Volume> render = Render(volume);
            // visualization_parameters.json: scale z 1.2, scale factor 1.2, 200 steps.
            Assert.Equal(render._scale_z_factor * 1.2f * 1.2f, render._parent.transform.localScale.z, 4);
            Assert.Equal(200, render._updaters[0].GetStepCount());
            // The example has four frames and is rendered with two buffers.
            Assert.Equal((4u, 2u), (volume._volume_data._number_of_frames, render._buffers));
            // All four 48 x 48 x 24 frames are loaded at 8 bits: 221184 bytes.
            Assert.Equal(4 * 48 * 48 * 24, volume._volume_data._image_data.Length);
            Assert.True(Listed("mitosis-chromosomes.tif"));
        }

        [Fact]
        public void AVolumeIsSelectedRotatedWithTheMouseAndDeleted()
        {
            string path = Stack();
            // Opening the same path twice gives two separate volumes.
            Diva.Volume.Volume first = Open("click _stack_button", path);
            Host.Execute("click _widget_button");
            Transform box = Render(first)._parent.transform;
            Quaternion before = box.rotation;
            // A drag of (40, 20) pixels starting at the screen centre.
            Host.Execute("mouse 960 540");
            Host.Execute("mouse button 0 down");
            Host.Execute("mouse 1000 560");
            Host.Execute("mouse button 0 up");
            // The box's forward axis must have moved by more than 0.01.
            Assert.True(Vector3.Distance(before * Vector3.forward, box.rotation * Vector3.forward) > 0.01f);

            Diva.Volume.Volume second = Open("click _stack_button", path);
            // Asked twice, the question is answered once.
            Host.Execute("click _delete");
            Host.Execute("click _delete");
            Host.Execute("click _no_ync_button");

            // The first volume is the one removed, and the second stays.
            Assert.Equal(new[] { second }, _main._volumes);
            // The survivor's id is 0 in its handle, in the scene's list and in its parent's
            // component. Render indexes by this id, so all three must agree.
            Assert.Equal(0, second._render_resource_handle._system_id);
            Assert.Same(second, _main._context_scene._render_volumes.Single()._external_id);
            Assert.Equal(0, Render(second)._parent.GetComponent<DivaRenderResourceHandle>()._system_id);
            _log.GetStringBuilder().Clear();
            Host.Execute("tree _volume_side_panel");
            // The log was cleared, so exactly one widget entry line shows that one entry remains.
            Assert.Single(_log.ToString().Split('\n'), l => l.Contains("VolumeWidget(Clone)"));
            // The remaining entry's controls act on its own volume: a right click hides its channel 2.
            Host.Execute("pointer _channel2 down");
            Host.Execute("pointer _channel2 up right");
            Assert.Equal(0, Render(second)._materials[0].GetFloat("_Channel2Opacity"));
        }

        [Fact]
        public void TheTopMenuSwitchesVRAndTheMasterHandAndClosesAfterSavingMetadata()
        {
            Diva.Volume.Volume volume = Open("click _stack_button", Stack()), example = Open("click _example_1", "");
            Host.Execute("click _vr_toggle");
            Host.Execute("click _enable_steamvr");
            // Switching VR on takes frames to complete before the status and indicator are
            // checked.
            Host.Execute("frames 3");
            Assert.True(Globals.IsVREnabled());
            var gui = Globals.yes_no_window.transform.parent.GetComponent<Diva.Interface.Desktop.DesktopGUIInstance>();
            Assert.True(gui._vr_indicator.activeSelf);
            Host.Execute("click _right_hand_master");
            Assert.Equal("Controller (left)", Globals._master_controller.name);
            // The controller toggle hides both hands' models, then shows them.
            Transform rig = _main._context_scene._steamvr_camera_rig_gameobject.transform;
            Host.Execute("click _toggle_controller");
            Assert.False(rig.Find("Controller (left)/Model").gameObject.activeSelf || rig.Find("Controller (right)/Model").gameObject.activeSelf);
            Host.Execute("click _toggle_controller");
            Assert.True(rig.Find("Controller (left)/Model").gameObject.activeSelf && rig.Find("Controller (right)/Model").gameObject.activeSelf);
            // In VR the file menu stays closed, its buttons out of reach; the bar's menus close.
            Host.Execute("click _file_toggle");
            Host.Execute("tree _stack_button");
            // The log shows the stack button could not be found among active objects.
            Assert.Contains("Error: no active object _stack_button", _log.ToString());
            Host.Execute("click _vr_toggle");
            Host.Execute("click _disable_steamvr");
            Host.Execute("frames 3");
            Assert.False(Globals.IsVREnabled() || gui._vr_indicator.activeSelf);
            Host.Execute("tree _enable_steamvr");
            // Once VR is off, the enable button can be found again.
            Assert.Contains("_enable_steamvr [", _log.ToString());

            Host.Execute("click _close_toggle");
            Host.Execute("click _close_confirm");
            Assert.False(Host.Execute("click _yes_ync_button"));
            // Metadata goes to data/Export/<name>/<md5>/: cells.tif is filed under cells, and
            // example 1 under neurons.
            Assert.True(File.Exists(Path.Combine(_folder, "data/Export/cells", volume._volume_data._md5, "visualization_parameters.json")));
            // One answer serves both volumes.
            Assert.True(File.Exists(Path.Combine(_folder, "data/Export/neurons", example._volume_data._md5, "visualization_parameters.json")));
        }
    }
}
