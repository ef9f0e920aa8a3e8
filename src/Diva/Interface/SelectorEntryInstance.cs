/*
 * One row for a single selector colour. It shows that colour's point count and share, and has five
 * action buttons. Each button invokes its own UintEventHandler with the row's colour index. The
 * owning panel sets the index through SetColorIndex and subscribes to the handlers.
 */
namespace Diva.Interface
{
    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class SelectorEntryInstance : MonoBehaviour
    {
        public Text _number;
        public Text _percentage;
        public RawImage _circle_image;
        public Button _save_mask_button;
        public Button _save_crop_button;
        public Button _save_erase_button;
        public Button _crop_button;
        public Button _erase_button;

        /// <summary>
        /// Stays 0 until SetColorIndex is called.
        /// </summary>
        private uint _color_index;

        /// <summary>
        /// These are public delegate fields, not events; the owning panel adds its handlers to
        /// them.
        /// </summary>
        public UintEventHandler OnSelectorSaveMask;
        public UintEventHandler OnSelectorSaveCrop;
        public UintEventHandler OnSelectorSaveErase;
        public UintEventHandler OnSelectorCrop;
        public UintEventHandler OnSelectorErase;

        private void Start()
        {
            // The lambdas read _color_index when a button is clicked, so a later SetColorIndex
            // takes effect without re-registering.
            _save_mask_button.onClick.AddListener(() => { OnSelectorSaveMask.Invoke(_color_index); });
            _save_crop_button.onClick.AddListener(() => { OnSelectorSaveCrop.Invoke(_color_index); });
            _save_erase_button.onClick.AddListener(() => { OnSelectorSaveErase.Invoke(_color_index); });
            _erase_button.onClick.AddListener(() => { OnSelectorErase.Invoke(_color_index); });
            _crop_button.onClick.AddListener(() => { OnSelectorCrop.Invoke(_color_index); });
        }

        public void SetColorIndex(uint color_index)
        {
            _color_index = color_index;
        }
    }
}
