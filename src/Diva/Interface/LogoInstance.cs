/*
 * Holds references to the desktop interface object, the hide-interface button and the logo image,
 * with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Interface
{
	public class LogoInstance : MonoBehaviour
	{
		public GameObject _desktop_gui_go;
		public Button _hide_interface_button;
		public RawImage _original_logo;
	}
}
