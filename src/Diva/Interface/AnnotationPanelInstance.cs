/*
 * Switches the shared annotation window between widget panels. SetWidgetPanel hides every child of
 * _panel_parent, then sets the title text and icon and, depending on the widget, either shows one
 * panel or fires an event. When a panel is shown, ActivatePanel resizes the window to that panel's
 * _panel_size. Awake builds the widget-to-panel dictionary that IsWidgetPanelSet and
 * UnsetWidgetPanel use to look up panels. Awake also adds half-second cross-fades to the window's
 * visible images and texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class AnnotationPanelInstance : MonoBehaviour 
	{
		public Button	_open_annotation;
		public Button	_save_annotation;
		public Button	_export_annotation;
		public Button	_delete_annotation;
		public Button	_toggle_annotation;

		public RawImage	_icon_annotation;
		public Text		_text_annotation;

		public GameObject _file_buttons;

		public GameObject _panel_parent;

		public GameObject _background_color;

		/// <summary>
		/// Filled once in Awake; four channel keys map to the one transfer function panel, and
		/// Reset, DesktopClipper and Summary have no entry.
		/// </summary>
		public Dictionary<WidgetType, AnnotationPanel> _annotation_panel_dictionary = new Dictionary<WidgetType, AnnotationPanel>();

		private WidgetType	_active_widget;

		public WidgetType GetActiveWidgetPanel()
		{
			return _active_widget;
		}

		[Header("Information")]
		public InformationPanelInstance _information_panel_instance;

		[Header("Volume")]
		public VolumePanelInstance _volume_panel_instance;

		[Header("Counter")]
		public CounterPanelInstance _counter_panel_instance;

		[Header("Ruler")]
		public RulerPanelInstance _ruler_panel_instance;

		[Header("Player")]
		public PlayerPanelInstance _player_panel_instance;

		[Header("Spline")]
		public SplinePanelInstance _spline_panel_instance;

		[Header("Profiler")]
		public ProfilerPanelInstance _profiler_panel_instance;

		[Header("Screen Capture")]
		public ScreenCapturePanelInstance _screen_capture_panel_instance;

		[Header("Selector")]
		public SelectorPanelInstance _selector_panel_instance;

		[Header("Tagger")]
		public TaggerPanelInstance _tagger_panel_instance;

		[Header("Filters")]
		public FiltersPanelInstance _filters_panel_instance;

		[Header("Voxel Learning")]
		public VoxelLearningPanelInstance _voxel_learning_panel_instance;

		[Header("Point Cloud Trajectory")]
		public PointCloudTrajectoryPanelInstance _point_cloud_trajectory_panel_instance;

		[Header("Volumetry")]
		public VolumetryPanelInstance _volumetry_panel_instance;

		[Header("Parameters")]
		public ParametersPanelInstance _parameters_panel_instance;

		[Header("Transfer Function")]
		public TransferFunctionPanelInstance _transfer_function_panel_instance;

		[Header("Transfer Function 2F")]
		public TransferFunction2FPanelInstance _transfer_function_2f_panel_instance;

		/// <summary>
		/// Sets the title and icon before the switch, so they change even for widgets that only
		/// hide the window or fire an event.
		/// </summary>
		public void SetWidgetPanel( WidgetType widget_type )
		{
			UnsetAllPanels();

			_active_widget = widget_type;

			_text_annotation.text = widget_type.ToString();
			_icon_annotation.texture = IconCache.GetIcon( widget_type );

			switch ( _active_widget )
			{
				case WidgetType.Information:
					ActivatePanel( _information_panel_instance );
					break;
				case WidgetType.Annotations:
					ActivatePanel( _volume_panel_instance );
					break;
				// Reset fires the event without touching the window's own active state, so the
				// window stays as it was with all its panels hidden.
				case WidgetType.Reset:
					Events.DesktopInterfaceEvents.ResetVolumeEvent.Invoke();
					break;
				case WidgetType.DesktopClipper:
					gameObject.SetActive( false );
					break;
				case WidgetType.Counter:
					ActivatePanel( _counter_panel_instance );
					break;
				case WidgetType.Ruler:
					ActivatePanel( _ruler_panel_instance );
					break;
				case WidgetType.Tagger:
					ActivatePanel( _tagger_panel_instance );
					break;
				case WidgetType.Selector:
					ActivatePanel( _selector_panel_instance );
					break;
				case WidgetType.Profiler:
					ActivatePanel( _profiler_panel_instance );
					break;
				case WidgetType.Player:
					ActivatePanel( _player_panel_instance );
					break;
				case WidgetType.Spline:
					ActivatePanel( _spline_panel_instance );
					break;
				case WidgetType.ScreenCapture:
					ActivatePanel( _screen_capture_panel_instance );
					break;
				case WidgetType.TransferFunction2F:
					ActivatePanel( _transfer_function_2f_panel_instance );
					break;
				case WidgetType.Filters:
					ActivatePanel( _filters_panel_instance );
					break;
				case WidgetType.VoxelLearning:
					ActivatePanel( _voxel_learning_panel_instance );
					break;
				// Point cloud trajectory is the one panel shown with the file buttons hidden.
				case WidgetType.PointCloudTrajectory:
					ActivatePanel( _point_cloud_trajectory_panel_instance, false );
					break;
				case WidgetType.Volumetry:
					ActivatePanel( _volumetry_panel_instance );
					break;
				// Summary hides the window and its file buttons before launching, so the summary
				// view opens with no annotation panel left on screen.
				case WidgetType.Summary:
					gameObject.SetActive( false );
					_file_buttons.SetActive( false );
					Events.DesktopInterfaceEvents.LaunchSummaryEvent.Invoke();
					break;
				case WidgetType.Parameters:
					ActivatePanel( _parameters_panel_instance );
					break;
				// All four channels share one panel, so the channel index (0 to 3) is set after
				// activation to choose what it edits.
				case WidgetType.Channel1:
					ActivatePanel( _transfer_function_panel_instance );
					_transfer_function_panel_instance.SetChannel( 0 );
					break;
				case WidgetType.Channel2:
					ActivatePanel( _transfer_function_panel_instance );
					_transfer_function_panel_instance.SetChannel( 1 );
					break;
				case WidgetType.Channel3:
					ActivatePanel( _transfer_function_panel_instance );
					_transfer_function_panel_instance.SetChannel( 2 );
					break;
				case WidgetType.Channel4:
					ActivatePanel( _transfer_function_panel_instance );
					_transfer_function_panel_instance.SetChannel( 3 );
					break;
				default:
					gameObject.SetActive( false );
					_file_buttons.SetActive( false );
					break;
			}
		}
		
		/// <summary>
		/// Returns true only for widgets with a dictionary entry whose panel object is itself
		/// active; for example, Reset always returns false.
		/// </summary>
		public bool IsWidgetPanelSet( WidgetType widget_type )
		{
			return _annotation_panel_dictionary.ContainsKey( widget_type ) && _annotation_panel_dictionary[widget_type].gameObject.activeSelf;			
		}

		/// <summary>
		/// Clears and deactivates the mapped panel if there is one. It hides the window and file
		/// buttons even when the widget has no entry.
		/// </summary>
		public void UnsetWidgetPanel( WidgetType widget_type )
		{
			if ( _annotation_panel_dictionary.ContainsKey( widget_type ) )
			{
				_annotation_panel_dictionary[ widget_type ].ClearAnnotations( true );
			}

			gameObject.SetActive( false );
			_file_buttons.SetActive( false );
		}

		/// <summary>
		/// Hides only the direct children of _panel_parent and leaves their data in place, so a
		/// panel can be shown again without reloading.
		/// </summary>
		public void UnsetAllPanels()
		{
			for ( int i = 0; i < _panel_parent.transform.childCount; ++i )
			{
				_panel_parent.transform.GetChild( i ).gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// The window is shown and resized even when the panel has no data; the panel itself is
		/// shown only if DataExists returns true, so an empty panel leaves a blank window of the
		/// right size.
		/// </summary>
		private void ActivatePanel( AnnotationPanel annotation_panel, bool activate_file_buttons = true )
		{
			UnsetAllPanels();

			gameObject.SetActive( true );
			gameObject.GetComponent<RectTransform>().sizeDelta = annotation_panel._panel_size;
			_file_buttons.SetActive( activate_file_buttons );

			annotation_panel.gameObject.SetActive( annotation_panel.DataExists() );
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so each widget type may be added only once
		/// here.
		/// </summary>
		public void Awake()
		{
			_annotation_panel_dictionary.Add( WidgetType.Annotations, _volume_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Channel1, _transfer_function_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Channel2, _transfer_function_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Channel3, _transfer_function_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Channel4, _transfer_function_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Counter, _counter_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Filters, _filters_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Information, _information_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Parameters, _parameters_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Player, _player_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Profiler, _profiler_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Ruler, _ruler_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.ScreenCapture, _screen_capture_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Selector, _selector_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Spline, _spline_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Tagger, _tagger_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.TransferFunction2F, _transfer_function_2f_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.VoxelLearning, _voxel_learning_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.PointCloudTrajectory, _point_cloud_trajectory_panel_instance );
			_annotation_panel_dictionary.Add( WidgetType.Volumetry, _volumetry_panel_instance );

			List<Transform> icon_transforms = new List<Transform>();
			Utilities.General.GetAllChildren( transform, ref icon_transforms );

			// Only objects active at Awake time get a fade, and each gets at most one, since an
			// image takes the first branch and a text the second.
			foreach ( Transform child_transform in icon_transforms )
			{
				if ( child_transform.gameObject.activeSelf )
				{
					RawImage image = child_transform.GetComponent<RawImage>();
					Text text = child_transform.GetComponent<Text>();

					if ( image != null )
					{
						child_transform.gameObject.AddComponent<CrossFade>()._cross_fade_time = 0.5f;
					}
					else if ( text != null )
					{
						child_transform.gameObject.AddComponent<CrossFade>()._cross_fade_time = 0.5f;
					}
				}
			}
		}
	}
}
