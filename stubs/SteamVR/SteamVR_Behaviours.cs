// Stands in for SteamVR's behaviours (SteamVR_Behaviour, SteamVR_Behaviour_Pose, SteamVR_RenderModel, SteamVR_TrackedObject).
using UnityEngine;

namespace Valve.VR
{
    public class SteamVR_Behaviour : MonoBehaviour
    {
        private static SteamVR_Behaviour _instance;

        // Made on first use, on its own object, as SteamVR does.
        public static SteamVR_Behaviour instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GameObject("[SteamVR]").AddComponent<SteamVR_Behaviour>();
                return _instance;
            }
        }
    }

    // Moves its transform (local to the rig) to the pose the console gave its hand, and the rig's
    // camera (the head) to the headset's pose.
    public class SteamVR_Behaviour_Pose : MonoBehaviour
    {
        public delegate void ConnectedChangedHandler(SteamVR_Behaviour_Pose fromAction, SteamVR_Input_Sources fromSource, bool deviceConnected);

        public SteamVR_Action_Pose poseAction;
        public SteamVR_Input_Sources inputSource;
        public event ConnectedChangedHandler onConnectedChangedEvent;

        private bool _connected;

        private void Update()
        {
            Camera head = transform.parent == null ? null : transform.parent.GetComponentInChildren<Camera>();
            if (head != null && SteamVR_Action_Pose._head.HasValue)
            {
                head.transform.localPosition = SteamVR_Action_Pose._head.Value.position;
                head.transform.localRotation = SteamVR_Action_Pose._head.Value.rotation;
            }
            if (poseAction == null)
                return;
            bool connected = SteamVR_Action_Pose._poses.TryGetValue(inputSource, out var pose);
            if (connected != _connected)
            {
                _connected = connected;
                onConnectedChangedEvent?.Invoke(this, inputSource, connected);
                foreach (SteamVR_RenderModel model in GetComponentsInChildren<SteamVR_RenderModel>(true))
                    model.Load();
            }
            if (connected)
            {
                transform.localPosition = pose.position;
                transform.localRotation = pose.rotation;
            }
        }
    }

    // Without a runtime the model of a controller is a single "body" part, made when its hand connects.
    public class SteamVR_RenderModel : MonoBehaviour
    {
        internal void Load()
        {
            if (transform.Find("body") == null)
            {
                GameObject body = new GameObject("body");
                body.transform.SetParent(transform, false);
                body.AddComponent<MeshRenderer>();
            }
            SteamVR_Events.SendRenderModelLoaded(this, true);
        }
    }

    public class SteamVR_TrackedObject : MonoBehaviour
    {
    }
}
