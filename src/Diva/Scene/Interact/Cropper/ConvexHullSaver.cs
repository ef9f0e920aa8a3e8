using System;
using Diva.Export;
using LibTiff;
using UnityEngine;

namespace Diva.Scene.Interact.Cropper
{
    /// <summary>
    /// Writes the cropped volume as a TIFF stack on a background thread: the listed voxels keep
    /// their data and every other voxel is zero. Save also writes the selector's and tagger's
    /// masks, crops and erasures.
    /// </summary>
    public class ConvexHullSaver : RunnableThread
    {
        private Vector3Int[] _voxels;
        private byte[] _data;
        private uint _width, _height, _depth, _bits_per_sample;
        private string _path;

        public ConvexHullSaver(Vector3Int[] voxels, byte[] data, uint width, uint height, uint depth, uint bits_per_sample, string path)
        {
            _voxels = voxels;
            _data = data;
            _width = width;
            _height = height;
            _depth = depth;
            _bits_per_sample = bits_per_sample;
            _path = path;
        }

        public bool ThreadRunning()
        {
            return _running;
        }

        protected override void Run()
        {
            Save(_voxels, _data, _width, _height, _depth, _bits_per_sample, _path, TIFFType.Cropper);
            Stop();
        }

        /// <summary>
        /// A mask is 8-bit, 255 at the listed voxels. A crop keeps only the listed voxels of data
        /// and an erasure zeroes them; both keep data's bytes per voxel (all channels). Returns 0
        /// once written, -1 when there are no voxels or the file cannot be written.
        /// </summary>
        public static int Save(Vector3Int[] voxels, byte[] data, uint width, uint height, uint depth, uint bits_per_sample, string path, TIFFType type)
        {
            if (voxels == null || voxels.Length == 0)
            {
                return -1;
            }
            bool mask = type == TIFFType.SelectorMask || type == TIFFType.Tagger;
            long voxel_count = (long)width * height * depth;
            int bytes_per_voxel = mask ? 1 : (int)(data.Length / voxel_count);
            byte[] output = type == TIFFType.SelectorErase ? (byte[])data.Clone() : new byte[voxel_count * bytes_per_voxel];
            foreach (Vector3Int voxel in voxels)
            {
                long index = (((long)voxel.z * height + voxel.y) * width + voxel.x) * bytes_per_voxel;
                if (mask)
                {
                    output[index] = 255;
                }
                else if (type == TIFFType.SelectorErase)
                {
                    Array.Clear(output, (int)index, bytes_per_voxel);
                }
                else
                {
                    Array.Copy(data, index, output, index, bytes_per_voxel);
                }
            }
            return Write(path, output, width, height, depth, mask ? 8 : bits_per_sample);
        }

        // One uncompressed page per slice, samples interleaved as in the volume's data
        private static int Write(string path, byte[] data, uint width, uint height, uint depth, uint bits_per_sample)
        {
            TIFFFile file = Wrapper.TIFFOpen(path, "w");
            if (file.file == IntPtr.Zero)
            {
                return -1;
            }
            int row_length = (int)(data.Length / ((long)height * depth));
            byte[] scanline = new byte[row_length];
            for (uint z = 0; z < depth; z++)
            {
                Wrapper.TIFFSetField(file, TiffTag.IMAGEWIDTH, new UInt32Field { value = width });
                Wrapper.TIFFSetField(file, TiffTag.IMAGELENGTH, new UInt32Field { value = height });
                Wrapper.TIFFSetField(file, TiffTag.BITSPERSAMPLE, new UInt16Field { value = (ushort)bits_per_sample });
                Wrapper.TIFFSetField(file, TiffTag.SAMPLESPERPIXEL, new UInt16Field { value = (ushort)(row_length * 8 / (width * bits_per_sample)) });
                Wrapper.TIFFSetField(file, TiffTag.PHOTOMETRIC, new UInt16Field { value = 1 });
                Wrapper.TIFFSetField(file, TiffTag.PLANARCONFIG, new UInt16Field { value = 1 });
                for (int y = 0; y < height; y++)
                {
                    Array.Copy(data, ((long)z * height + y) * row_length, scanline, 0, row_length);
                    Wrapper.TIFFWriteScanline(file, scanline, y);
                }
                Wrapper.TIFFWriteDirectory(file);
            }
            Wrapper.TIFFClose(file);
            return 0;
        }
    }
}
