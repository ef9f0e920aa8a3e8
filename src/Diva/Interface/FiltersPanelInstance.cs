/*
 * Builds one toggle row for every Volume.FeatureType value in Initialize, stores the most recently
 * toggled type, and raises OnFilterApply with it or OnFilterReset when the matching button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class FiltersPanelInstance : AnnotationPanel
	{
		public GameObject _filters_list_gameobject;
		public GameObject _filter_entry_prefab;

		public ToggleGroup _toggle_group;

		public Button _apply_filter_button;
		public Button _reset_filter_button;

		private Volume.FeatureType	_selected_filter;

		public event Events.EnumEventHandler OnFilterApply;
		public event Events.NoParametersEventHandler OnFilterReset;

		public override void Initialize()
		{
			_widget_type = WidgetType.Filters;

			float height = 0.0f;

			// Each row's listener captures that row's own instance, so toggling it records its
			// type.
			foreach ( Volume.FeatureType filter in System.Enum.GetValues( typeof( Volume.FeatureType ) ) )
			{
				GameObject annotation_object = Instantiate( _filter_entry_prefab );

				FiltersEntryInstance filter_entry_instance = annotation_object.GetComponent<FiltersEntryInstance>();
				filter_entry_instance.SetFilter( filter, _toggle_group, _filters_list_gameobject.transform );
				filter_entry_instance._toggle.onValueChanged.AddListener(
					delegate ( bool value )
					{
						// This runs on any value change, whether the toggle turns on or off, so
						// the stored filter is the last toggle touched.
						SelectFilter( filter_entry_instance.GetFilter() );
					} );

				height += annotation_object.GetComponent<RectTransform>().rect.height;
			}

			Rect rect = _filters_list_gameobject.GetComponent<RectTransform>().rect;

			// Keeps the list's current width and sets its height to the summed row heights so that
			// every filter fits.
			_filters_list_gameobject.GetComponent<RectTransform>().sizeDelta = new Vector2( rect.width, height );

			_apply_filter_button.onClick.AddListener(
				delegate ()
				{
					OnFilterApply( _selected_filter );
				} );

			_reset_filter_button.onClick.AddListener( delegate ()
			{
				OnFilterReset();
			} );
		}

		/// <summary>
		/// Always true, so ActivatePanel always shows this panel.
		/// </summary>
		public override bool DataExists()
		{
			return true;
		}

		public override void UpdateData( object data )
		{
			ClearAnnotations( false );
		}

		private void SelectFilter( Volume.FeatureType filter )
		{
			_selected_filter = filter;
		}
	}
}
