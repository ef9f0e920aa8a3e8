// Stands in for fo-dicom's IByteBuffer (and its MemoryByteBuffer): bytes held in memory.
namespace Dicom.IO.Buffer
{
    public interface IByteBuffer
    {
        byte[] Data { get; }
    }

    internal sealed class MemoryByteBuffer : IByteBuffer
    {
        public byte[] Data { get; private set; }

        internal MemoryByteBuffer(byte[] data)
        {
            Data = data;
        }
    }
}
