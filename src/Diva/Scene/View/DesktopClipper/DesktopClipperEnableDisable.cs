using Diva.Scene.View.Clipper;

namespace Diva.Scene.View.DesktopClipper
{
    /// <summary>
    /// Ties the DESKTOP_CLIPPING_PLANE keyword to the active state of the desktop clipper's root.
    /// </summary>
    public class DesktopClipperEnableDisable : ToggleClippingKeyword
    {
        protected override string Keyword => "DESKTOP_CLIPPING_PLANE";
    }
}
