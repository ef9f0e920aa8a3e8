/*
 * One row of the tagger panel, showing a colour's point count and share. Its save-mask button
 * invokes OnTaggerSaveMask with _color_index, which the panel assigns directly.
 */
namespace Diva.Interface
{
    using UnityEngine;
    using UnityEngine.UI;

    using Diva.Events;

    public class TagEntryInstance : MonoBehaviour
    {
        public Text _number;
        public Text _percentage;
        public RawImage _circle_image;
        public Button _save_mask_button;

        public uint _color_index;

        public UintEventHandler OnTaggerSaveMask;

        private void Start()
        {
            // _color_index is read when the button is clicked, so a later assignment applies
            // without re-registering.
            _save_mask_button.onClick.AddListener(() => { OnTaggerSaveMask.Invoke(_color_index); });
        }
    }
}
