using Diva.Scene.Volume;
using UnityEngine;

namespace Diva.Scene.View.DesktopClipper
{
    /// <summary>
    /// Ties the DESKTOP_CLIPPING_PLANE keyword to the active state of the desktop clipper's root.
    /// The null checks cover OnEnable running during AddComponent, before _updaters is assigned.
    /// </summary>
    public class DesktopClipperEnableDisable : MonoBehaviour
    {
        public VolumeShaderUpdate[] _updaters;

        void OnEnable()
        {
            if (_updaters != null)
            {
                for (int i = 0; i < _updaters.Length; i++)
                {
                    _updaters[i].EnableKeyword("DESKTOP_CLIPPING_PLANE");
                }
            }
        }

        void OnDisable()
        {
            if (_updaters != null)
            {
                for (int i = 0; i < _updaters.Length; i++)
                {
                    _updaters[i].DisableKeyword("DESKTOP_CLIPPING_PLANE");
                }
            }
        }
    }
}
