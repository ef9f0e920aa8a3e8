/*
 * Each time the component is enabled, _material flashes toward white and back. _timer climbs at 6
 * per second, so the rise takes about 1/6 s; it then falls at 1 per second back to the color
 * captured on enable, and the component disables itself.
 */
using UnityEngine;

namespace Diva.Scene
{
	public class FlashMaterial : MonoBehaviour
	{
		public Material _material;
		private bool _rise = false;
		private float _timer = 0f;
		private Color _original_color, _flash_color;

		void OnEnable()
		{
			_rise = true;
			_timer = 0f;
			_original_color = _material.GetColor("_Color");
		}

		void Update()
		{
			if (_rise)
			{
				_timer += 6f * Time.deltaTime;
				_flash_color = Color.Lerp(_original_color, Color.white, _timer);
				if (_timer >= 1f)
				{
					_rise = false;
				}
			}
			else
			{
				_timer -= Time.deltaTime;
				_flash_color = Color.Lerp(Color.white, _original_color, 1f - _timer);
				if (_timer <= 0f)
				{
					enabled = false;
				}
			}
			_material.SetColor(Constants.SHADER_ID_COLOR, _flash_color);
		}
	}
}
