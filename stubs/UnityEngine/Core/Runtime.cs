// Stands in for UnityEngine's Debug, Application, Time, Screen and SystemInfo.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Host.Out.WriteLine(message);
        public static void LogError(object message) => Host.Out.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Host.Out.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        static string _data_path;

        // The Assets folder beside ProjectSettings, found above the working directory or the program's folder.
        public static string dataPath => _data_path ??= Path.Combine(Find(Directory.GetCurrentDirectory()) ?? Find(AppContext.BaseDirectory)
                                                                     ?? Directory.GetCurrentDirectory(), "Assets");

        static string Find(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "ProjectSettings"))) return d.FullName;
            return null;
        }

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("DIVA_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "Diva");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Fixed here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0";

        /// <summary>
        /// Only printed here; Unity asks the system to open the URL.
        /// </summary>
        public static void OpenURL(string url) => Host.Out.WriteLine("OpenURL: " + url);

        /// <summary>
        /// Only sets Host._quit here; Unity's Quit closes the running player.
        /// </summary>
        public static void Quit() => Host._quit = true;
    }

    public static class Time
    {
        const float FRAME = 1f / 60f;
        static readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>
        /// Always 1/60 s here, however long a frame took; Unity gives the real time since the last
        /// frame.
        /// </summary>
        public static float deltaTime => FRAME;
        public static float time { get; private set; }
        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;

        internal static void Advance() => time = Engine._frame * FRAME;
        internal static void Reset() => time = 0;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity gives the current window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class SystemInfo
    {
        static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim('\0', ' ', '\n') : null;

        public static string deviceName => Environment.MachineName;
        public static string deviceModel => Read("/sys/class/dmi/id/product_name") ?? Read("/proc/device-tree/model") ?? "Unknown";
        public static string deviceUniqueIdentifier => Read("/etc/machine-id") ?? "n/a";
        public static string graphicsDeviceName => "Null Device";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static string graphicsDeviceVendor => "";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        // Textures live in main memory here, so the graphics memory is the system's.
        public static int graphicsMemorySize => systemMemorySize;
        public static int graphicsShaderLevel => 50;
        public static int maxTextureSize => 16384;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => File.Exists("/proc/cpuinfo")
            ? File.ReadLines("/proc/cpuinfo").Where(l => l.StartsWith("model name")).Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault()
              ?? RuntimeInformation.ProcessArchitecture.ToString()
            : RuntimeInformation.ProcessArchitecture.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
    }
}
