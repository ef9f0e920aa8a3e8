/*
 * Holds one volume's interaction state: an enabled flag per tool plus references to its tagger,
 * cropper and selector components. These components are torn down together with this component.
 */
using UnityEngine;
using Diva.Volume;
using Diva.Scene.Interact.Selector;
using Diva.Scene.Interact.Cropper;
using Diva.Scene.Interact.Tagger;

namespace Diva.Scene.Interact
{
    public class InteractInstance : MonoBehaviour
    {
        public bool _interact_button_enabled;

        [Header("Tagger Specific")]
        public bool _tagger_enabled;
        public TaggerInstance _tagger_instance;

        [Header("Cropper Specific")]
        public bool _cropper_enabled;
        public CropperInstance _cropper_instance;

        [Header("Selector Specific")]
        public bool _selector_enabled;
        public SelectorInstance _selector_instance;

        /// <summary>
        /// Destroying the interact object therefore also destroys the three tool components it
        /// references.
        /// </summary>
        private void OnDestroy()
        {
            Object.Destroy(_tagger_instance);
            Object.Destroy(_cropper_instance);
            Object.Destroy(_selector_instance);
        }
    }
}
