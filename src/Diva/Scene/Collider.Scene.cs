/*
 * Declares CollisionSource, a uint enum where None is 0 and so is the default value.
 */
using Valve.VR;
using UnityEngine;

namespace Diva.Scene
{
    #region Enums

    public enum CollisionSource : uint
    {
        None,
        Controller,
        Laser
    }

    #endregion
}
