// Stands in for the headset and controllers: the console's "vr" lines feed SteamVR's actions and poses.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Valve.VR
{
    public static class SteamVR_Console
    {
        private const string Usage = "usage: vr ACTION HAND down|up | vr TrackPadPosition HAND X Y | vr pose HAND|head X Y Z [RX RY RZ]  (HAND: LeftHand|RightHand)";

        public static void Command(string[] args)
        {
            if (args.Length > 1 && args[1] == "pose")
            {
                if ((args.Length == 6 || args.Length == 9) && Numbers(args.Skip(3), out float[] pose))
                    Pose(args[2], pose);
                else
                    Host.Out.WriteLine(Usage);
                return;
            }
            if (args.Length < 4 || !Hand(args[2], out SteamVR_Input_Sources hand))
            {
                Host.Out.WriteLine(Usage);
                return;
            }
            SteamVR_Action action = SteamVR_Action.Find(args[1]);
            if (action is SteamVR_Action_Boolean boolean && args.Length == 4 && (args[3] == "down" || args[3] == "up"))
                boolean.SetState(hand, args[3] == "down");
            else if (action is SteamVR_Action_Vector2 vector2 && args.Length == 5 && Numbers(args.Skip(3), out float[] axis))
                vector2.SetAxis(hand, new Vector2(axis[0], axis[1]));
            else
                Host.Out.WriteLine(action == null ? "vr: no action " + args[1] : Usage);
        }

        // A new scene starts with no poses, nothing pressed and no listeners left from the last one.
        public static void Reset()
        {
            SteamVR_Action.ResetAll();
            SteamVR_Events.Reset();
            SteamVR.enabled = false;
        }

        // Without RX RY RZ the rotation stays as it was.
        private static void Pose(string device, float[] values)
        {
            Vector3 position = new Vector3(values[0], values[1], values[2]);
            Quaternion? rotation = values.Length == 6 ? Quaternion.Euler(values[3], values[4], values[5]) : (Quaternion?)null;
            if (device.Equals("head", StringComparison.OrdinalIgnoreCase))
                SteamVR_Action_Pose._head = (position, rotation ?? SteamVR_Action_Pose._head?.rotation ?? Quaternion.identity);
            else if (Hand(device, out SteamVR_Input_Sources hand))
            {
                Quaternion last = SteamVR_Action_Pose._poses.TryGetValue(hand, out var old) ? old.rotation : Quaternion.identity;
                SteamVR_Action_Pose._poses[hand] = (position, rotation ?? last);
            }
            else
                Host.Out.WriteLine(Usage);
        }

        private static bool Hand(string text, out SteamVR_Input_Sources hand)
        {
            return Enum.TryParse(text, true, out hand) && hand != SteamVR_Input_Sources.Any && Enum.IsDefined(hand);
        }

        private static bool Numbers(System.Collections.Generic.IEnumerable<string> texts, out float[] values)
        {
            values = texts.Select(t => float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
            return values.All(v => !float.IsNaN(v));
        }
    }
}
