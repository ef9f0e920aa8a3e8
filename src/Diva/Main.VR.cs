using System.IO;
using System.Linq;
using UnityEngine;
using Diva.Interface;

namespace Diva
{
    /// <summary>
    /// The VR side's screen captures: a grip saves the PNG into the volume's export folder and lists it in the
    /// volume's screen capture panel, whose delete button removes it from the scene and the folder.
    /// </summary>
    public partial class Main
    {
        partial void StartVR()
        {
            _context_scene.OnSaveScreenCaptureToPNG += (handle, texture, name) =>
            {
                string folder = _context_export.GetExportPath(_volumes[handle._system_id]._volume_data);
                Directory.CreateDirectory(folder);
                _context_export.SaveScreenCapturePNG((Texture2D)texture, _volumes[handle._system_id]._volume_data, (string)name);
                // The capture's entry keeps its full path, as the saved list does: its deletion uses it.
                _context_scene.GetViewInstance(handle)._screen_captures_instance._screen_capture.Last()._file_path = folder + "/" + name;
            };
            _context_scene.OnScreenCapturePanelUpdate += (handle, paths, textures) => Annotate(handle, WidgetType.ScreenCapture, new ScreenCaptureData { _file_paths = (string[])paths, _capture_textures = (Texture2D[])textures });
            _context_interface.OnScreenCaptureDelete += (volume, path) =>
            {
                _context_scene.ScreenCaptureRemove(volume._render_resource_handle, path);
                _context_export.ScreenCaptureDelete(volume._volume_data, path);
            };
        }
    }
}
