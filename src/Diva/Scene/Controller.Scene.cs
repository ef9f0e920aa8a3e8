/*
 * Declares two uint enums numbered from 0 by position; ControllerState's Default is 0, so an unset
 * state reads as Default, and StateEventHandler receives a ControllerState.
 */
namespace Diva.Scene
{
    #region Enums

    public enum ControllerIcon : uint
    {
        East,
        West,
        North,
        South,
        State,
        Hand,
        Menu,
        Grip
    }

    public enum ControllerState : uint
    {
        Default,
        Ruler,
        Spline,
        BasicClipper,
        Clipper,
        Flashlight,
        Counter,
        Cropper,
        Projections,
        Tagger,
        Player,
        BasicSampler,
        Sampler,
        Selector,
        Scaler,
        Volumetry,
        TrajectorySelector
    }

    #endregion
}
