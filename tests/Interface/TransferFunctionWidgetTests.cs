using System.Collections.Generic;
using System.IO;
using System.Linq;
using Diva.Interface;
using Diva.Utilities;
using UnityEngine;
using Xunit;
using static System.FormattableString;

namespace Tests.Interface
{
    // The channel transfer function panel under a screen canvas: the pointer on its points and plots makes the
    // panel raise its edits (channel, point, values in transfer function units).
    public class TransferFunctionWidgetTests
    {
        readonly List<string> _events = new List<string>();

        static T Open<T>(string prefab) where T : AnnotationPanel
        {
            Host.Reset();
            Host.Out = new StringWriter();
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var panel = ((GameObject)Object.Instantiate(Resources.Load(prefab, typeof(GameObject)))).GetComponent<T>();
            panel.transform.SetParent(canvas.transform, false);
            panel.Initialize();
            return panel;
        }

        // The mouse goes to (x, y) of the plot, then the object gets the pointer event.
        static void Pointer(string name, Component plot, float x, float y, string evt)
        {
            Vector3 screen = plot.transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(x, y));
            Host.Execute(Invariant($"mouse {screen.x} {screen.y}"));
            if (evt != null) Host.Execute("pointer " + name + " " + evt);
        }

        [Fact]
        public void PointsAndPlotsOfAChannelPanelRaiseItsEdits()
        {
            var panel = Open<TransferFunctionPanelInstance>("Diva/Interface/TransferFunction/TransferFunctionPanel");
            panel.OnTransferFunctionEmissionPointChange += (c, p, x, t) => _events.Add($"move {c} {p} {x}");
            panel.OnTransferFunctionEmissionPointDeletion += (c, p) => _events.Add($"delete {c} {p}");
            panel.OnTransferFunctionEmissionPointAddition += (c, color, x, t) => _events.Add(Invariant($"add {c} {x} {color.r:0.##}"));
            panel.OnTransferFunctionAbsorptionPointChange += (c, p, y, x) => _events.Add(Invariant($"opacity {c} {p} {y} {x}"));
            panel.OnTransferFunctionAbsorptionPointAddition += (c, y, x) => _events.Add(Invariant($"add opacity {c} {y} {x}"));
            panel.OnTransferFunctionAbsorptionPointParameterChange += (c, p, d, left) => _events.Add(Invariant($"scroll {c} {p} {d} {left}"));
            panel.OnTransferFunctionLockInitialization += (c, on) => _events.Add($"lock {c} {on}");
            panel.OnTransferFunctionLockSamplingChange += (c, tex, right, left) => _events.Add(Invariant($"sampling {c} {left} {right}"));
            var strip = new ColorArray { colors = Enumerable.Range(0, 256).Select(i => new Color(i / 255f, 0, 0, 0.2f)).ToArray() };
            panel.EditTransferFunction(2, 3, new[] { new TransferControlPoint(Color.black, 0), new TransferControlPoint(Color.red, 128), new TransferControlPoint(Color.white, 256) },
                3, new[] { new TransferControlPoint(0f, 0, 0, 0), new TransferControlPoint(0.5f, 128, 10, 10), new TransferControlPoint(1f, 256, 0, 0) },
                strip, new float[256], 0.5f);
            Host.Frame();
            panel._emission_points[0].name = "emission0";
            panel._emission_points[1].name = "emission1";
            panel._absorption_points[1].name = "absorption1";

            // The emission strip is 512 wide for 256 values; an inner point slides up to its neighbours, the ends stay.
            Pointer("emission1", panel._emission_image, 384, 0, "drag");
            Pointer("emission1", panel._emission_image, 700, 0, "drag");
            Pointer("emission0", panel._emission_image, 300, 0, "drag");
            Host.Execute("pointer emission1 click right");
            Host.Execute("pointer emission0 click right");
            // A click on the strip's middle adds a point with the strip's colour there.
            Host.Execute("pointer _emission_image click");
            // The absorption plot is 512 by 200: heights are opacities up to 1.
            Pointer("absorption1", panel._absorption_image, 128, 300, "drag");
            Host.Execute("pointer _absorption_image click");
            Host.Execute("pointer absorption1 enter");
            Pointer(null, panel._absorption_image, 100, 200, null);
            Host.Execute("axis \"Mouse ScrollWheel\" 0.1");
            Assert.Equal(new[] { "move 2 1 192", "move 2 1 256", "delete 2 1", "add 2 128 0.5", "opacity 2 1 1 64",
                "add opacity 2 0.5 128", "scroll 2 1 0.1 True" }, _events);

            // The lock: a click turns it on, a right click opens its settings, where left never passes right.
            _events.Clear();
            Host.Execute("pointer _lock_toggle click");
            Host.Execute("pointer _lock_toggle click right");
            Host.Execute("set _lock_settings/_left_slider 0.8");
            Host.Execute("set _lock_settings/_right_slider 0.5");
            Assert.Equal(new[] { "lock 2 True", "sampling 2 0 1", "sampling 2 0.8 1", "sampling 2 0.5 0.5" }, _events);
        }
    }
}
