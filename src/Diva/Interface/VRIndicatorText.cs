/*
 * Makes a label pulse forever. Every 1.5 seconds it alternates between fading out to white and
 * fading in to the avatar violet, with each fade lasting one second.
 */
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Diva.Interface
{
	public class VRIndicatorText : MonoBehaviour
	{
		public Text _text;
		private const float _flash_time = 1f;
		private bool _fade_in = false;

		private void Start()
		{
			// The first call runs immediately, and because _fade_in starts false, that first call
			// fades the text out.
			InvokeRepeating(nameof(FlashText), 0, 1.5f);
		}

		private void FlashText()
		{
			if (_fade_in)
			{
				_text.CrossFadeAlpha(1f, _flash_time, true);
				_text.CrossFadeColor(Constants.AVATAR_VIOLET, _flash_time, true, true);
				_fade_in = false;
			}
			else
			{
				_text.CrossFadeColor(Color.white, _flash_time, true, true);
				_text.CrossFadeAlpha(0f, _flash_time, true);
				_fade_in = true;
			}
		}
	}
}
