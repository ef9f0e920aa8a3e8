// Stands in for fo-dicom's DicomPixelData: the frames of uncompressed (native) pixel data.
using System;
using System.IO;
using Dicom.IO.Buffer;

namespace Dicom.Imaging
{
    public class DicomPixelData
    {
        private readonly byte[] _data;
        private readonly long _frame_size;

        public ushort Width { get; private set; }
        public ushort Height { get; private set; }

        private DicomPixelData(DicomDataset dataset, byte[] data)
        {
            Width = dataset.Get<ushort>(DicomTag.Columns);
            Height = dataset.Get<ushort>(DicomTag.Rows);
            int bits = dataset.Get<int>(DicomTag.BitsAllocated);
            _frame_size = ((long)Width * Height * dataset.Get<ushort>(DicomTag.SamplesPerPixel, (ushort)1) * bits + 7) / 8;
            _data = data;
        }

        // newPixelData starts with no frames instead of the dataset's pixel data.
        public static DicomPixelData Create(DicomDataset dataset, bool newPixelData = false)
        {
            // The dataset gets no new pixel data element here, unlike fo-dicom, which adds one to
            // it.
            if (newPixelData)
                return new DicomPixelData(dataset, new byte[0]);
            // fo-dicom does not throw here: it wraps the fragments, and GetFrame gives a frame
            // still compressed.
            if (dataset._syntax.IsEncapsulated)
                throw new NotSupportedException("Compressed pixel data (transfer syntax " + dataset._syntax + ") cannot be decoded here");
            if (!dataset._elements.TryGetValue(DicomTag.PixelData.Key, out var pixels))
                throw new InvalidDataException("The dataset holds no pixel data");
            return new DicomPixelData(dataset, pixels.Data);
        }

        public IByteBuffer GetFrame(int frame)
        {
            if (frame < 0 || (frame + 1) * _frame_size > _data.Length)
                throw new ArgumentOutOfRangeException(nameof(frame), "Frame " + frame + " is not in the pixel data");
            byte[] bytes = new byte[_frame_size];
            Array.Copy(_data, frame * _frame_size, bytes, 0, _frame_size);
            return new MemoryByteBuffer(bytes);
        }
    }
}
