/*
 * Ties a shader keyword to whether this component is active: OnEnable switches the keyword on in
 * each updater, OnDisable switches it off, and a null updater array does nothing.
 * ClipperInstance.Setup adds it to the clipper root, so hiding that root turns clipping off.
 */
using UnityEngine;

namespace Diva.Scene.View.Clipper
{
    public class ToggleClippingKeyword : MonoBehaviour
    {
        public Diva.Scene.Volume.VolumeShaderUpdate[] _updaters;
        /// <summary>
        /// Subclasses can override this to drive a different keyword with the same behaviour.
        /// </summary>
        protected virtual string Keyword => "CLIPPING_PLANE";

        void OnDisable()
        {
            if (_updaters != null)
            {
                for (int i = 0; i < _updaters.Length; i++)
                {
                    _updaters[i].DisableKeyword(Keyword);
                }
            }
        }

        void OnEnable()
        {
            if (_updaters != null)
            {
                for (int i = 0; i < _updaters.Length; i++)
                {
                    _updaters[i].EnableKeyword(Keyword);
                }
            }
        }
    }
}
