using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.View.Projections
{
    /// <summary>
    /// The camera overlay that shows the projected image; ProjectionsInstance sets its material.
    /// </summary>
    public class ProjectionOverlayInstance : MonoBehaviour
    {
        public RawImage _projection;
    }
}
