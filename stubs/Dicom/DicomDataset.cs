// Stands in for fo-dicom's DicomDataset: the top-level elements of a dataset, read through Get<T>.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Dicom
{
    public class DicomDataset
    {
        internal readonly Dictionary<uint, (string VR, byte[] Data)> _elements;
        internal readonly DicomTransferSyntax _syntax;

        internal DicomDataset(DicomTransferSyntax syntax, Dictionary<uint, (string VR, byte[] Data)> elements)
        {
            _syntax = syntax;
            _elements = elements;
        }

        // The whole value for a string (multiple values joined by '\'), else the first value.
        public T Get<T>(DicomTag tag)
        {
            return Get(tag, -1, false, default(T));
        }

        public T Get<T>(DicomTag tag, int n)
        {
            return Get(tag, n, false, default(T));
        }

        // defaultValue stands for a missing or empty element.
        public T Get<T>(DicomTag tag, T defaultValue)
        {
            return Get(tag, -1, true, defaultValue);
        }

        // Only uncompressed data can be had in the other syntax: there is no codec here.
        public DicomDataset Clone(DicomTransferSyntax syntax)
        {
            if (_syntax.IsEncapsulated && syntax != _syntax)
                throw new NotSupportedException("No codec for transfer syntax " + _syntax);
            // A target syntax that encapsulates only relabels the uncompressed data, so
            // DicomPixelData.Create on the clone then throws; fo-dicom would encode the pixels
            // with a codec.
            return new DicomDataset(syntax, new Dictionary<uint, (string VR, byte[] Data)>(_elements));
        }

        private T Get<T>(DicomTag tag, int n, bool use_default, T default_value)
        {
            object[] values = _elements.TryGetValue(tag.Key, out var element) ? Values(element.VR, element.Data) : new object[0];
            if (values.Length == 0 || n >= values.Length)
            {
                if (use_default)
                    return default_value;
                // A missing or empty element throws KeyNotFoundException here, where fo-dicom
                // throws its own DicomDataException.
                throw new KeyNotFoundException("Tag " + tag + (values.Length == 0 ? " is missing or empty" : " has no value " + n));
            }
            if (typeof(T) == typeof(string))
                return (T)(object)(n < 0 ? string.Join("\\", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))
                                         : Convert.ToString(values[n], CultureInfo.InvariantCulture));
            object value = values[Math.Max(n, 0)];
            return (T)Convert.ChangeType(value is string s ? s.Trim() : value, typeof(T), CultureInfo.InvariantCulture);
        }

        private object[] Values(string vr, byte[] data)
        {
            switch (vr)
            {
                case "US": return Binary(data, 2, i => BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(i)));
                case "SS": return Binary(data, 2, i => BinaryPrimitives.ReadInt16LittleEndian(data.AsSpan(i)));
                case "UL": return Binary(data, 4, i => BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(i)));
                case "SL": return Binary(data, 4, i => BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(i)));
                case "UV": return Binary(data, 8, i => BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(i)));
                case "SV": return Binary(data, 8, i => BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(i)));
                case "FL": return Binary(data, 4, i => BinaryPrimitives.ReadSingleLittleEndian(data.AsSpan(i)));
                case "FD": return Binary(data, 8, i => BinaryPrimitives.ReadDoubleLittleEndian(data.AsSpan(i)));
            }
            string text = TextEncoding().GetString(data).TrimEnd('\0', ' ');
            if (text.Length == 0)
                return new object[0];
            // These text VRs hold a single value, which may contain '\'.
            if (vr == "LT" || vr == "ST" || vr == "UT" || vr == "UR")
                return new object[] { text };
            return text.Split('\\').Select(v => (object)v.Trim(' ', '\0')).ToArray();
        }

        private static object[] Binary(byte[] data, int size, Func<int, object> read)
        {
            return Enumerable.Range(0, data.Length / size).Select(i => read(i * size)).ToArray();
        }

        // ISO_IR 192 is UTF-8; the default repertoire and ISO_IR 100 read as Latin-1.
        private Encoding TextEncoding()
        {
            // Any other character set also reads as Latin-1 here, while fo-dicom decodes it with
            // the encoding that set names.
            return _elements.TryGetValue(DicomTag.SpecificCharacterSet.Key, out var charset) && Encoding.ASCII.GetString(charset.Data).Contains("ISO_IR 192")
                ? Encoding.UTF8 : Encoding.Latin1;
        }
    }
}
