// The SteamVR Input action set "diva" and its actions, as SteamVR Input generates them into the project.
namespace Valve.VR
{
    /// <summary>
    /// Each property is created once, when the set is constructed, from its action path,
    /// /actions/diva/in/ followed by the action name; the path has to name an action defined for
    /// the diva set for it to receive input.
    /// </summary>
    public class SteamVR_Input_ActionSet_diva
    {
        public SteamVR_Action_Boolean Grab { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/Grab");
        public SteamVR_Action_Boolean Grip { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/Grip");
        public SteamVR_Action_Boolean Menu { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/Menu");
        public SteamVR_Action_Boolean TrackPadTouch { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadTouch");
        /// <summary>
        /// The four directions of touch, and below of click, are separate boolean actions alongside
        /// the plain TrackPadTouch and TrackPadClick.
        /// </summary>
        public SteamVR_Action_Boolean TrackPadTouchNorth { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadTouchNorth");
        public SteamVR_Action_Boolean TrackPadTouchSouth { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadTouchSouth");
        public SteamVR_Action_Boolean TrackPadTouchEast { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadTouchEast");
        public SteamVR_Action_Boolean TrackPadTouchWest { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadTouchWest");
        public SteamVR_Action_Boolean TrackPadClick { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadClick");
        public SteamVR_Action_Boolean TrackPadClickNorth { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadClickNorth");
        public SteamVR_Action_Boolean TrackPadClickSouth { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadClickSouth");
        public SteamVR_Action_Boolean TrackPadClickEast { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadClickEast");
        public SteamVR_Action_Boolean TrackPadClickWest { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/TrackPadClickWest");
        /// <summary>
        /// Unlike the other actions of the set, a two-component value rather than a boolean.
        /// </summary>
        public SteamVR_Action_Vector2 TrackPadPosition { get; } = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/diva/in/TrackPadPosition");
        public SteamVR_Action_Boolean HeadsetOnHead { get; } = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/diva/in/HeadsetOnHead");
    }

    public static class SteamVR_Actions
    {
        /// <summary>
        /// The pose action is held on the static class itself, not inside the diva set object.
        /// </summary>
        public static SteamVR_Action_Pose diva_Pose { get; } = SteamVR_Action.Create<SteamVR_Action_Pose>("/actions/diva/in/Pose");
        /// <summary>
        /// Created once at type initialization, so every caller shares the same action objects.
        /// </summary>
        public static SteamVR_Input_ActionSet_diva diva { get; } = new SteamVR_Input_ActionSet_diva();
    }
}
