using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Diva.Scene.View.ScreenCapture
{
    /// <summary>
    /// The volume's screen captures, by file path, with their textures, and a holder that shows
    /// the latest capture in the scene. ContextScene raises the event that writes the PNG.
    /// </summary>
    public class ScreenCaptureInstance : VRFunction
    {
        [System.Serializable]
        public class Capture
        {
            public string _file_path;
            public Texture2D _texture;
        }

        [Header("Screen Capture Specific")]
        public List<Capture> _screen_capture = new List<Capture>();
        private GameObject _screenshot_holder;

        public override void Setup()
        {
            _root_gameobject.transform.SetParent(transform);
            _screenshot_holder = GameObject.CreatePrimitive(PrimitiveType.Quad);
            _screenshot_holder.name = "Screenshot Holder";
            _screenshot_holder.GetComponent<Collider>().enabled = false;
            _screenshot_holder.transform.SetParent(_root_gameobject.transform);
            _screenshot_holder.SetActive(false);
        }

        /// <summary>
        /// Hidden before a capture is taken, so the capture does not show it.
        /// </summary>
        public void DisableScreenshotHolder()
        {
            _screenshot_holder.SetActive(false);
        }

        /// <summary>
        /// Keeps the capture under its file name and shows it on the holder, at its aspect ratio.
        /// </summary>
        public void SaveScreenCapture(string file_path, Texture2D texture)
        {
            _screen_capture.Add(new Capture { _file_path = file_path, _texture = texture });
            _screenshot_holder.GetComponent<MeshRenderer>().material.SetTexture(Constants.SHADER_ID_MAIN_TEX, texture);
            _screenshot_holder.transform.localScale = new Vector3(0.2f, 0.2f * texture.height / texture.width, 1f);
            _screenshot_holder.SetActive(true);
        }

        /// <summary>
        /// Replaces the captures with the PNG files given; paths whose file is gone are skipped.
        /// </summary>
        public void LoadScreenCaptures(string[] file_paths)
        {
            _screen_capture.Clear();
            foreach (string file_path in file_paths.Where(File.Exists))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file_path));
                _screen_capture.Add(new Capture { _file_path = file_path, _texture = texture });
            }
        }

        public void RemoveScreenCapture(string file_path)
        {
            _screen_capture.RemoveAll(capture => capture._file_path == file_path);
        }

        public void GetScreenCaptures(ref string[] paths, ref Texture2D[] textures)
        {
            paths = _screen_capture.Select(capture => capture._file_path).ToArray();
            textures = _screen_capture.Select(capture => capture._texture).ToArray();
        }
    }
}
