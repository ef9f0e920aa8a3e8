// Stands in for the Unity player: plays the program's root script, or the MonoBehaviour TYPE, with the console.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class PlayerHost
    {
        const string ROOT_SCRIPT = "Diva.Main";

        public static GameObject Boot(Type rootScript)
        {
            Host.Reset();
            Valve.VR.SteamVR_Console.Reset();
            Host.Commands["vr"] = Valve.VR.SteamVR_Console.Command;
            GameObject root = Host.Start(rootScript);
            Host.Frame(); // the first frame runs the scripts' Start, as the engine's player does before any input
            return root;
        }

        static int Main(string[] args)
        {
            string name = args.Length > 0 ? args[0] : ROOT_SCRIPT;
            Type[] types;
            try { types = Assembly.Load("Diva").GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            Type type = types.Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract)
                             .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault(t => t.FullName == name || t.Name == name);
            if (type == null)
            {
                Console.Error.WriteLine(name == ROOT_SCRIPT ? "The root script " + ROOT_SCRIPT + " is not in the program yet."
                                                            : "No MonoBehaviour named " + name + " in the program.");
                return 1;
            }
            Boot(type);
            return Host.Run();
        }
    }
}
