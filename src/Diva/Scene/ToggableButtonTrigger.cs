/*
 * Makes ButtonTrigger a toggle that flips _active on each menu press and recolors to match, and
 * shows _label on the menu text while hovered. Activate and Deactivate set the state without
 * raising the event.
 */
using UnityEngine;
using Valve.VR;

namespace Diva.Scene
{
	public class ToggableButtonTrigger : ButtonTrigger {
		public string _label = "";
		private bool _active = false;
		public VolumeMenuInstance _volume_menu_instance;

		public bool ToggleState()
		{
			return _active;
		}

		public override void OnLaserPointerEnter(Transform controller)
		{
			// A button with no menu instance gets neither a label nor a hover tint.
			if (_volume_menu_instance == null) return; // not part of a volume menu, early out

			_volume_menu_instance._text.text = _label;

			base.OnLaserPointerEnter(controller);

			HoverColor(_active);
		}

		public override void OnLaserPointerExit(Transform controller)
		{
			if (_volume_menu_instance == null) return; // not part of a volume menu, early out

			if (!_active)
			{
				InactiveColor();
			}
			else
			{
				ActiveColor();
			}
			_volume_menu_instance._text.text = "";
		}

		public override void OnLaserPointerMenuDown(Transform controller)
		{
			// The state flips before the base call raises the event, so handlers already see the
			// new value through ToggleState.
			_active = !_active;
			if (_active)
			{
				ActiveColor();
			}
			else
			{
				InactiveColor();
			}

			base.OnLaserPointerMenuDown(controller);
		}

		public void Activate()
		{
			_active = true;
			ActiveColor();
		}

		public void Deactivate()
		{
			_active = false;
			InactiveColor();
		}
	}
}
