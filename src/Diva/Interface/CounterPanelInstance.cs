/*
 * Lists counter positions grouped by label color, one row per distinct position in each label's
 * container. UpdateData rebuilds every row from CounterData, sizes each color container to the
 * height of its rows, and sizes the parent to the sum of those heights. When a row is deleted, the
 * row is destroyed and OnCounterDelete is raised with its label index and position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class CounterPanelInstance : AnnotationPanel
	{
		public ToggleGroup _toggle_group;
		public GameObject _count_entry_prefab;

		public GameObject _colors_parent;

		public GameObject[] _color_gameobjects;

		public event Events.IntVector3EventHandler OnCounterDelete;

		public override void Initialize()
		{
			_widget_type = WidgetType.Counter;
		}

		/// <summary>
		/// Returns true only if some label has at least one count; data with only empty label
		/// arrays counts as absent.
		/// </summary>
		public override bool DataExists()
		{
			CounterData counter_data = (CounterData)_annotation_data;

			if ( null == counter_data || null == counter_data._counts )
			{
				return false;
			}

			for ( int label_index = 0; label_index < counter_data._counts.Length; ++label_index )
			{
				if ( counter_data._counts[ label_index ].Length > 0 )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Clears old rows first, which also activates the panel, then hides it again if the new
		/// data holds no counts.
		/// </summary>
		public override void UpdateData( object data )
		{
			ClearAnnotations( false );

			CounterData counter_data = (CounterData)data;

			_annotation_data = counter_data;

			if ( !DataExists() )
			{
				ClearAnnotations( true );
				Debug.Log( "Counter annotation data is null" );
				return;
			}

			// One set per label color, so the same position can appear once under each label but
			// only once within a label.
			HashSet<Vector3>[] added_counter_set = new HashSet<Vector3>[ Constants.LABEL_COLORS.Length ];

			for ( int label_index = 0; label_index < Constants.LABEL_COLORS.Length; ++label_index )
			{
				added_counter_set[ label_index ] = new HashSet<Vector3>();
			}

			// Labels are indexed by panel_index into the sets and into _color_gameobjects, so
			// _counts must have no more entries than either of them.
			for ( int panel_index = 0; panel_index < counter_data._counts.Length; ++panel_index )
			{
				float	current_panel_height = 0;

				for ( int vector_index = 0; vector_index < counter_data._counts[ panel_index ].Length; ++vector_index )
				{
					Vector3 position = counter_data._counts[ panel_index ][ vector_index ];

					if ( !added_counter_set[ panel_index ].Contains( position ) )
					{
						added_counter_set[ panel_index ].Add( position );

						GameObject	count_object = Instantiate( _count_entry_prefab );

						CountEntryInstance	count_entry_instance = count_object.GetComponent<CountEntryInstance>();
						// Numbers come from the position in the source array, not from the count
						// of rows added, so duplicates leave gaps; for example, counts [a, b, a,
						// c] give rows 1, 2 and 4.
						count_entry_instance.SetEntry( vector_index + 1, panel_index, position,  _toggle_group, _color_gameobjects[ panel_index ].transform );

						count_entry_instance.OnCountDelete += CounterDelete;

						current_panel_height += count_object.GetComponent<RectTransform>().rect.height;
					}
				}

				// Set panel height to given amount
				_color_gameobjects[ panel_index ].GetComponent<RectTransform>().SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, current_panel_height );
			}

			//The total size of the panels is the accumulated height of all of the color panels

			float	accumulated_panels_height = 0;
			for ( int i = 0; i < _color_gameobjects.Length; ++i )
			{
				accumulated_panels_height += _color_gameobjects[ i ].GetComponent<RectTransform>().rect.height;
			}

			_colors_parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, accumulated_panels_height );
		}

		/// <summary>
		/// Walks children from last to first so that removing rows does not disturb the indices
		/// still to be visited.
		/// </summary>
		public override void ClearAnnotations( bool deactivate )
		{
			for ( int i = 0; i < _color_gameobjects.Length; ++i )
			{
				for ( int j = _color_gameobjects[i].transform.childCount - 1; j >= 0; --j )
				{
					Destroy( _color_gameobjects[ i ].transform.GetChild( j ).gameObject );
				}
			}

			_annotation_data = null;
			gameObject.SetActive( !deactivate );
		}

		/// <summary>
		/// The row is removed from the panel here, but the CounterData arrays are not changed;
		/// updating them is left to the subscribers of OnCounterDelete.
		/// </summary>
		private void CounterDelete( object counter_entry_object )
		{
			CountEntryInstance count_instance = (CountEntryInstance)counter_entry_object;
			Destroy( count_instance.gameObject );

			if ( OnCounterDelete != null )
			{
				OnCounterDelete( count_instance._color_index, count_instance._position );
			}
		}
	}
}
