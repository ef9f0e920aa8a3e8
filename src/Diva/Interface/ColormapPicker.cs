/*
 * Fills fourteen colormap swatches with preset colour gradients when the scene starts. It also
 * relays whichever swatch the user chooses to any subscriber of OnColormapChange. Each
 * ColormapSelector calls FireColormapChange through its own _colormap_picker reference, so the
 * picker does not track clicks itself. The event passes the colour control points of the chosen
 * gradient, not a rendered texture.
 */
using UnityEngine;

using Diva.Events;

using Diva_ColorMaps = Diva.Utilities.ColorMaps;

namespace Diva.Interface
{
	public class ColormapPicker : MonoBehaviour
	{
		public event ColorsEventHandler OnColormapChange;

		public GameObject _colormap_1_go;
		public GameObject _colormap_2_go;
		public GameObject _colormap_3_go;
		public GameObject _colormap_4_go;
		public GameObject _colormap_5_go;
		public GameObject _colormap_6_go;
		public GameObject _colormap_7_go;
		public GameObject _colormap_8_go;
		public GameObject _colormap_9_go;
		public GameObject _colormap_10_go;
		public GameObject _colormap_11_go;
		public GameObject _colormap_12_go;
		public GameObject _colormap_13_go;
		public GameObject _colormap_14_go;

		private void Start()
		{
			// Each swatch object must carry a ColormapSelector component, or GetComponent returns
			// null and the call throws. Its swatch texture is built from the control points given
			// here.
			_colormap_1_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._red);
			_colormap_2_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._green);
			_colormap_3_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._blue);
			_colormap_4_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._cyan);
			_colormap_5_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._magenta);
			_colormap_6_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._yellow);
			_colormap_7_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._grey);
			_colormap_8_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._red_hot);
			_colormap_9_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._cyan_hot);
			_colormap_10_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._inferno);
			_colormap_11_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._flesh);
			_colormap_12_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._bone);
			_colormap_13_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._blue_red);
			_colormap_14_go.transform.GetComponent<ColormapSelector>().SetColormap(Diva_ColorMaps._jet);
		}

		/// <summary>
		/// Passes the array on unchanged, and does nothing when there are no subscribers.
		/// </summary>
		public void FireColormapChange(Color[] colormap)
		{
			OnColormapChange?.Invoke(colormap);
		}
	}
}
