/*
 * Plays sample and test scripts on the stub engine and checks what they leave in files, logs,
 * textures and transforms. Play points Host.Out at a shared StringWriter and Host.In at the
 * answers a file panel will read. It then boots the script and feeds console lines. Each test
 * instance owns a temporary folder, and Dispose deletes it. OpenCLSobel instead runs in a child
 * Player process, fed through standard input, and returns a PNG of its result.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Samples
{
    // The sample and in-engine test scenes, played as `dotnet run --project stubs/Player -- TYPE` plays them.
    public class SampleScenes : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes into its own folder.
        /// </summary>
        readonly string _folder = Directory.CreateTempSubdirectory("samples-").FullName;
        readonly StringWriter _log = new StringWriter();

        /// <summary>
        /// Deletes recursively, including every file a test wrote.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        // Boots the scene, which runs its first frame (the scripts' Start), then the console lines; answers feed the file panels.
        GameObject Play(Type script, string answers, params string[] lines)
        {
            // Output and answers must be set before Boot, because the first frame's Start already
            // logs and may read.
            Host.Out = _log;
            Host.In = new StringReader(answers);
            GameObject root = PlayerHost.Boot(script);
            // These lines run only after the boot frame.
            foreach (string line in lines) Host.Execute(line);
            return root;
        }

        /// <summary>
        /// Returns the path so a test can pass it straight on as a panel answer.
        /// </summary>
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
            // The answer is the path the save panel hands to the script.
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
            // (99, 0) is the last pixel of the first row.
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
            // Paths are joined with ';' and given as b then a. "twoone" shows the files are joined
            // in the order picked, not by name.
            string answer = Write("b.txt", "two") + ";" + Write("a.txt", "one");
            GameObject root = Play(typeof(CanvasSampleOpenFileTextMultiple), answer, "click CanvasSampleOpenFileTextMultiple", "frames 1");
            Assert.Equal("twoone", root.transform.Find("output").GetComponent<Text>().text);
        }

        // DICOM test scenes, on the two slices in Assets/Tests/Dicom.

        [Fact]
        public void DicomLoadingTestShowsTheFirstFrameOnThePlane()
        {
            GameObject root = Play(typeof(DicomLoadingTest), Path.Combine(Application.dataPath, "Tests", "Dicom", "slice1.dcm"));
            // Dropping "\r" makes the check independent of the platform's line endings.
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
            // Each acquisition holds one of the two slices, while both share series 3.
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
            // Any failed check logs an error, so no "Error" anywhere in the log means every check
            // passed.
            Assert.DoesNotContain("Error", _log.ToString());
        }

        // OpenCLSobel's GPU is Oclgrind's, through OCL_ICD_VENDORS, which ocl-icd reads once a process: the Player plays it alone.

        [Fact]
        public void OpenCLSobelShowsTheWebcamFramesEdgeInWhite()
        {
            // A 640×480 frame, black for x < 320 and white from 320 on, so there is one vertical
            // edge.
            var step = new Texture2D(640, 480);
            for (int y = 0; y < 480; y++)
                for (int x = 0; x < 640; x++) step.SetPixel(x, y, x < 320 ? Color.black : Color.white);
            string frame = Path.Combine(_folder, "step.png"), shown = Path.Combine(_folder, "sobel.png");
            File.WriteAllBytes(frame, step.EncodeToPNG());
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(typeof(PlayerHost).Assembly.Location);
            start.ArgumentList.Add("OpenCLSobel");
            // The variable is set only in the child's environment, so this process's OpenCL setup
            // is untouched.
            start.Environment["OCL_ICD_VENDORS"] = Path.Combine(Application.dataPath, "..", "stubs", "GPU");
            using (Process player = Process.Start(start))
            {
                // Loads the frame as the webcam image, plays two frames, saves ResultGameObject's
                // image, then quits. Closing the input ends the script.
                player.StandardInput.Write("webcam \"" + frame + "\"\nframes 2\npng ResultGameObject \"" + shown + "\"\nquit\n");
                player.StandardInput.Close();
                // Reading all output before WaitForExit keeps a full pipe from blocking the child.
                string log = player.StandardOutput.ReadToEnd();
                player.WaitForExit();
                Assert.Contains("GPU Context succesfully created!", log);
                Assert.DoesNotContain("Error", log);
            }
            var result = new Texture2D(1, 1);
            Assert.True(result.LoadImage(File.ReadAllBytes(shown)));
            for (int y = 0; y < 480; y++)
                for (int x = 0; x < 640; x++)
                    Assert.Equal(x == 319 || x == 320 ? Color.white : Color.black, result.GetPixel(x, y));
        }

        // Scripts that log once or change the scene, played alone as README.md's "Sample and test scripts" lists them.

        [Fact]
        public void EnableTestLogsItsEnabling()
        {
            Play(typeof(EnableTest), "");
            // Trim drops the line ending after the single log line.
            Assert.Equal("EnableTest enabled", _log.ToString().Trim());
        }

        [Fact]
        public void DetectHardwareTestLogsTheMachinesValues()
        {
            Play(typeof(DetectHardwareTest), "");
            string[] lines = _log.ToString().Replace("\r", "").Split('\n');
            Assert.Equal((Environment.MachineName, "Null Device", "Null"), (lines[0], lines[3], lines[4]));
            // Shifting by 20 turns bytes into mebibytes: 8 GiB gives 8192.
            string memory = (GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20).ToString();
            Assert.Equal((RuntimeInformation.OSDescription, Environment.ProcessorCount.ToString(), memory), (lines[11], lines[12], lines[14]));
        }

        [Fact]
        public void IDLookupTableTestsLogTwoIdsThenTwoIndices()
        {
            Play(typeof(IDLookupTableTests), "");
            Assert.Equal("65538\n65539\n3\n2\n", _log.ToString().Replace("\r", ""));
        }

        [Fact]
        public void WireframeTestDrawsTheSphereAsALineStrip()
        {
            Play(typeof(WireframeTest), "");
            // The ray runs from z = -5 along +z, and the hit object's mesh is the sphere's.
            Physics.Raycast(new Ray(new Vector3(0, 0, -5), Vector3.forward), out RaycastHit sphere);
            Mesh mesh = sphere.collider.GetComponent<MeshFilter>().mesh;
            // The stand-in Mesh has no GetTopology: its submeshes are read from its field.
            var submeshes = (IList)typeof(Mesh).GetField("_submeshes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mesh);
            // Each submesh is an (indices, topology) pair, so the first one's topology is read.
            Assert.Equal(MeshTopology.LineStrip, (((int[], MeshTopology))submeshes[0]).Item2);
        }

        [Fact]
        public void MoveGameObjectIsOneRadianRoundAfterASecond()
        {
            // The first frame places it at theta 0; each of the 60 more adds 1/60 s.
            Vector3 at = Play(typeof(MoveGameObject), "", "frames 60").transform.position;
            // The object circles at radius 0.5, so after 1 radian it is at (sin 1, cos 1, 0) ×
            // 0.5.
            Assert.True(Vector3.Distance(at, new Vector3(Mathf.Sin(1), Mathf.Cos(1), 0) * 0.5f) < 1e-5f);
        }

        [Fact]
        public void KeyboardMouseNavigationMovesTheCameraOneUnitForward()
        {
            Play(typeof(KeyboardMouseNavigation), "");
            Transform camera = Camera.main.transform;
            // The target is one unit ahead along the camera's view at the start.
            Vector3 start = camera.position + camera.forward;
            Host.Execute("key W down");
            Host.Execute("frames 59");
            Host.Execute("key W up");
            Assert.True(Vector3.Distance(camera.position, start) < 1e-4f);
        }

        [Fact]
        public void MouseballRotationTestTurnsTheObjectAndEasesTheCameraBack()
        {
            // Drags with button 0 from the screen centre (960, 540) to (1000, 560).
            GameObject root = Play(typeof(Diva.Scene.MouseballRotationTest), "", "mouse 960 540", "mouse button 0 down", "mouse 1000 560", "mouse button 0 up");
            Assert.NotEqual(Quaternion.identity, root.transform.rotation);
            Host.Execute("frames 120");
            // After 120 more frames the camera must have eased back onto the -z axis at distance
            // √101.
            Assert.True(Vector3.Distance(Camera.main.transform.position, new Vector3(0, 0, -Mathf.Sqrt(101))) < 1e-3f);
        }

        [Fact]
        public void LinkToGameObjectSitsInFrontOfItsTargetFacingTheCamera()
        {
            // The target is the transform of EventSystem.current, which the label links to.
            Transform label = Play(typeof(LinkToGameObject), "").transform, target = EventSystem.current.transform;
            Vector3 toward = (Camera.main.transform.position - target.position).normalized;
            // The label stays 1/50 unit in front of the target, toward the camera.
            Assert.True(Vector3.Distance(label.position, target.position + toward / 50) < 1e-6f);
            Assert.True(Vector3.Distance(label.forward, toward) < 1e-5f);
        }

        [Fact]
        public void NewIndicatorArrowTurnsTowardItsTargetInTheViewsPlane()
        {
            Transform arrow = Play(typeof(NewIndicatorArrow), "").GetComponent<NewIndicatorArrow>()._arrow.transform;
            // The arrow's right axis must point along (3, 2, 0), normalised.
            Assert.True(Vector3.Distance(arrow.right, new Vector3(3, 2, 0).normalized) < 1e-4f);
        }
    }
}
