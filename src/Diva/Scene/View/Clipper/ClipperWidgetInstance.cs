/*
 * Holds UI toggles for three clipping planes and a freeze switch; it has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene.View.Clipper
{
    public class ClipperWidgetInstance : MonoBehaviour
    {
        public Toggle _plane_0;
        public Toggle _plane_1;
        public Toggle _plane_2;
        public Toggle _freeze;
    }
}
