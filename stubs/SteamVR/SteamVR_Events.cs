// Stands in for SteamVR_Events: the render-model-loaded event and its listener actions.
using System.Collections.Generic;

namespace Valve.VR
{
    public static class SteamVR_Events
    {
        private static readonly List<Action> _render_model_loaded = new List<Action>();

        public class Action
        {
            private readonly System.Action<SteamVR_RenderModel, bool> _action;

            internal Action(System.Action<SteamVR_RenderModel, bool> action)
            {
                _action = action;
            }

            // An enabled action hears the event.
            public bool enabled
            {
                set
                {
                    _render_model_loaded.Remove(this);
                    if (value)
                        _render_model_loaded.Add(this);
                }
            }

            internal void Invoke(SteamVR_RenderModel model, bool success)
            {
                _action(model, success);
            }
        }

        /// <summary>
        /// Takes a System.Action where SteamVR's version takes a UnityAction.
        /// </summary>
        public static Action RenderModelLoadedAction(System.Action<SteamVR_RenderModel, bool> action)
        {
            return new Action(action);
        }

        internal static void Reset()
        {
            _render_model_loaded.Clear();
        }

        internal static void SendRenderModelLoaded(SteamVR_RenderModel model, bool success)
        {
            foreach (Action action in _render_model_loaded.ToArray())
                action.Invoke(model, success);
        }
    }
}
