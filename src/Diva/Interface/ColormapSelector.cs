/*
 * Shows one colormap as a 256×1 gradient texture built from its control points. A left click
 * offers those points to the owning ColormapPicker. A right click reverses the order of the points
 * and rebuilds the texture without firing any event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Diva.Interface
{
	[RequireComponent(typeof(RawImage))]
	public class ColormapSelector : MonoBehaviour, IPointerClickHandler
	{
		public ColormapPicker _colormap_picker;

		private Color[] _color_control_points;

		public void SetColormap(Color[] colormap)
		{
			_color_control_points = colormap;
			GetComponent<RawImage>().texture = CreateColormap(_color_control_points);
		}

		private Texture2D CreateColormap(params Color[] colors)
		{
			int COLOR_MAP_SIZE = 256;
			// Needs at least two colours, because the divisor is Length - 1. The division is
			// integer, so with 3 colours scale = 128, and with 4 colours scale = 85.
			int scale = COLOR_MAP_SIZE / (colors.Length - 1);

			Texture2D tex = new Texture2D(COLOR_MAP_SIZE, 1, TextureFormat.ARGB32, true);
			tex.filterMode = FilterMode.Bilinear;
			tex.wrapMode = TextureWrapMode.Clamp;

			for (int i = 0; i < COLOR_MAP_SIZE; i++)
			{
				// The Min keeps the last segment in range. With 4 colours and i = 255, i / 85 = 3
				// is capped to 2, and t = (255 - 170) / 85 = 1.
				int color = Mathf.Min(i / scale, colors.Length - 2);
				tex.SetPixel(i, 0, Color.Lerp(colors[color], colors[color + 1], (float)(i - (float)(color * scale)) / scale));
			}

			tex.Apply();
			return tex;
		}

		public Color[] GetColorControlPoints()
		{
			return _color_control_points;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			RectTransform rt = GetComponent(typeof(RectTransform)) as RectTransform;

			if (eventData.button == PointerEventData.InputButton.Left) // select colormap
			{
				// The selection fires only when the screen point projects onto this rectangle's
				// plane.
				if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out _))
				{
					_colormap_picker.FireColormapChange(_color_control_points);
				}
			}
			else if (eventData.button == PointerEventData.InputButton.Right && _color_control_points != null) // reverse colormap
			{
				// For example, [red, black, blue] becomes [blue, black, red]. The new order is
				// kept, so a later left click selects the reversed map.
				Color[] reverse_colormap = new Color[_color_control_points.Length];
				for (int i = 0; i < _color_control_points.Length; i++)
				{
					reverse_colormap[i] = _color_control_points[_color_control_points.Length - 1 - i];
				}
				SetColormap(reverse_colormap);
			}
		}
	}
}
