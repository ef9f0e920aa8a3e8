/*
 * Holds three RawImage references for state icons, assignable in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diva.Scene
{
	public class ControllerStateLabel : MonoBehaviour
	{
		public RawImage _state_icon_1;
		public RawImage _state_icon_2;
		public RawImage _state_icon_3;
	}
}
