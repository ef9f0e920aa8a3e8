/*
 * Holds the text labels for one series row and its select and export buttons, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class SeriesEntryInstance : MonoBehaviour
	{
		public Text _series_text;
		public Text _description_text;
		public Text _number_of_images_text;
		public Button _select_button;
		public Button _export_button;
	}
}
