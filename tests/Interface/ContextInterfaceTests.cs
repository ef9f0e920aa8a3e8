using System.Collections.Generic;
using System.IO;
using Diva;
using Diva.Interface;
using Diva.Scene;
using Player;
using UnityEngine;
using Xunit;
using Volume = Diva.Volume.Volume;

namespace Tests.Interface
{
    public class ContextInterfaceTests
    {
        class Shell : MonoBehaviour { }

        // The desktop GUI as the start builds it, with a volume's entry: its icons and panels.
        static ContextInterface<Volume> Start(StringWriter output, params Volume[] volumes)
        {
            PlayerHost.Boot(typeof(Shell));
            Host.Out = output;
            Globals._camera = Camera.main;
            new IconCache();
            var context_interface = new ContextInterface<Volume>();
            foreach (Volume volume in volumes)
            {
                context_interface.AddVolume(volume, "neurons.tif", 2);
                foreach (var widget in IconCache._active_widgets)
                {
                    context_interface.AddWidgetIcon(volume, widget.Key, widget.Value, new GameObject(widget.Key + " target"), null);
                    context_interface.InitializeWidgetPanel(volume, widget.Key);
                }
            }
            Host.Frame();
            return context_interface;
        }

        [Fact]
        public void AVolumeEntryRelaysItsControlsWithItsVolume()
        {
            var output = new StringWriter();
            var volume = new Volume();
            ContextInterface<Volume> context_interface = Start(output, volume);
            var seen = new List<string>();
            context_interface.OnVolumeSelection += (v, selected) => seen.Add((v == volume) + " selection " + selected);
            context_interface.OnVolumeChannelSelection += (v, channel) => seen.Add((v == volume) + " channel " + channel);
            context_interface.OnVolumeChannelToggle += (v, channel) => seen.Add((v == volume) + " toggle " + channel);
            context_interface.OnXScaleChange += (v, value) => seen.Add((v == volume) + " x scale " + value);
            context_interface.OnJSONSave += (v, type) => seen.Add((v == volume) + " save " + type);

            Host.Execute("tree _volume_side_panel");
            Assert.Contains("_filename_text [RectTransform, Text text=\" neurons.tif\"", output.ToString());

            Host.Execute("click _widget_button");
            Host.Execute("pointer _channel1 up");
            Host.Execute("pointer _channel2 up right");
            Host.Execute("click _visualization_parameters");
            Host.Execute("set _x_scale_slider 2");
            Host.Execute("click _vr_annotations_toggle");
            Host.Execute("pointer Counter click");
            Host.Execute("click _save_annotation");

            // A left click selects the channel, and the transfer function panel that it opens
            // reports its channel again.
            Assert.Equal(new[] { "True selection True", "True channel 0", "True channel 0", "True toggle 1", "True x scale 2", "True save Counter" }, seen);
            Assert.DoesNotContain("Exception", output.ToString());
        }

        [Fact]
        public void DeleteVolumeRemovesOnlyItsEntry()
        {
            var output = new StringWriter();
            Volume first = new Volume(), second = new Volume();
            ContextInterface<Volume> context_interface = Start(output, first, second);
            var selected = new List<Volume>();
            context_interface.OnVolumeChannelSelection += (v, channel) => selected.Add(v);

            context_interface.DeleteVolume(first);
            Host.Frame();
            Host.Execute("pointer _channel1 up");

            Assert.NotEmpty(selected);
            Assert.All(selected, volume => Assert.Same(second, volume));
            Host.Execute("tree _volume_side_panel");
            Assert.Single(output.ToString().Split('\n'), line => line.Contains("VolumeWidget(Clone)"));
        }

        [Fact]
        public void TheStackButtonOpensTheAnsweredFiles()
        {
            var output = new StringWriter();
            ContextInterface<Volume> context_interface = Start(output);
            var opened = new List<string[]>();
            context_interface.OnStackOpen += (paths, json) => opened.Add(paths);
            Host.In = new StringReader("/data/a.tif\n\n");

            Host.Execute("click _file_toggle");
            Host.Execute("click _stack_button");
            // An empty answer cancels the panel: nothing opens.
            Host.Execute("click _stack_button");

            Assert.Contains("Open TIFF Stack", output.ToString());
            Assert.Equal(new[] { new[] { "/data/a.tif" } }, opened);
        }
    }
}
