/*
 * Declares two enums; an unset VolumeLoadingStatus is Error (0), not Idle, and ImageOrientation's
 * None is 0.
 */
using UnityEngine;
using LibTiff;
using Diva.Utilities;

namespace Diva.Volume
{
    public enum ImageOrientation : uint
    {
        None,
        PositiveX,
        NegativeX,
        PositiveY,
        NegativeY,
        PositiveZ,
        NegativeZ
    }

    public enum VolumeLoadingStatus
    {
        Error,
        Idle,
        InProgress,
        Finished,
    }
}
