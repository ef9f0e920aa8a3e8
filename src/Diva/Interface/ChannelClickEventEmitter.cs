/*
 * Stores the press time on pointer down, and on pointer up raises OnPointerClickEvent with the
 * pointer data and this emitter's _channel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Diva.Interface
{
	public class ChannelClickEventEmitter : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public uint _channel;

		public event Events.OnVolumeChannelPointerClickedEventHandler	OnPointerClickEvent;
		public event Events.UintEventHandler							OnSaveChannel;

		private float _time_pressed;

		public void OnPointerDown( PointerEventData event_data )
		{
			_time_pressed = Time.realtimeSinceStartup;
		}

		public void OnPointerUp( PointerEventData event_data )
		{
			if ( OnPointerClickEvent != null )
			{
				OnPointerClickEvent( event_data, _channel );
			}
		}
	}
}
