// Stands in for fo-dicom's DicomFile: reads a DICOM Part 10 file (explicit or implicit VR little endian).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dicom
{
    public class DicomFile
    {
        private const uint Item = 0xFFFEE000, ItemDelimitation = 0xFFFEE00D, SequenceDelimitation = 0xFFFEE0DD, Undefined = 0xFFFFFFFF;

        // Explicit VRs whose length takes 4 bytes, after 2 reserved ones.
        private static readonly HashSet<string> _long_vrs = new HashSet<string> { "OB", "OD", "OF", "OL", "OV", "OW", "SQ", "SV", "UC", "UN", "UR", "UT", "UV" };

        public DicomDataset Dataset { get; private set; }

        private readonly byte[] _bytes;
        private int _position;

        private DicomFile(byte[] bytes)
        {
            _bytes = bytes;
        }

        public static DicomFile Open(string fileName)
        {
            // Failures surface as InvalidDataException or NotSupportedException, where fo-dicom's
            // Open wraps them in a DicomFileException.
            DicomFile file = new DicomFile(File.ReadAllBytes(fileName));
            if (file._bytes.Length < 132 || Encoding.ASCII.GetString(file._bytes, 128, 4) != "DICM")
                throw new InvalidDataException(fileName + " is not a DICOM file: no DICM after the preamble");
            file._position = 132;

            // The file meta group is always explicit VR little endian.
            var meta = new Dictionary<uint, (string VR, byte[] Data)>();
            while (file._position + 2 <= file._bytes.Length && file.UInt16(file._position) == 0x0002)
                file.ReadElement(true, meta);
            if (!meta.TryGetValue(DicomTag.TransferSyntaxUID.Key, out var uid))
                throw new InvalidDataException(fileName + " has no transfer syntax in its file meta group");
            DicomTransferSyntax syntax = DicomTransferSyntax.Parse(Encoding.ASCII.GetString(uid.Data).TrimEnd('\0', ' '));

            var elements = new Dictionary<uint, (string VR, byte[] Data)>();
            while (file._position < file._bytes.Length)
                file.ReadElement(syntax != DicomTransferSyntax.ImplicitVRLittleEndian, elements);
            // Only the dataset is kept: the file meta group read above is dropped, and there is no
            // FileMetaInfo as fo-dicom's DicomFile has.
            file.Dataset = new DicomDataset(syntax, elements);
            return file;
        }

        // Reads one element into elements (null: skip it). Sequences and encapsulated pixel data
        // (undefined length) are skipped item by item.
        private void ReadElement(bool explicit_vr, Dictionary<uint, (string VR, byte[] Data)> elements)
        {
            uint tag = Tag(_position);
            string vr;
            uint length;
            if (explicit_vr && tag >> 16 != 0xFFFE)
            {
                Need(6);
                vr = Encoding.ASCII.GetString(_bytes, _position + 4, 2);
                if (_long_vrs.Contains(vr))
                {
                    length = UInt32(_position + 8);
                    _position += 12;
                }
                else
                {
                    length = UInt16(_position + 6);
                    _position += 8;
                }
            }
            else
            {
                vr = DicomTag.VR(tag);
                if (vr == "xs")
                    vr = elements != null && elements.TryGetValue(DicomTag.PixelRepresentation.Key, out var pr) && pr.Data.Length >= 2 && pr.Data[0] == 1 ? "SS" : "US";
                length = UInt32(_position + 4);
                _position += 8;
            }

            if (length == Undefined)
            {
                // A UN element of undefined length holds implicit VR data.
                SkipItems(explicit_vr && vr != "UN");
                return;
            }
            Need((int)Math.Min(length, int.MaxValue));
            // Sequences never reach the dataset, nor does undefined-length (encapsulated) pixel
            // data, which is skipped; fo-dicom keeps both, as sequence items and as fragments.
            if (elements != null && vr != "SQ")
                elements[tag] = (vr, _bytes.AsSpan(_position, (int)length).ToArray());
            _position += (int)length;
        }

        private void SkipItems(bool explicit_vr)
        {
            while (true)
            {
                uint tag = Tag(_position);
                uint length = UInt32(_position + 4);
                _position += 8;
                if (tag == SequenceDelimitation)
                    return;
                if (tag != Item)
                    throw new InvalidDataException($"Expected an item at byte {_position - 8}, found tag {tag:X8}");
                if (length != Undefined)
                {
                    Need((int)Math.Min(length, int.MaxValue));
                    _position += (int)length;
                    continue;
                }
                while (Tag(_position) != ItemDelimitation)
                    ReadElement(explicit_vr, null);
                _position += 8;
            }
        }

        private uint Tag(int at)
        {
            return (uint)(UInt16(at) << 16 | UInt16(at + 2));
        }

        private ushort UInt16(int at)
        {
            Need(at - _position + 2);
            return BinaryPrimitives.ReadUInt16LittleEndian(_bytes.AsSpan(at));
        }

        private uint UInt32(int at)
        {
            Need(at - _position + 4);
            return BinaryPrimitives.ReadUInt32LittleEndian(_bytes.AsSpan(at));
        }

        private void Need(int count)
        {
            if ((long)_position + count > _bytes.Length)
                throw new InvalidDataException($"DICOM data ends early, at byte {_bytes.Length}");
        }
    }
}
