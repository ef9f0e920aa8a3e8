/*
 * One row in the counter list, showing a count's number, its position to one decimal and a tint
 * taken from its label color. Deleting asks for a yes/no confirmation and then raises
 * OnCountDelete with this row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class CountEntryInstance : MonoBehaviour
	{
		public int		_number;
		public Vector3	_position;
		public int		_color_index;

		public	Text	_number_text;
		public	Text	_x;
		public	Text	_y;
		public	Text	_z;
		public	Image	_background_image;
		public	Button	_delete_button;
		public	Toggle	_toggle;

		public event Events.ObjectEventHandler OnCountDelete;

		private void Awake()
		{
			_delete_button.onClick.AddListener(
				delegate()
				{
					// The null argument is the handler for the "no" answer, so declining does
					// nothing.
					Globals.YesNoChoice( "Delete count?", () =>
					{
						CountDelete();
					}, null );
				} );
		}

		/// <summary>
		/// color_index must be a valid index into Constants.LABEL_COLORS.
		/// </summary>
		public void SetEntry( int number, int color_index, Vector3 vector, ToggleGroup toggle_group, Transform parent )
		{
			_position = vector;
			_number = number;
			_color_index = color_index;

			_number_text.text = number.ToString();

			_x.text = vector.x.ToString( "0.0" );
			_y.text = vector.y.ToString( "0.0" );
			_z.text = vector.z.ToString( "0.0" );

			Color	highlight_color = Constants.LABEL_COLORS[ color_index ];
			// The label color is used at one-eighth opacity so the row text stays readable over
			// the tint.
			highlight_color.a = 0.125f;

			_background_image.color = highlight_color;

			_toggle.group = toggle_group;

			transform.SetParent( parent, false );
		}

		private void CountDelete()
		{
			if ( OnCountDelete != null )
			{
				OnCountDelete(this);
			}
		}
	}
}
