using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Diva.Events;
using RectAxis = UnityEngine.RectTransform.Axis;

namespace Diva.Interface
{
	/// <summary>
	/// Lists loaded series as rows under _series_parent. Picking a row raises OnSeriesSelected,
	/// hides the chooser and clears the rows.
	/// </summary>
	public class SeriesSelection : MonoBehaviour
	{
		public event StringsObjectsEventHandler OnSeriesSelected;

		/// <summary>
		/// string[] = file paths, string = series number + series description
		/// </summary>
		public event StringsStringEventHandler OnExportSeries;


		public GameObject _series_entry_prefab;
		public GameObject _series_parent;
		public Button _close_button;

		private float series_content_height = 0f;


		private void Awake()
		{
			_close_button.onClick.AddListener(() => 
			{
				gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// Remove all series selection buttons
		/// </summary>
		public void RemoveAllEntries()
		{
			// Height restarts at zero so the next AddSeriesEntry calls size the parent from
			// scratch.
			series_content_height = 0f;
			foreach (Transform share_entry in _series_parent.transform)
			{
				share_entry.GetComponent<SeriesEntryInstance>()._select_button.onClick.RemoveAllListeners();
				
				Destroy(share_entry.gameObject);
			}
		}

		/// <summary>
		/// Add a series selection button
		/// </summary>
		/// <param name="series_number"></param>
		/// <param name="file_names"></param>
		public void AddSeriesEntry(int series_number, List<string> file_names, string description)
		{
			// instantiate entry
			GameObject series_entry_go = Instantiate(_series_entry_prefab);
			series_entry_go.transform.SetParent(_series_parent.transform, false);

			// increase series entries height and resize parent
			series_content_height += series_entry_go.GetComponent<RectTransform>().rect.height;
			// The parent grows by each row's height, so three rows of 40 give 120.
			_series_parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectAxis.Vertical, series_content_height);

			// fetch and update selection things
			SeriesEntryInstance series_entry = series_entry_go.GetComponent<SeriesEntryInstance>();
			series_entry._series_text.text = series_number.ToString();
			series_entry._number_of_images_text.text = file_names.Count.ToString();
			series_entry._description_text.text = description;

			// add invokation call for entry buttons
			series_entry._select_button.onClick.AddListener(() =>
			{
				// The lambda captures the list and copies it to a new array on every click.
				SelectSeries(file_names.ToArray());
			});
			series_entry._export_button.onClick.AddListener(() =>
			{
				// The label is the number, a space and the description, so 3 and "T1" give "3 T1".
				OnExportSeries(file_names.ToArray(), series_number.ToString() + " " + description);
			});
		}


		/// <summary>
		/// Handlers run before the chooser hides and its rows are destroyed.
		/// </summary>
		private void SelectSeries(string[] file_names)
		{
			OnSeriesSelected(file_names, null);
			gameObject.SetActive(false);
			RemoveAllEntries();
		}

	}
}
