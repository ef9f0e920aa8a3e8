/*
 * Base for one widget's annotation panel: subclasses override setup, data loading and the data
 * check that decides whether the panel is shown, while the default clear drops the data and sets
 * visibility.
 */
using UnityEngine;

namespace Diva.Interface
{
	public class AnnotationPanel : MonoBehaviour 
	{
		public WidgetType	_widget_type;

		public AnnotationData	_annotation_data;

		public	Vector2 _panel_size = new Vector2( 700.0f, 300.0f );

		public virtual void Initialize()
		{

		}

		public virtual void UpdateData( object data )
		{

		}

		public virtual void ClearAnnotations( bool deactivate )
		{
			_annotation_data = null;
			gameObject.SetActive( !deactivate );
		}

		public virtual bool DataExists()
		{
			return false;
		}
	}
}
