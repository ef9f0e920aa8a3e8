/*
 * After each camera render, sends render event 1 to the native plugin, then notifies any
 * OnPostRenderEvent subscribers.
 */
using UnityEngine;

namespace Diva.Scene{
	class PostRenderTextureSwap : MonoBehaviour
	{
		public event Events.NoParametersEventHandler OnPostRenderEvent;

		private void OnPostRender()
		{
			GL.IssuePluginEvent(RenderingPlugin.Wrapper.GetRenderEventFunc(), 1);
			if (OnPostRenderEvent != null) {
				OnPostRenderEvent();
			}
		}
	}
}
