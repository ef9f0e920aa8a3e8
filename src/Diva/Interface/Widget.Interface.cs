/*
 * Declares two enums numbered by position: WidgetMenu with five members and WidgetType with
 * thirty-four. Neither sets explicit values, so inserting a member renumbers every later one.
 */
using Diva.Scene;
using Diva.Scene.Interact.Selector;
using Diva.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Diva.Communication;
using Microsoft.Win32.SafeHandles;
using Diva.Events;
using Valve.VR;
using Color = UnityEngine.Color;

namespace Diva.Interface
{
    #region Describe the type and number of widgets for each menu

    public enum WidgetMenu
    {
        Information,
        Volume,
        View,
        VRAnnotations,
        Advanced,
    }

    /// <summary>
    /// Channel1 to Channel4 are consecutive (17 to 20), so (int)Channel1 + 2 gives Channel3 (19);
    /// values differ from ControllerState, where Ruler is 1 rather than 4.
    /// </summary>
    public enum WidgetType
    {
        Information,
        Spline,
        Cropper,
        Tagger,
        Ruler,
        Counter,
        BasicClipper,
        Clipper,
        Flashlight,
        Projections,
        Sampler,
        BasicSampler,
        Player,
        Grids,
        DesktopClipper,
        Selector,
        Scaler,
        Channel1,
        Channel2,
        Channel3,
        Channel4,
        TransferFunction2F,
        Profiler,
        ScreenCapture,
        Reset,
        Annotations,
        VoxelLearning,
        PointCloudTrajectory,
        Viewer2D,
        Filters,
        Parameters,
        Summary,
        OrientationLabel,
        Volumetry
    }

    #endregion
}
