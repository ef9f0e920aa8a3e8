using System;
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Samples
{
    // The sample and in-engine test scenes, played as `dotnet run --project stubs/Player -- TYPE` plays them.
    public class SampleScenes : IDisposable
    {
        readonly string _folder = Directory.CreateTempSubdirectory("samples-").FullName;
        readonly StringWriter _log = new StringWriter();

        public void Dispose() => Directory.Delete(_folder, true);

        // Boots the scene, runs its first frame (the scripts' Start), then the console lines; answers feed the file panels.
        GameObject Play(Type script, string answers, params string[] lines)
        {
            Host.Out = _log;
            Host.In = new StringReader(answers);
            GameObject root = PlayerHost.Boot(script);
            Host.Execute("frames 1");
            foreach (string line in lines) Host.Execute(line);
            return root;
        }

        string Write(string name, string text)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        // Canvas samples: a Button whose click opens a file panel.

        [Fact]
        public void SaveFileTextWritesItsTextToThePickedPath()
        {
            string path = Path.Combine(_folder, "sample.txt");
            Play(typeof(CanvasSampleSaveFileText), path, "click CanvasSampleSaveFileText");
            Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(path));
        }

        [Fact]
        public void SaveFileImageWritesARedPng()
        {
            string path = Path.Combine(_folder, "sample.png");
            Play(typeof(CanvasSampleSaveFileImage), path, "click CanvasSampleSaveFileImage");
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(path)));
            Assert.Equal((100, 100), (png.width, png.height));
            Assert.Equal(Color.red, png.GetPixel(99, 0));
        }

        [Fact]
        public void OpenFileImageShowsThePickedPng()
        {
            var image = new Texture2D(3, 2);
            image.SetPixel(2, 1, Color.blue);
            string path = Path.Combine(_folder, "picked.png");
            File.WriteAllBytes(path, image.EncodeToPNG());
            GameObject root = Play(typeof(CanvasSampleOpenFileImage), path, "click CanvasSampleOpenFileImage");
            var shown = (Texture2D)root.transform.Find("output").GetComponent<RawImage>().texture;
            Assert.Equal((3, 2), (shown.width, shown.height));
            Assert.Equal(Color.blue, shown.GetPixel(2, 1));
        }

        [Fact]
        public void OpenFileTextShowsThePickedFile()
        {
            GameObject root = Play(typeof(CanvasSampleOpenFileText), Write("a.txt", "first line\nsecond"), "click CanvasSampleOpenFileText");
            Assert.Equal("first line\nsecond", root.transform.Find("output").GetComponent<Text>().text);
        }

        [Fact]
        public void OpenFileTextMultipleJoinsTheFilesInTheirOrder()
        {
            string answer = Write("b.txt", "two") + ";" + Write("a.txt", "one");
            GameObject root = Play(typeof(CanvasSampleOpenFileTextMultiple), answer, "click CanvasSampleOpenFileTextMultiple", "frames 1");
            Assert.Equal("twoone", root.transform.Find("output").GetComponent<Text>().text);
        }

        // DICOM test scenes, on the two slices in Assets/Tests/Dicom.

        [Fact]
        public void DicomLoadingTestShowsTheFirstFrameOnThePlane()
        {
            GameObject root = Play(typeof(DicomLoadingTest), Path.Combine(Application.dataPath, "Tests", "Dicom", "slice1.dcm"));
            Assert.Contains("series number 3\nacquisition number 1\nnumber of pixels = 32\n", _log.ToString().Replace("\r", ""));
            var shown = (Texture2D)root.transform.Find("_plane").GetComponent<MeshRenderer>().material.GetTexture("_MainTex");
            Assert.Equal((4, 4), (shown.width, shown.height));
            // Voxel 0 is 0 and voxel 1 is 4: the low byte is the grey value's whole part.
            Assert.Equal((Color.black, Color.white), (shown.GetPixel(0, 0), shown.GetPixel(1, 0)));
        }

        [Fact]
        public void DicomFolderLoadingTestCountsTheFilesPerAcquisitionAndSeries()
        {
            Play(typeof(DicomFolderLoadingTest), Path.Combine(Application.dataPath, "Tests", "Dicom"));
            string log = _log.ToString();
            Assert.Contains("Acquisition 1\t1", log);
            Assert.Contains("Acquisition 2\t1", log);
            Assert.Contains("Series 3\t2", log);
        }

        // Self-test: each failed check of the pool logs an error.

        [Fact]
        public void GameObjectPoolTestsPassItsChecks()
        {
            Play(typeof(GameObjectPoolTests), "");
            Assert.Contains("Pool doubled its capacity.", _log.ToString());
            Assert.DoesNotContain("Error", _log.ToString());
        }
    }
}
