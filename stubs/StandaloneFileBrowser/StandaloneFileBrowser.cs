// Stands in for StandaloneFileBrowser (SFB): the panels ask on the console (Host.Out) and read the answer from Host.In.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class StandaloneFileBrowser
    {
        // A cancelled panel gives an empty array.
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            return OpenFilePanel(title, directory, string.IsNullOrEmpty(extension) ? null : new[] { new ExtensionFilter("", extension) }, multiselect);
        }

        public static void OpenFilePanelAsync(string title, string directory, string extension, bool multiselect, Action<string[]> cb)
        {
            cb(OpenFilePanel(title, directory, extension, multiselect));
        }

        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb)
        {
            cb(OpenFilePanel(title, directory, extensions, multiselect));
        }

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            return Ask("Open folder", title, directory, "", multiselect);
        }

        public static void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb)
        {
            cb(OpenFolderPanel(title, directory, multiselect));
        }

        // A cancelled panel gives an empty string.
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string name = string.IsNullOrEmpty(extension) ? defaultName : defaultName + "." + extension;
            // The default name is only printed: an empty line cancels instead of accepting it, as
            // a native panel's prefilled name would be.
            return Ask("Save file", title, directory, " [" + name + "]", false).FirstOrDefault() ?? "";
        }

        public static void SaveFilePanelAsync(string title, string directory, string defaultName, string extension, Action<string> cb)
        {
            cb(SaveFilePanel(title, directory, defaultName, extension));
        }

        private static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            string filters = extensions == null ? "" : " (" + string.Join("; ", extensions.Select(e => (string.IsNullOrWhiteSpace(e.Name) ? "" : e.Name.Trim() + ": ") + string.Join(", ", e.Extensions))) + ")";
            return Ask(multiselect ? "Open files" : "Open file", title, directory, filters, multiselect);
        }

        // One line answers: paths separated by ';', an empty line or the end of input cancels.
        private static string[] Ask(string kind, string title, string directory, string details, bool multiselect)
        {
            Host.Out.WriteLine(kind + ": " + title + details + (string.IsNullOrEmpty(directory) ? "" : " in " + directory));
            // A panel gives full paths; a relative answer is taken from the working directory.
            string[] paths = (Host.In.ReadLine() ?? "").Split(';').Select(p => p.Trim()).Where(p => p.Length > 0).Select(Path.GetFullPath).ToArray();
            return multiselect ? paths : paths.Take(1).ToArray();
        }
    }
}
