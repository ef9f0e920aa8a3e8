using UnityEngine;

namespace Diva.Scene.View.DesktopClipper
{
/// <summary>
/// Axis fixed in orthographic mode
/// </summary>
public enum FixedAxis : uint
{
    /// <summary>
    /// X is zero and is therefore the axis of an unset field.
    /// </summary>
    X,
    Y,
    Z
}
}
