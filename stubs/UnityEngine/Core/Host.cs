// Stands in for the Unity player's host side: the scene's start, the frames and the console (README.md, "Console").
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Host
    {
        internal static bool _quit;

        public static TextReader In { get; set; } = Console.In;
        public static TextWriter Out { get; set; } = Console.Out;
        public static Dictionary<string, Action<string[]>> Commands { get; } = new Dictionary<string, Action<string[]>>();

        public static void Reset()
        {
            Engine.Reset();
            WebCamTexture._picture = null;
            _quit = false;
        }

        // A new scene's Main Camera and EventSystem, then the root script's object, built from Assets/Scenes/<Type>.txt if present.
        public static GameObject Start(Type rootScript)
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0, 1, -10);
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystems.EventSystem>();
            string file = Path.Combine(Application.dataPath, "Scenes", rootScript.Name + ".txt");
            GameObject root = Prefabs.Build(file, rootScript.Name, rootScript);
            Engine.Place(root);
            return root;
        }

        public static void Frame() => Engine.Frame();

        public static bool Execute(string line)
        {
            string[] args = Split(line);
            int frames = 1;
            if (args.Length > 0)
                Engine.Call(() =>
                {
                    try { frames = Command(args); }
                    catch (ConsoleError e) { Out.WriteLine("Error: " + e.Message); }
                });
            for (int i = 0; i < frames && !_quit; i++) Frame();
            if (_quit) Engine.Each("OnApplicationQuit");
            return !_quit;
        }

        public static int Run()
        {
            string line;
            while ((line = In.ReadLine()) != null)
                if (!Execute(line)) return 0;
            Execute("quit");
            return 0;
        }

        // Words separated by spaces; double quotes keep spaces inside one word.
        static string[] Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in line.Trim())
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (ch == ' ' && !quoted)
                {
                    if (any) words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else { word.Append(ch); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words.ToArray();
        }

        sealed class ConsoleError : Exception
        {
            public ConsoleError(string message) : base(message) { }
        }

        static string Arg(string[] a, int i) => i < a.Length ? a[i] : throw new ConsoleError(a[0] + ": missing argument " + i);

        static float Number(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : throw new ConsoleError("not a number: " + s);

        static bool Down(string s) => s == "down" ? true : s == "up" ? false : throw new ConsoleError("down or up, not " + s);

        // Runs one command; gives the number of frames to run after it.
        static int Command(string[] a)
        {
            string rest = string.Join(" ", a.Skip(1));
            switch (a[0])
            {
                case "click": Arg(a, 1); UI.UIConsole.Click(Find(rest)); break;
                case "set": UI.UIConsole.Set(Find(Arg(a, 1)), string.Join(" ", a.Skip(2))); break;
                case "pointer": UI.UIConsole.Pointer(Find(Arg(a, 1)), Arg(a, 2), a.Length > 3 ? a[3] : "left"); break;
                case "key":
                    if (!Enum.TryParse(Arg(a, 1), true, out KeyCode key)) throw new ConsoleError("no key " + a[1]);
                    Input.Key(key, Down(Arg(a, 2)));
                    break;
                case "mouse" when Arg(a, 1) == "button":
                    int button = (int)Number(Arg(a, 2));
                    if (button < 0 || button > 2) throw new ConsoleError("mouse buttons are 0, 1 and 2");
                    Input.Button(button, Down(Arg(a, 3)));
                    break;
                case "mouse": Input.Move(Number(a[1]), Number(Arg(a, 2))); break;
                case "axis": Arg(a, 2); Input.Axis(string.Join(" ", a.Skip(1).Take(a.Length - 2)), Number(a[^1])); break;
                case "frames": return (int)Number(Arg(a, 1));
                case "wait":
                    float seconds = Number(Arg(a, 1));
                    var clock = Stopwatch.StartNew();
                    do Frame(); while (clock.Elapsed.TotalSeconds < seconds && !_quit);
                    return 0;
                case "tree": Tree(rest == "" ? null : Find(rest)); break;
                case "webcam":
                    var picture = new Texture2D(1, 1);
                    if (!File.Exists(Arg(a, 1)) || !picture.LoadImage(File.ReadAllBytes(a[1])) || picture.width != WebCamTexture.WIDTH || picture.height != WebCamTexture.HEIGHT)
                        throw new ConsoleError(a[1] + " is not an 8-bit 640x480 PNG");
                    WebCamTexture._picture = picture;
                    break;
                case "png":
                    if (!(Find(Arg(a, 1)).GetComponent<UI.RawImage>()?.texture is Texture2D shown)) throw new ConsoleError(a[1] + " shows no Texture2D");
                    File.WriteAllBytes(Arg(a, 2), shown.EncodeToPNG());
                    break;
                case "quit": _quit = true; return 0;
                default:
                    if (Commands.TryGetValue(a[0], out Action<string[]> command)) command(a);
                    else Out.WriteLine("Unknown command: " + a[0]);
                    break;
            }
            return 1;
        }

        // An active object by name, or by a path A/B/NAME that starts at an active object named A; NAME[N] is the N-th
        // (from 0) of the active objects, or children, of that name.
        static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Named(GameObject.SceneObjects.Where(o => o.activeInHierarchy), path[0]).ToArray())
            {
                Transform t = go.transform;
                for (int i = 1; t != null && i < path.Length; i++)
                    t = Named(t._children.Select(c => c.gameObject).Where(c => c.activeSelf), path[i]).FirstOrDefault()?.transform;
                if (t != null) return t.gameObject;
            }
            throw new ConsoleError("no active object " + name);
        }

        static IEnumerable<GameObject> Named(IEnumerable<GameObject> objects, string name)
        {
            int open = name.EndsWith("]") ? name.LastIndexOf('[') : -1;
            if (open < 0 || !int.TryParse(name[(open + 1)..^1], out int n))
                return objects.Where(o => o.name == name);
            return objects.Where(o => o.name == name[..open]).Skip(n).Take(1);
        }

        static void Tree(GameObject top)
        {
            foreach (GameObject go in top != null ? new[] { top } : GameObject.SceneObjects.Where(o => o.transform._parent == null && o.activeSelf).ToArray())
                Tree(go, 0);
        }

        static void Tree(GameObject go, int depth)
        {
            IEnumerable<string> parts = go._components.Where(c => !c._destroyed).Select(c => c.DescribeState() is string s ? c.GetType().Name + " " + s : c.GetType().Name);
            Out.WriteLine(new string(' ', depth * 2) + go.name + " [" + string.Join(", ", parts) + "]");
            foreach (Transform child in go.transform._children.ToArray())
                if (child.gameObject.activeSelf) Tree(child.gameObject, depth + 1);
        }
    }
}
