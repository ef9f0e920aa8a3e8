using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Diva;
using Diva.Export;
using Diva.Scene;
using Diva.Scene.Measure.Ruler;
using Diva.Scene.Measure.Volumetry;
using Diva.Utilities;
using Diva.Volume;
using LibTiff;
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Scene
{
    // The scene as the start builds it: Globals._camera, the point-cloud manager, ContextScene with the
    // camera rig, then a render volume of a 100x64x40 8-bit stack.
    public class ContextSceneJobs : IDisposable
    {
        const uint W = 100, H = 64, D = 40;
        readonly ContextScene<Diva.Volume.Volume> _scene;
        readonly Diva.Volume.Volume _volume = new Diva.Volume.Volume { _render_resource_handle = new RenderResourceHandle() };

        public ContextSceneJobs()
        {
            Host.Out = new StringWriter();
            PlayerHost.Boot(typeof(EnableTest));
            Globals._camera = Camera.main;
            UnityEngine.Object.Instantiate(Resources.Load("Diva/Trajectories/Trajectories"));
            _scene = new ContextScene<Diva.Volume.Volume>(Resources.Load("Diva/Scene/VR/CameraRig") as GameObject);
        }

        // The VR status is a static of Globals: a test that switches VR on must not leave it on for the next one.
        public void Dispose()
        {
            Globals.SetVRStatus(false);
        }

        static byte Value(int x, int y, int z) => (byte)(20 + (x + 3 * y + 7 * z) % 200);

        RenderResourceHandle Create(Func<int, int, int, byte> value, float voxel_x = 1, float voxel_y = 1, float voxel_z = 1)
        {
            byte[] data = new byte[W * H * D];
            for (int z = 0; z < D; z++)
                for (int y = 0; y < H; y++)
                    for (int x = 0; x < W; x++)
                        data[(z * H + y) * W + x] = value(x, y, z);
            VisualizationParameters parameters = new VisualizationParameters { _scale_x = 1, _scale_y = 1, _scale_z = 1, _scale_factor = 1, _ambient = 0.5f, _diffuse = 0.5f, _steps = 100 };
            Assert.Equal(0, _scene.CreateRenderVolume(W, H, D, voxel_x, voxel_y, voxel_z, 1, 1, 8, _volume, data, parameters, ref _volume._render_resource_handle));
            Host.Execute("frames 1");
            return _volume._render_resource_handle;
        }

        // The red channel of a 64^3 brick texel.
        static byte Texel(RenderVolume<Diva.Volume.Volume> volume, int brick, int x, int y, int z) => ((Color32)volume._textures[brick].GetPixels()[(z * 64 + y) * 64 + x]).r;

        [Fact]
        public void AVolumeIsCutIntoOverlappingBricksWhoseTexturesHoldItsData()
        {
            RenderResourceHandle handle = Create(Value);
            RenderVolume<Diva.Volume.Volume> volume = _scene._render_volumes[handle._system_id];

            Assert.Equal(RenderResourceType.Volume, handle._type);
            Assert.Equal(new uint[] { 0, 1 }, volume._brick_indices);
            Assert.Equal(Value(0, 0, 0), Texel(volume, 0, 0, 0, 0));
            Assert.Equal(Value(17, 63, 5), Texel(volume, 0, 17, 63, 5));
            Assert.Equal(Value(63, 10, 39), Texel(volume, 0, 63, 10, 39));
            Assert.Equal(0, Texel(volume, 0, 5, 5, 40));
            // Neighbouring bricks share a layer: the second starts at the first's last column.
            Assert.Equal(Value(63, 5, 7), Texel(volume, 1, 0, 5, 7));
            Assert.Equal(Value(99, 5, 7), Texel(volume, 1, 36, 5, 7));
            Assert.Equal(0, Texel(volume, 1, 37, 5, 7));
        }

        [Fact]
        public void ABrickWithNoValueAboveTheThresholdIsLeftOut()
        {
            RenderResourceHandle handle = Create((x, y, z) => x < 64 ? (byte)12 : Value(x, y, z));
            RenderVolume<Diva.Volume.Volume> volume = _scene._render_volumes[handle._system_id];

            Assert.Equal(new uint[] { 1 }, volume._brick_indices);
            Assert.Equal(12, Texel(volume, 0, 0, 5, 7));
            Assert.Equal(Value(64, 5, 7), Texel(volume, 0, 1, 5, 7));
        }

        // The master (right) controller at a voxel of the volume, as the console's `vr pose` places it.
        void Touch(Vector3 voxel)
        {
            Transform box = _scene._render_volumes[0]._surrounding_box.transform;
            Vector3 world = box.localToWorldMatrix.MultiplyPoint3x4(Diva.Utilities.Math.VolumeToLocalPosition(voxel, W, H, D));
            Vector3 pose = world - _scene._steamvr_camera_rig_gameobject.transform.position - Globals._controller_offset_vector.z * Vector3.forward;
            Host.Execute(FormattableString.Invariant($"vr pose RightHand {pose.x} {pose.y} {pose.z}"));
            // The volume's box reads the hand's new place in the frame after the hand moves.
            Host.Execute("frames 1");
        }

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);

        // Volumetry has no VR menu button, so the console cannot reach it: its spheres are placed here, with a ruler, both
        // measured in the voxel size's units: (50, 32, 0) voxels of 0.5 x 0.5 x 2.
        [Fact]
        public void VolumetryAndRulerMeasureInTheVoxelSizesUnits()
        {
            RenderResourceHandle handle = Create(Value, 0.5f, 0.5f, 2);
            _scene.OnVREnabled += () => { };
            _scene.EnableVR();
            Host.Execute("frames 2");
            Vector3 a = new Vector3(25, 16, 10);
            float length = Vector3.Magnitude(new Vector3(25, 16, 0));

            Touch(a);
            _scene.RulerConnect(handle);
            _scene.VolumetryConnect(handle);
            Touch(new Vector3(75, 48, 10));
            _scene.RulerConnect(handle);
            _scene.RulerFinish(handle);
            _scene.VolumetryConnect(handle);

            RulerSegment[] rulers = null;
            Assert.Equal(0, _scene.GetRulers(handle, ref rulers));
            Assert.Equal(length, rulers.Single()._line_scripts.Single()._line_length, 2);
            Diva.Scene.Measure.Volumetry.Volumetry[] volumetry = null;
            Assert.Equal(0, _scene.GetVolumetry(handle, ref volumetry));
            Near(a, volumetry[0]._ellipsoids.Single()._volume_position);
            Assert.Equal(length, volumetry[0]._ellipsoids.Single()._radius, 2);
        }

        internal static byte[] ReadStack(string path, uint width = W, uint height = H, uint depth = D)
        {
            byte[] data = new byte[width * height * depth];
            TIFFFile file = Wrapper.TIFFOpen(path, "r");
            IntPtr percentage = Marshal.AllocHGlobal(4);
            Assert.Equal(0, TIFF.LoadStack(file, (int)width, height, depth, 0, data, percentage));
            Marshal.FreeHGlobal(percentage);
            Wrapper.TIFFClose(file);
            return data;
        }
    }
}
