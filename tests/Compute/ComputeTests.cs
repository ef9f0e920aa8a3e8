using System;
using System.Linq;
using System.Threading;
using Diva.Compute;
using Diva.Volume;
using Xunit;
using static Diva.Volume.FeatureType;

namespace Tests.Compute
{
    public class ComputeTests
    {
        private static readonly ContextCompute _compute = new ContextCompute();

        private static void Finish(ComputeJob job)
        {
            Assert.True(SpinWait.SpinUntil(job.IsComplete, 30000));
            job.Terminate();
            job.Cleanup();
        }

        private static VolumeData Volume(uint width, uint height, uint depth, uint channels, int bytes, int[] values)
        {
            return new VolumeData { _width = width, _height = height, _depth = depth, _samples_per_pixel = channels, _bits_per_sample = (uint)(8 * bytes), _number_of_frames = 1,
                                    _image_data = values.SelectMany(v => bytes == 1 ? new[] { (byte)v } : BitConverter.GetBytes((ushort)v)).ToArray() };
        }

        [Fact]
        public void EachFilterFamilyGivesItsDefinitionOnASmallVolume()
        {
            const int W = 5, H = 4, D = 3;
            foreach (int bytes in new[] { 1, 2 })
            {
                Random random = new Random(bytes);
                int top = (1 << (8 * bytes)) - 1;
                int[] values = Enumerable.Range(0, W * H * D).Select(_ => random.Next(top + 1)).ToArray();
                VolumeData volume = Volume(W, H, D, 1, bytes, values);
                var cases = new (FeatureType feature, int r, double sigma)[] { (PIXEL_VALUE, 0, 0), (MINIMUM_3x3x3, 1, 0), (MAXIMUM_5x5x5, 2, 0), (MEAN_3x3x3, 1, 0),
                    (STDDEV_3x3x3, 1, 0), (GAUSSIAN_SIGMA05_5x5x5, 2, 0.5), (GRADIENT_5x5x5, 2, 0), (LAPLACE_3x3x3, 1, 0), (VALUE_M_BLUR_3x3x3, 1, 0.8),
                    (MEDIAN_3x3x3, 1, 0), (ENTROPY_3x3x3, 1, 0) };
                foreach (var (feature, r, sigma) in cases)
                {
                    bool host_called = false;
                    Finish(_compute.ComputeFeature(volume, feature, (v, f, h) => { Assert.Equal(feature, f); h(v); }, v => host_called = true));
                    Assert.True(host_called);
                    for (int z = 0; z < D; z++) for (int y = 0; y < H; y++) for (int x = 0; x < W; x++)
                    {
                        double At(int dx, int dy, int dz) => values[(Math.Clamp(z + dz, 0, D - 1) * H + Math.Clamp(y + dy, 0, H - 1)) * W + Math.Clamp(x + dx, 0, W - 1)];
                        var cube = (from dz in Enumerable.Range(-r, 2 * r + 1) from dy in Enumerable.Range(-r, 2 * r + 1) from dx in Enumerable.Range(-r, 2 * r + 1)
                                    select (dx, dy, dz, s: At(dx, dy, dz), w: Math.Exp(-(dx * dx + dy * dy + dz * dz) / (2 * sigma * sigma)))).ToArray();
                        double value = At(0, 0, 0), mean = cube.Average(c => c.s), blur = cube.Sum(c => c.w * c.s) / cube.Sum(c => c.w), middle = (top + 1) / 2;
                        double Slope(Func<(int dx, int dy, int dz, double s, double w), int> axis) => cube.Sum(c => Math.Sign(axis(c)) * c.s) / (r * (2 * r + 1) * (2 * r + 1) * (r + 1));
                        double expected = feature.ToString().Split('_')[0] switch
                        {
                            "MINIMUM" => cube.Min(c => c.s),
                            "MAXIMUM" => cube.Max(c => c.s),
                            "MEAN" => mean,
                            "STDDEV" => Math.Sqrt(cube.Average(c => c.s * c.s) - mean * mean),
                            "GAUSSIAN" => blur,
                            "GRADIENT" => Math.Sqrt(Math.Pow(Slope(c => c.dx), 2) + Math.Pow(Slope(c => c.dy), 2) + Math.Pow(Slope(c => c.dz), 2)),
                            "LAPLACE" => (At(r, 0, 0) + At(-r, 0, 0) + At(0, r, 0) + At(0, -r, 0) + At(0, 0, r) + At(0, 0, -r) - 6 * value) / (r * r) + middle,
                            "VALUE" => value - blur + middle,
                            "MEDIAN" => cube.Select(c => c.s).OrderBy(s => s).ElementAt(cube.Length / 2),
                            "ENTROPY" => -cube.GroupBy(c => (int)c.s >> (8 * bytes - 8)).Sum(g => g.Count() / (double)cube.Length * Math.Log2(g.Count() / (double)cube.Length)) / 8 * top,
                            _ => value,
                        };
                        int i = (z * H + y) * W + x, actual = bytes == 1 ? volume._feature[i] : BitConverter.ToUInt16(volume._feature, 2 * i);
                        Assert.InRange(actual, Math.Clamp(Math.Round(expected), 0, top) - 1, Math.Clamp(Math.Round(expected), 0, top) + 1);
                    }
                }
            }
        }

        [Fact]
        public void HistogramsCountPerChannel()
        {
            // Four voxels of two channels: (10, 100), (10, 101), (20, 102), (30, 103).
            VolumeData volume = Volume(4, 1, 1, 2, 1, new[] { 10, 100, 10, 101, 20, 102, 30, 103 });
            Finish(_compute.ComputeHistogram(volume, v => { }));
            float[] histogram = volume._normalized_log_histograms;
            Assert.Equal(new[] { 10, 20, 30, 356, 357, 358, 359 }, Enumerable.Range(0, 512).Where(b => histogram[b] > 0));
            Assert.Equal(new[] { 1, 0.63093, 0.63093, 1, 1, 1, 1 }, new[] { 10, 20, 30, 356, 357, 358, 359 }.Select(b => Math.Round(histogram[b], 5)));
        }
    }
}
