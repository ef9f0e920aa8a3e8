using System;
using System.IO;
using System.Linq;
using Diva;
using Diva.Export;
using Diva.Interface;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The channel transfer functions of the first example (two channels), edited in the channel's panel as the Player
    // plays it. The panel's plots lie on the screen at x -330 to 182 (256 iso values over 512), the emission strip at y
    // 100 to 130, the absorption plot at y -120 to 80 (opacity 0 to 1).
    public class TransferFunctionJobs : IDisposable
    {
        readonly string _folder = Directory.CreateTempSubdirectory("tf-").FullName;
        readonly Main _main;
        Diva.Volume.Volume _volume;

        public TransferFunctionJobs()
        {
            Environment.SetEnvironmentVariable("DIVA_PERSISTENT_DATA_PATH", Path.Combine(_folder, "data"));
            Host.Out = new StringWriter();
            _main = PlayerHost.Boot(typeof(Main)).GetComponent<Main>();
            Host.Execute("click _file_toggle");
            Host.Execute("click _examples_button");
            Host.Execute("click _example_1");
            for (int i = 0; i < 600 && (_main._volumes.Count == 0 || _main._volumes[0]._volume_data._normalized_log_histograms == null); i++)
                Host.Execute("wait 0.01");
            _volume = _main._volumes.Single();
            Host.Execute("pointer _channel1 down");
            Host.Execute("pointer _channel1 up");
            Host.Execute("frames 2");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DIVA_PERSISTENT_DATA_PATH", null);
            Directory.Delete(_folder, true);
        }

        Material Material(int volume = 0) => _main._context_scene._render_volumes[volume]._materials[0];

        static Color[] Pixels(Texture texture) => Enumerable.Range(0, texture.width * texture.height).Select(i => ((Texture2D)texture).GetPixel(i % texture.width, i / texture.width)).ToArray();

        Color[] Table(int volume = 0) => Pixels(Material(volume).GetTexture("_TransferTex1"));

        // Runs the lines, then checks that the first channel's colour table has changed.
        void Changes(params string[] lines)
        {
            Color[] before = Table();
            foreach (string line in lines)
                Host.Execute(line);
            Assert.NotEqual(before, Table());
        }

        // The pointer leaves the panel: the end of the edition saves the transfer functions.
        TransferFunction1D Saved()
        {
            Host.Execute("pointer _transfer_function_panel_instance exit");
            string path = Path.Combine(_folder, "data/Export/neurons", _volume._volume_data._md5, "transfer_function.json");
            return JsonUtility.FromJson<TransferFunction1DArray>(File.ReadAllText(path))._transfer_function_1d[0];
        }

        static int[] IsoValues(TransferFunction1D saved) => saved._emission_points.Select(p => p._iso_value).ToArray();

        [Fact]
        public void PointsAColourAColormapAndACurveChangeTheColourTableAndTheNextOpeningTakesTheSavedOne()
        {
            Transform gui = Globals.yes_no_cancel_window.transform;
            while (gui.parent != null)
                gui = gui.parent;
            Assert.Contains(Color.white, Pixels(gui.GetComponentsInChildren<TransferFunctionPanelInstance>(true).Single()._histogram_image.texture));

            // A click adds a point in the middle of the strip (iso 128), selected and coloured (the picker's middle), moved
            // to iso 165; the point at 40 goes.
            Changes("pointer _emission_image click", "pointer EmissionPoint(Clone)[2] down", "pointer _color_display click");
            Changes("mouse 0 115", "pointer EmissionPoint(Clone)[2] drag");
            Changes("pointer EmissionPoint(Clone)[1] click right");
            TransferFunction1D saved = Saved();
            Assert.Equal(new[] { 0, 165, 256 }, IsoValues(saved));
            Assert.True(saved._emission_points[1]._b > 0.9f && saved._emission_points[1]._r < 0.1f);

            // Red hot: six colours from iso 0 to 256. An absorption point at iso 128 puts the one at 256 in the fourth slot.
            Changes("pointer _colormap_8_go click");
            Host.Execute("pointer _absorption_image click");
            saved = Saved();
            Assert.Equal(new[] { 0, 41, 82, 123, 164, 256 }, IsoValues(saved));
            Assert.Equal((Color.yellow.r, Color.yellow.g, Color.yellow.b), (saved._emission_points[3]._r, saved._emission_points[3]._g, saved._emission_points[3]._b));
            Assert.Equal((1f, 1f, 1f), (saved._emission_points[5]._r, saved._emission_points[5]._g, saved._emission_points[5]._b));

            // The same file opened again takes the saved transfer functions.
            Host.In = new StringReader(Path.Combine(Application.streamingAssetsPath, "Examples/confocal/neurons.tif") + "\n");
            Host.Execute("click _stack_button");
            for (int i = 0; i < 600 && _main._volumes.Count == 1; i++)
                Host.Execute("wait 0.01");
            Assert.Equal(Table(), Table(1));

            // The curve is the panel's: it is not saved. Under the GMM curve, the reopened points keep their widths.
            Changes("click _gmm_curve");
            Host.Execute("pointer VolumeWidget(Clone)[1]/_channels/_channel1 down");
            Host.Execute("pointer VolumeWidget(Clone)[1]/_channels/_channel1 up");
            Host.Execute("click _gmm_curve[1]");
            Assert.Equal(Table(), Table(1));
        }

        [Fact]
        public void TheLockMovesAndRecoloursTheEmissionPointsAndARightClickHidesAChannel()
        {
            Host.Execute("pointer _colormap_8_go click");
            Host.Execute("click _gmm_curve");
            // Two wheel notches over the point at 256 widen its gaussian twice.
            Host.Execute("pointer AbsorptionPoint(Clone)[2] enter");
            Changes("axis Mouse ScrollWheel 0.1");
            Changes("axis Mouse ScrollWheel 0.1");
            Host.Execute("click _lock_toggle");
            // The absorption point at iso 30 goes to 60 at opacity 0.5: the points at 41, 82 and 123, nearest to it,
            // follow.
            Changes("mouse -210 -20", "pointer AbsorptionPoint(Clone)[1] drag");
            Assert.Equal(new[] { 0, 71, 112, 153, 164, 256 }, IsoValues(Saved()));
            // The settings sample the right half of the strip, from its middle: the first point is no longer black.
            Changes("pointer _lock_toggle click right", "set _lock_settings/_left_slider 0.5", "click _exit_toggle");
            Assert.True(Saved()._emission_points[0]._r > 0.5f);
            // With the lock off, closing its settings shows the six points again.
            Host.Execute("click _lock_toggle");
            Host.Execute("pointer _lock_toggle click right");
            Host.Execute("click _exit_toggle");
            Host.Out = new StringWriter();
            Host.Execute("tree _emission_image");
            Assert.Equal(7, Host.Out.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);

            Host.Execute("pointer _channel2 down");
            Host.Execute("pointer _channel2 up right");
            Assert.Equal(0, Material().GetFloat("_Channel2Opacity"));
            Host.Execute("pointer _channel2 down");
            Host.Execute("pointer _channel2 up right");
            Assert.Equal(0.8f, Material().GetFloat("_Channel2Opacity"));
        }
    }
}
