using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Diva.Scene;

namespace Diva
{
    /// <summary>
    /// State shared by the scene and the interface: the cameras, the master controller, the VR
    /// status and the desktop dialogs, which the interface fills in when it starts.
    /// </summary>
    public static class Globals
    {
        public static Camera _camera;
        public static Camera _vr_camera;
        public static GameObject _master_controller;
        /// <summary>
        /// Offset from the controller origin to its tip, set per headset.
        /// </summary>
        public static Vector3 _controller_offset_vector;
        public static VRHeadsetName _vr_headset_name;
        public static bool _vr_enabled;

        public static GameObject _modal_window;
        public static Text _modal_text;
        public static GameObject yes_no_window;
        public static Text yes_no_text;
        public static Button yes_yn_button, no_yn_button;
        public static GameObject yes_no_cancel_window;
        public static Text yes_no_cancel_text;
        public static Button yes_ync_button, no_ync_button, cancel_ync_button;

        public static bool IsVREnabled()
        {
            return _vr_enabled;
        }

        public static void SetVRStatus(bool enabled)
        {
            _vr_enabled = enabled;
        }

        public static GameObject GetMasterController()
        {
            return _master_controller;
        }

        /// <summary>
        /// The widgets of the master controller, or null without one.
        /// </summary>
        public static ControllerWidgetManager GetControllerWidgetManager()
        {
            return _master_controller == null ? null : _master_controller.GetComponentInChildren<ControllerWidgetManager>();
        }

        public static void ShowModalWindow(string text)
        {
            _modal_text.text = text;
            _modal_window.SetActive(true);
        }

        public static void YesNoChoice(string text, UnityAction yes, UnityAction no = null)
        {
            Choice(yes_no_window, yes_no_text, text, new Button[] { yes_yn_button, no_yn_button }, new UnityAction[] { yes, no });
        }

        public static void YesNoCancelChoice(string text, UnityAction yes, UnityAction no, UnityAction cancel)
        {
            Choice(yes_no_cancel_window, yes_no_cancel_text, text, new Button[] { yes_ync_button, no_ync_button, cancel_ync_button }, new UnityAction[] { yes, no, cancel });
        }

        // Drops the listeners of the question a dialog shows
        private static readonly Dictionary<GameObject, Action> _drop_listeners = new Dictionary<GameObject, Action>();

        /// <summary>
        /// Shows the dialog, its question replacing one still unanswered; the first button clicked
        /// closes it, drops the listeners added here and runs its action (a null action does nothing).
        /// </summary>
        private static void Choice(GameObject window, Text label, string text, Button[] buttons, UnityAction[] actions)
        {
            if (_drop_listeners.TryGetValue(window, out Action unanswered))
            {
                unanswered();
            }
            UnityAction[] listeners = new UnityAction[buttons.Length];
            Action drop = () =>
            {
                for (int j = 0; j < buttons.Length; j++)
                {
                    buttons[j].onClick.RemoveListener(listeners[j]);
                }
                _drop_listeners.Remove(window);
            };
            _drop_listeners[window] = drop;
            for (int i = 0; i < buttons.Length; i++)
            {
                UnityAction action = actions[i];
                listeners[i] = () =>
                {
                    drop();
                    window.SetActive(false);
                    action?.Invoke();
                };
                buttons[i].onClick.AddListener(listeners[i]);
            }
            label.text = text;
            window.SetActive(true);
        }
    }
}
