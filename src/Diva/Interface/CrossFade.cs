/*
 * Fades any RawImage, Image and Text on this object in when it is enabled and out when it is
 * disabled, over _cross_fade_time seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class CrossFade : MonoBehaviour
	{
		public float _cross_fade_time = 0.25f;

		private RawImage _raw_image = null;
		private Image _image = null;
		private Text _text = null;

		private void Start()
		{
			// The references are cached in Start, which runs after the first OnEnable, so the very
			// first enable does not fade anything in.
			_raw_image = GetComponent<RawImage>();
			_image = GetComponent<Image>();
			_text = GetComponent<Text>();
		}

		private void OnDisable()
		{
			if(_raw_image != null)
			{
				_raw_image.CrossFadeAlpha(0f, _cross_fade_time, false);
			}
			if(_image != null)
			{
				_image.CrossFadeAlpha(0f, _cross_fade_time, false);
			}
			if(_text != null)
			{
				_text.CrossFadeAlpha(0f, _cross_fade_time, false);
			}
		}

		private void OnEnable()
		{
			if(_image != null)
			{
				_image.CrossFadeAlpha(1f, _cross_fade_time, false);
			}
			if(_raw_image != null)
			{
				_raw_image.CrossFadeAlpha(1f, _cross_fade_time, false);
			}
			if(_text != null)
			{
				_text.CrossFadeAlpha(1f, _cross_fade_time, false);
			}
		}
	}
}
