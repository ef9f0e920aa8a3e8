/*
 * Loads a fixed list of white 256-pixel icon textures from Unity Resources into a static
 * dictionary keyed by each path's file name, then adds a one-pixel transparent texture under
 * "empty", and serves these textures by name or by widget type. Constructing an IconCache fills
 * the shared dictionary, and the static lookups read that same dictionary, so they only find icons
 * after a constructor has run. Each new construction replaces the dictionary with a fresh one. The
 * name lookups report a missing key as null or -1. The widget-type lookup maps each handled type
 * to a fixed key and returns null for any other type.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


namespace Diva.Interface
{
    /// <summary>
    /// Also holds a static table pairing widget types with menus; every widget type in that table
    /// has a case in GetIcon(WidgetType), so each of those widgets resolves to an icon key.
    /// </summary>
    internal class IconCache
    {
        // Widgets that are shown, with the menu they belong to
        public static readonly KeyValuePair<WidgetType, WidgetMenu>[] _active_widgets =
        {
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Information, WidgetMenu.Information),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Player, WidgetMenu.Information),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Parameters, WidgetMenu.Information),

            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Channel1, WidgetMenu.Volume),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Channel2, WidgetMenu.Volume),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Channel3, WidgetMenu.Volume),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Channel4, WidgetMenu.Volume),

            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Annotations, WidgetMenu.View),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.DesktopClipper, WidgetMenu.View),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.ScreenCapture, WidgetMenu.View),

            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Counter, WidgetMenu.VRAnnotations),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Ruler, WidgetMenu.VRAnnotations),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.Tagger, WidgetMenu.VRAnnotations),

            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.VoxelLearning, WidgetMenu.Advanced),
            new KeyValuePair<WidgetType, WidgetMenu>(WidgetType.PointCloudTrajectory, WidgetMenu.Advanced)
        };

        /// <summary>
        /// Shared by all instances and the static lookups, and null until the first construction.
        /// Keys are file names without the directory, so "Images/Icons/256-white/tag" is stored as
        /// "tag", and file names in the path list must be unique.
        /// </summary>
        static Dictionary<string, Texture2D> _filename_icons_dictionary;


        // Stores all the icons, so that they can be retrieved efficiently
        string[] _paths =
        {
            // Menu
            "Images/Icons/256-white/file-o",
            "Images/Icons/256-white/arrows",
            "Images/Icons/256-white/play-circle-o",
            "Images/Icons/256-white/desktop",
            "Images/Icons/256-white/laser",

            // Widgets            
            "Images/Icons/256-white/tag",
            "Images/Icons/256-white/scissor",
            "Images/Icons/256-white/scissors",
            "Images/Icons/256-white/cube",
            "Images/Icons/256-white/external-link-alt",
            "Images/Icons/256-white/backward",
            "Images/Icons/256-white/eye",
            "Images/Icons/256-white/forward",
            "Images/Icons/256-white/hdd-o",
            "Images/Icons/256-white/info",
            "Images/Icons/256-white/pause",
            "Images/Icons/256-white/pause-circle-o",
            "Images/Icons/256-white/play",
            "Images/Icons/256-white/save",
            "Images/Icons/256-white/steam",
            "Images/Icons/256-white/time-circle",

            "Images/Icons/256-white/measure",
            "Images/Icons/256-white/interact",
            "Images/Icons/256-white/close",

            "Images/Icons/256-white/flashlight",
            "Images/Icons/256-white/sampling_planes",
            "Images/Icons/256-white/ruler",
            "Images/Icons/256-white/counter",
            "Images/Icons/256-white/projections",
            "Images/Icons/256-white/tagging",
            "Images/Icons/256-white/convex_hull",
            "Images/Icons/256-white/film",
            "Images/Icons/256-white/spline",
            

            // Misc
            "Images/Icons/256-white/eraser",
            "Images/Icons/256-white/selector",
            "Images/Icons/256-white/size",
            
            "Images/Icons/256-white/2f",
            "Images/Icons/256-white/2d",
            "Images/Icons/256-white/about",
            "Images/Icons/256-white/arrow",
            "Images/Icons/256-white/avg_projection",
            "Images/Icons/256-white/circle",
            "Images/Icons/256-white/classification",
            "Images/Icons/256-white/camera",
            "Images/Icons/256-white/clock",
            "Images/Icons/256-white/communication",
            "Images/Icons/256-white/conditions",
            "Images/Icons/256-white/connect",
            "Images/Icons/256-white/credits",
            "Images/Icons/256-white/crop",
            "Images/Icons/256-white/csv",
            "Images/Icons/256-white/curve",
            "Images/Icons/256-white/cylinder",
            "Images/Icons/256-white/desktop_clipper",
            "Images/Icons/256-white/dicom",
            "Images/Icons/256-white/features",
            "Images/Icons/256-white/filter",
            "Images/Icons/256-white/finish",
            "Images/Icons/256-white/gaussian-spot",
            "Images/Icons/256-white/grid",
            "Images/Icons/256-white/headset",
            "Images/Icons/256-white/height",
            "Images/Icons/256-white/html",
            "Images/Icons/256-white/i",
            "Images/Icons/256-white/infer",
            "Images/Icons/256-white/json",
            "Images/Icons/256-white/lh",
            "Images/Icons/256-white/lines",
            "Images/Icons/256-white/mask",
            "Images/Icons/256-white/max_projection",
            "Images/Icons/256-white/md",
            "Images/Icons/256-white/min_projection",
            "Images/Icons/256-white/minus",
            "Images/Icons/256-white/notch",
            "Images/Icons/256-white/parameters",
            "Images/Icons/256-white/patient",
            "Images/Icons/256-white/planar",
            "Images/Icons/256-white/plus",
            "Images/Icons/256-white/profiler",
            "Images/Icons/256-white/python",
            "Images/Icons/256-white/question_mark",
            "Images/Icons/256-white/radius",
            "Images/Icons/256-white/redo",
            "Images/Icons/256-white/results",
            "Images/Icons/256-white/ring",
            "Images/Icons/256-white/sphere",
            "Images/Icons/256-white/study_info",
            "Images/Icons/256-white/sum_projection",
            "Images/Icons/256-white/tiff",
            "Images/Icons/256-white/times-circle",
            "Images/Icons/256-white/toggle_off",
            "Images/Icons/256-white/toggle_on",
            "Images/Icons/256-white/training",
            "Images/Icons/256-white/triangle",
            "Images/Icons/256-white/undo",
            "Images/Icons/256-white/upload",
            "Images/Icons/256-white/vr",
            "Images/Icons/256-white/vr-controller",
            "Images/Icons/256-white/vr-zeromq",
            "Images/Icons/256-white/volume-box",
            "Images/Icons/256-white/volume-box-icon",
            "Images/Icons/256-white/volume-spheres",
            "Images/Icons/256-white/volume-grids",
            "Images/Icons/256-white/reset",
            "Images/Icons/256-white/summary",

            "Images/Icons/256-white/channel1",
            "Images/Icons/256-white/channel2",
            "Images/Icons/256-white/channel3",
            "Images/Icons/256-white/channel4",

            "Images/Icons/256-white/r",
            "Images/Icons/256-white/l",

            "Images/Icons/256-white/ellipsoid"
        };
        

        /// <summary>
        /// Loads every path in the list, then adds the transparent placeholder.
        /// </summary>
        public IconCache()
        {
            // Replaces any dictionary from an earlier construction, so textures loaded before are
            // no longer reachable through the static lookups.
            _filename_icons_dictionary = new Dictionary<string, Texture2D>();

            // Add sprites
            int num_sprites = _paths.Length;
            for (var i = 0; i < num_sprites; i++)
            {
                // GetFileName keeps the text after the last '/', and since the paths carry no
                // extension the key is the bare name, e.g. "volume-box-icon".
                string filename = Path.GetFileName(_paths[i]);
                // Resources.Load takes a path relative to a Resources folder without extension; it
                // gives null when no asset is found, the "as" cast gives null for a non-texture,
                // and that null is stored, so a key can exist with a null value.
                var sprite = Resources.Load(_paths[i], typeof(Texture2D)) as Texture2D;
                // Add throws ArgumentException on a repeated key, so two paths ending in the same
                // name would abort construction; "scissor" and "scissors" are distinct keys.
                _filename_icons_dictionary.Add(filename, sprite);
            }

            // Add the empty (transparent version)
            Texture2D tex_empty = new Texture2D(1, 1);
            // Color.clear is fully transparent, giving a placeholder that draws nothing.
            tex_empty.SetPixel(0, 0, Color.clear);
            // Apply uploads the changed pixel to the GPU; without it the cleared pixel would not
            // show when the texture is drawn.
            tex_empty.Apply();
            // Added after the loop, so a path whose file name is "empty" would make this Add
            // throw.
            _filename_icons_dictionary.Add("empty", tex_empty);
        }

        /// <summary>
        /// Status-code form of the name lookup; it reads the shared static dictionary, so any
        /// instance sees icons loaded by the most recent construction.
        /// </summary>
        public int GetIcon(string icon, out Texture2D texture)
        {
            // Matches the exact key with the default case-sensitive string comparer; a null name
            // makes ContainsKey throw ArgumentNullException.
            if (_filename_icons_dictionary.ContainsKey(icon))
            {
                // A 0 result can still hand back a null texture when the resource failed to load.
                texture = _filename_icons_dictionary[icon];
                return 0;
            }

            // The out parameter must be assigned on every path, so it is cleared before signalling
            // a miss with -1.
            texture = null;
            return -1;
        }

        /// <summary>
        /// Can be called before any IconCache exists; it then returns null instead of touching the
        /// missing dictionary.
        /// </summary>
        public static Texture2D GetIcon(string icon)
        {
            if (_filename_icons_dictionary == null)
            {
                return null;
            }

            // A null name throws here, as ContainsKey rejects null keys.
            if (_filename_icons_dictionary.ContainsKey(icon))
            {
                return _filename_icons_dictionary[icon];
            }

            // An unknown name gives the same null as an unbuilt cache, so callers cannot tell the
            // two apart.
            return null;
        }

        /// <summary>
        /// Maps widget types to fixed file-name keys and indexes the dictionary directly, so an
        /// IconCache must be constructed first or a NullReferenceException follows, and a key
        /// absent from the path list would throw KeyNotFoundException; every key used below is in
        /// that list.
        /// </summary>
        public static Texture2D GetIcon(WidgetType widget_type)
        {
            switch (widget_type)
            {
                case WidgetType.BasicClipper:
                    // BasicClipper uses the singular "scissor", while Clipper below uses
                    // "scissors".
                    return _filename_icons_dictionary["scissor"];
                case WidgetType.Clipper:
                    return _filename_icons_dictionary["scissors"];
                case WidgetType.DesktopClipper:
                    return _filename_icons_dictionary["desktop_clipper"];
                case WidgetType.Spline:
                    return _filename_icons_dictionary["spline"];
                case WidgetType.Tagger:
                    return _filename_icons_dictionary["tagging"];
                case WidgetType.Counter:
                    return _filename_icons_dictionary["counter"];
                case WidgetType.Ruler:
                    return _filename_icons_dictionary["ruler"];
                case WidgetType.Selector:
                    return _filename_icons_dictionary["selector"];
                case WidgetType.Sampler:
                    // Sampler, BasicSampler and Viewer2D all share "sampling_planes", so they
                    // return the same Texture2D object.
                    return _filename_icons_dictionary["sampling_planes"];
                case WidgetType.BasicSampler:
                    return _filename_icons_dictionary["sampling_planes"];
                case WidgetType.Cropper:
                    return _filename_icons_dictionary["crop"];
                case WidgetType.Flashlight:
                    return _filename_icons_dictionary["flashlight"];
                case WidgetType.Grids:
                    return _filename_icons_dictionary["grid"];
                case WidgetType.Information:
                    // Information uses the "i" icon, although an "info" icon is also loaded.
                    return _filename_icons_dictionary["i"];
                case WidgetType.Profiler:
                    return _filename_icons_dictionary["profiler"];
                case WidgetType.Projections:
                    return _filename_icons_dictionary["projections"];
                case WidgetType.Scaler:
                    return _filename_icons_dictionary["size"];
                case WidgetType.OrientationLabel:
                    // OrientationLabel reuses the "external-link-alt" icon.
                    return _filename_icons_dictionary["external-link-alt"];
                case WidgetType.ScreenCapture:
                    return _filename_icons_dictionary["camera"];
                case WidgetType.TransferFunction2F:
                    return _filename_icons_dictionary["2f"];

                case WidgetType.Reset:
                    return _filename_icons_dictionary["reset"];

                case WidgetType.Annotations:
                    // Annotations uses "volume-box-icon" rather than the separately loaded
                    // "volume-box".
                    return _filename_icons_dictionary["volume-box-icon"];
                case WidgetType.Player:
                    return _filename_icons_dictionary["film"];
                case WidgetType.Filters:
                    return _filename_icons_dictionary["filter"];

                case WidgetType.Viewer2D:
                    return _filename_icons_dictionary["sampling_planes"];

                case WidgetType.VoxelLearning:
                    return _filename_icons_dictionary["features"];
                case WidgetType.PointCloudTrajectory:
                    // PointCloudTrajectory uses "volume-spheres", one of the several volume icons
                    // in the list.
                    return _filename_icons_dictionary["volume-spheres"];
                case WidgetType.Parameters:
                    return _filename_icons_dictionary["parameters"];

                // The four channel widgets map one-to-one onto "channel1" through "channel4".
                case WidgetType.Channel1:
                    return _filename_icons_dictionary["channel1"];
                case WidgetType.Channel2:
                    return _filename_icons_dictionary["channel2"];
                case WidgetType.Channel3:
                    return _filename_icons_dictionary["channel3"];
                case WidgetType.Channel4:
                    return _filename_icons_dictionary["channel4"];

                case WidgetType.Summary:
                    return _filename_icons_dictionary["summary"];

                case WidgetType.Volumetry:
                    return _filename_icons_dictionary["ellipsoid"];
                // Any widget type with no case here returns null rather than the transparent
                // "empty" texture.
                default:
                    return null;
            }
        }
    }
}
