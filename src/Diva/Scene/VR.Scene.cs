using UnityEngine;
using Valve.VR;

namespace Diva.Scene
{
    #region Enums
    /// <summary>
    /// Represents ones of the Trackpad positions
    /// </summary>
    public enum TrackpadPosition : uint
    {
        /// <summary>
        /// Centre is zero and is therefore the default position.
        /// </summary>
        Centre,
        North,
        South,
        East,
        West
    }

    /// <summary>
    /// Represents the name of the known VR headsets
    /// </summary>
    public enum VRHeadsetName
    {
        /// <summary>
        /// Unknown is zero, the value any unset field holds.
        /// </summary>
        Unknown,
        HTCVive,
        HTCVivePro,
        HTCViveProEye,
        OculusRift,
        OculusQuest
    }
    #endregion
}
