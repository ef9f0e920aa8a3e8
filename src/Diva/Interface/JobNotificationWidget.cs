using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

using Diva.Utilities;

namespace Diva.Interface
{
    /// <summary>
    /// Notices of running jobs. Each shows its text and the percentage that the job writes as an
    /// int behind its pointer, until it is popped by the ID handed out when it was pushed.
    /// </summary>
    public class JobNotificationWidget : MonoBehaviour
    {
        public Text _notification_prefab;

        private class Notification
        {
            public Text _text;
            public string _label;
            public IntPtr _progress;
        }

        private IDLookupTable _notification_ids = new IDLookupTable(16);
        private Dictionary<uint, Notification> _notifications = new Dictionary<uint, Notification>();

        /// <summary>
        /// Returns a LookupStatus code: TABLE_FULL when 16 notices are shown already.
        /// </summary>
        public int PushProgressNotification(string text, IntPtr progress, ref ID notification)
        {
            LookupStatus status = _notification_ids.Add(ref notification);
            if (status != LookupStatus.SUCCESS)
            {
                return (int)status;
            }

            Notification entry = new Notification { _text = Instantiate(_notification_prefab), _label = text, _progress = progress };
            entry._text.transform.SetParent(transform, false);
            _notifications.Add(notification._id, entry);
            ShowProgress(entry);
            return (int)status;
        }

        /// <summary>
        /// Returns INVALID_ID for an ID that is not shown (popped already, or never pushed).
        /// </summary>
        public int PopNotification(ID notification)
        {
            LookupStatus status = _notification_ids.Remove(notification);
            if (status == LookupStatus.SUCCESS)
            {
                Destroy(_notifications[notification._id]._text.gameObject);
                _notifications.Remove(notification._id);
            }
            return (int)status;
        }

        private void Update()
        {
            foreach (Notification entry in _notifications.Values)
            {
                ShowProgress(entry);
            }
        }

        private static void ShowProgress(Notification entry)
        {
            entry._text.text = entry._label + " " + Marshal.ReadInt32(entry._progress) + "%";
        }
    }
}
