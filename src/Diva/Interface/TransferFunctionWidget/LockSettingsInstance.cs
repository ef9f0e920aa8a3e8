using UnityEngine;
using UnityEngine.UI;
using Diva.Utilities;

namespace Diva.Interface.TransferFunctionWidget
{
    /// <summary>
    /// Settings of the lock: two sliders that bound the stretch of the colour strip that the lock
    /// samples, the lines where it samples, and a toggle that closes the settings.
    /// </summary>
    public class LockSettingsInstance : MonoBehaviour
    {
        public Slider _right_slider;
        public Slider _left_slider;
        public Toggle _exit_toggle;
        public RawImage _sampling_image;

        private Texture2D _sampling_texture;

        public void Initialize()
        {
            _sampling_texture = new Texture2D(Constants.TRANSFER_FUNCTION_WIDTH, 1);
            _sampling_texture.wrapMode = TextureWrapMode.Clamp;
            _sampling_image.texture = _sampling_texture;
        }

        /// <summary>
        /// The slider that moved pushes the other one, so left never passes right. The caller reports
        /// both values after.
        /// </summary>
        public void InterconnectLockSliders(bool is_right)
        {
            if (_left_slider.value > _right_slider.value)
            {
                if (is_right)
                {
                    _left_slider.SetValueWithoutNotify(_right_slider.value);
                }
                else
                {
                    _right_slider.SetValueWithoutNotify(_left_slider.value);
                }
            }
        }

        /// <summary>
        /// Needs one colour per strip pixel.
        /// </summary>
        public void EditSampling(ColorArray lock_sampling_lines)
        {
            _sampling_texture.SetPixels(lock_sampling_lines.colors);
            _sampling_texture.Apply();
        }
    }
}
