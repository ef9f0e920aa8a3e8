using UnityEngine;

namespace Diva.Scene.View.Clipper
{
    public class ToggleClippingKeyword : MonoBehaviour
    {
        public Diva.Scene.Volume.VolumeShaderUpdate[] _updaters;

        /// <summary>
        /// Ties the keyword to this object's active state. The null checks cover OnEnable running
        /// during AddComponent, before _updaters is assigned.
        /// </summary>
        void OnDisable()
        {
            if (_updaters != null)
            {
                for (int i = 0; i < _updaters.Length; i++)
                {
                    _updaters[i].DisableKeyword("CLIPPING_PLANE");
                }
            }
        }

        void OnEnable()
        {
            if (_updaters != null)
            {
                for (int i = 0; i < _updaters.Length; i++)
                {
                    _updaters[i].EnableKeyword("CLIPPING_PLANE");
                }
            }
        }
    }
}
