/*
 * Builds a 300×300 hue-by-lightness texture at full saturation and shows it as the colour field.
 * SampleHSVTexture turns a pixel offset into a colour and stores it, and FireColorChange raises
 * that stored colour. UpdatePoint moves the marker back onto it. Start must have built the texture
 * before any sampling.
 */
using UnityEngine;
using UnityEngine.UI;
using Diva.Events;

namespace Diva.Interface
{
	public class HSVColorPicker : MonoBehaviour
	{
		public event ColorEventHandler OnColorChange;

		public RawImage _color_display;

		public ColorPointController _color_point_controller;

		private Texture2D _hsl_texture;

		private Color _selected_color;

		public void Start()
		{
			CreateHSLTexture();
		}

		public void SetColor(Color c)
		{
			_color_point_controller.SetColor(c);
		}

		public void UpdatePoint()
		{
			SetColor(_selected_color);
		}

		public void SampleHSVTexture(float x, float y)
		{
			// Scales the offset to a 0–1 texture coordinate using the display's rect size.
			float xm = x / _color_display.rectTransform.rect.width;
			float ym = y / _color_display.rectTransform.rect.height;

			_selected_color = _hsl_texture.GetPixelBilinear(xm, ym);
		}

		public void FireColorChange()
		{
			OnColorChange?.Invoke(_selected_color);
		}

		private void CreateHSLTexture()
		{
			_hsl_texture = new Texture2D(300, 300, TextureFormat.ARGB32, false);
			_hsl_texture.filterMode = FilterMode.Point;
			_hsl_texture.wrapMode = TextureWrapMode.Clamp;

			float h = 0f;
			float l = 0f;

			for (int i = 0; i < 300; i++)
			{
				// Rows (y) step through hue and columns (x) through lightness, from 1/300 to 1.
				// Column 149, for example, gives l = 0.5, the fully saturated hue, with darker
				// tones to its left and lighter ones to its right.
				h = (i + 1) / 300f;
				for (int j = 0; j < 300; j++)
				{
					l = (j + 1) / 300f;
					_hsl_texture.SetPixel(j, i, HSVUtilities.HSLColor(h, 1f, l));
				}
			}
			_hsl_texture.Apply();

			_color_display.texture = _hsl_texture;
		}
	}
}
