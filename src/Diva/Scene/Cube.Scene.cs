using UnityEngine;

namespace Diva.Scene
{
    #region Enums

    /// <summary>
    /// Third dimension is Z (screen is X and Y)
    /// </summary>
    public enum BoxCorner
    {
        None = -1,
        /// <summary>
        /// A back corner is the matching front corner plus 4, e.g. BackBottomLeft 6 =
        /// FrontBottomLeft 2 + 4.
        /// </summary>
        FrontBottomLeft = 2,
        FrontBottomRight = 3,

        FrontTopRight = 0,
        FrontTopLeft = 1,

        BackBottomLeft = 6,
        BackBottomRight = 7,

        BackTopRight = 4,
        BackTopLeft = 5,
    }

    public enum BoxFace
    {
        /// <summary>
        /// There is no zero member, so default(BoxFace) names no face.
        /// </summary>
        Top = 1,
        Bottom = 2,

        Front = 3,
        Back = 4,

        Right = 5,
        Left = 6,
    }
    #endregion
}
