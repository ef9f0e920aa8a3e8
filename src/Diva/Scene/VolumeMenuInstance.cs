/*
 * Holds the menu's panels, label text and dim overlay, which VolumeMenuWidget fills and drives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene {
	public class VolumeMenuInstance : MonoBehaviour
	{
		public GameObject _top_panel;
		public GameObject _parent_panel;
		public GameObject _context_holder;
		public TextMesh _text;
		public Image _black_screen;
	}
}
