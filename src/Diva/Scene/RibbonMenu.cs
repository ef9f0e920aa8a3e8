/*
 * Horizontal strip of up to 8 icon buttons built at runtime, one of them chosen by a controller
 * axis. AddButton creates each icon as a RawImage under _button_parent and resizes both that
 * parent and _background to fit. SetAxis maps the axis x value to a button and recolours the old
 * and new choice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene {
    public class RibbonMenu: MonoBehaviour {
        public RectTransform _parent;
        public RectTransform _button_parent;
        public RectTransform _background;

        private const uint _MAX_NUMBER_OF_BUTTONS = 8;
        private const float _BUTTON_WIDTH = 0.055f;
        private const float _BUTTON_SPACING = 0.005f;

        /// <summary>
        /// Arrays are sized to the maximum; slots at or above _number_of_buttons stay empty.
        /// </summary>
        private GameObject[] _button_go = new GameObject[_MAX_NUMBER_OF_BUTTONS];
        private RawImage[] _button_images = new RawImage[_MAX_NUMBER_OF_BUTTONS];
        private uint _number_of_buttons;
        /// <summary>
        /// -1 means no button has been chosen yet.
        /// </summary>
        private int _current_button = -1;

        public void Enable() {
            gameObject.SetActive(true);
        }

        public void Disable() {
            gameObject.SetActive(false);
        }

        public void AddButton(Texture icon) {
            // Buttons past the eighth are dropped without notice.
            if (_number_of_buttons >= _MAX_NUMBER_OF_BUTTONS) {
                return;
            }

            uint new_num_buttons = _number_of_buttons + 1;

            GameObject button_go = new GameObject();
            button_go.name = "Button " + _number_of_buttons;
            RectTransform button_rect_transform = button_go.AddComponent(typeof(RectTransform)) as RectTransform;
            // Width = n·0.055 + (n−1)·0.005, so 3 buttons give 0.165 + 0.010 = 0.175; the height
            // is one button width.
            uint num_spaces = (new_num_buttons <= 1) ? 0 : new_num_buttons - 1;
            _button_parent.sizeDelta = new Vector2(new_num_buttons * _BUTTON_WIDTH + num_spaces * _BUTTON_SPACING, _BUTTON_WIDTH);
            _background.sizeDelta = new Vector2(new_num_buttons * _BUTTON_WIDTH + num_spaces * _BUTTON_SPACING, _BUTTON_WIDTH);
            button_rect_transform.SetParent(_button_parent, false);
            RawImage button_image = button_go.AddComponent(typeof(RawImage)) as RawImage;
            button_image.texture = icon;

            _button_go[_number_of_buttons] = button_go;
            _button_images[_number_of_buttons] = button_image;
            _number_of_buttons = new_num_buttons;
        }

        public bool HasCapacity(uint count) {
            // AddButton keeps _number_of_buttons at or below the maximum, so this unsigned
            // subtraction can't wrap.
            return _MAX_NUMBER_OF_BUTTONS - _number_of_buttons >= count;
        }

        public int HighlightButton(uint index) {
            if (index >= _number_of_buttons) {
                return -1;
            }

            _button_images[index].color = Color.blue;
            return 0;
        }

        public void SetAxis(Vector2 axis) {
            if (_number_of_buttons == 0) {
                return;
            }
            // Splits [-1, 1] into n equal bins: with 4 buttons, x = 0.2 gives floor(1.2·4/2) = 2,
            // and x = 1 gives 4, clamped to 3.
            int new_button_index = Mathf.Clamp(Mathf.FloorToInt((axis.x + 1) * _number_of_buttons / 2), 0, (int)_number_of_buttons - 1);
            // Colours change only when the bin changes, and the previous button goes back to
            // white.
            if (new_button_index != _current_button) {
                if (_current_button >= 0) {
                    _button_images[_current_button].color = Color.white;
                }

                _button_images[new_button_index].color = Color.yellow;
                _current_button = new_button_index;
            }
        }

        public int GetCurrentButtonIndex() {
            return _current_button;
        }
    }
}
