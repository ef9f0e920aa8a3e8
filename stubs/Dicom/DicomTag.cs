// Stands in for fo-dicom's DicomTag: the tags the code names, at their standard (group,element) numbers.
using System.Collections.Generic;

namespace Dicom
{
    /// <summary>
    /// Only the tags declared below exist, and the constructor is private; fo-dicom has a public
    /// (group, element) constructor and a dictionary of all standard tags.
    /// </summary>
    public sealed class DicomTag
    {
        // The VR of each known tag, for implicit VR datasets; "xs" is the US-or-SS that PixelRepresentation settles.
        private static readonly Dictionary<uint, string> _vrs = new Dictionary<uint, string>();

        internal readonly uint Key;

        private DicomTag(ushort group, ushort element, string vr)
        {
            Key = (uint)(group << 16 | element);
            _vrs[Key] = vr;
        }

        internal static string VR(uint key)
        {
            // A tag outside the list below reads as UN in implicit VR data, where fo-dicom's
            // dictionary would give its standard VR.
            return _vrs.TryGetValue(key, out string vr) ? vr : "UN";
        }

        public override string ToString()
        {
            return $"({Key >> 16:X4},{Key & 0xFFFF:X4})";
        }

        /// <summary>
        /// This tag, SpecificCharacterSet, PixelRepresentation and PixelData are internal here,
        /// while fo-dicom makes all its tags public.
        /// </summary>
        internal static readonly DicomTag TransferSyntaxUID = new DicomTag(0x0002, 0x0010, "UI");
        internal static readonly DicomTag SpecificCharacterSet = new DicomTag(0x0008, 0x0005, "CS");
        public static readonly DicomTag StudyDate = new DicomTag(0x0008, 0x0020, "DA");
        public static readonly DicomTag Modality = new DicomTag(0x0008, 0x0060, "CS");
        public static readonly DicomTag Manufacturer = new DicomTag(0x0008, 0x0070, "LO");
        public static readonly DicomTag InstitutionName = new DicomTag(0x0008, 0x0080, "LO");
        public static readonly DicomTag StudyDescription = new DicomTag(0x0008, 0x1030, "LO");
        public static readonly DicomTag SeriesDescription = new DicomTag(0x0008, 0x103E, "LO");
        public static readonly DicomTag PatientName = new DicomTag(0x0010, 0x0010, "PN");
        public static readonly DicomTag PatientID = new DicomTag(0x0010, 0x0020, "LO");
        public static readonly DicomTag PatientSex = new DicomTag(0x0010, 0x0040, "CS");
        public static readonly DicomTag PatientAge = new DicomTag(0x0010, 0x1010, "AS");
        public static readonly DicomTag PatientSize = new DicomTag(0x0010, 0x1020, "DS");
        public static readonly DicomTag PatientWeight = new DicomTag(0x0010, 0x1030, "DS");
        public static readonly DicomTag ContrastBolusAgent = new DicomTag(0x0018, 0x0010, "LO");
        public static readonly DicomTag BodyPartExamined = new DicomTag(0x0018, 0x0015, "CS");
        public static readonly DicomTag ScanningSequence = new DicomTag(0x0018, 0x0020, "CS");
        public static readonly DicomTag SequenceVariant = new DicomTag(0x0018, 0x0021, "CS");
        public static readonly DicomTag ScanOptions = new DicomTag(0x0018, 0x0022, "CS");
        public static readonly DicomTag SequenceName = new DicomTag(0x0018, 0x0024, "SH");
        public static readonly DicomTag SliceThickness = new DicomTag(0x0018, 0x0050, "DS");
        public static readonly DicomTag RepetitionTime = new DicomTag(0x0018, 0x0080, "DS");
        public static readonly DicomTag EchoTime = new DicomTag(0x0018, 0x0081, "DS");
        public static readonly DicomTag MagneticFieldStrength = new DicomTag(0x0018, 0x0087, "DS");
        public static readonly DicomTag SpacingBetweenSlices = new DicomTag(0x0018, 0x0088, "DS");
        public static readonly DicomTag ProtocolName = new DicomTag(0x0018, 0x1030, "LO");
        public static readonly DicomTag HeartRate = new DicomTag(0x0018, 0x1088, "IS");
        public static readonly DicomTag FlipAngle = new DicomTag(0x0018, 0x1314, "DS");
        public static readonly DicomTag PatientPosition = new DicomTag(0x0018, 0x5100, "CS");
        public static readonly DicomTag SeriesNumber = new DicomTag(0x0020, 0x0011, "IS");
        public static readonly DicomTag AcquisitionNumber = new DicomTag(0x0020, 0x0012, "IS");
        public static readonly DicomTag InstanceNumber = new DicomTag(0x0020, 0x0013, "IS");
        public static readonly DicomTag ImagePositionPatient = new DicomTag(0x0020, 0x0032, "DS");
        public static readonly DicomTag SamplesPerPixel = new DicomTag(0x0028, 0x0002, "US");
        public static readonly DicomTag Rows = new DicomTag(0x0028, 0x0010, "US");
        public static readonly DicomTag Columns = new DicomTag(0x0028, 0x0011, "US");
        public static readonly DicomTag PixelSpacing = new DicomTag(0x0028, 0x0030, "DS");
        public static readonly DicomTag BitsAllocated = new DicomTag(0x0028, 0x0100, "US");
        internal static readonly DicomTag PixelRepresentation = new DicomTag(0x0028, 0x0103, "US");
        public static readonly DicomTag PixelPaddingValue = new DicomTag(0x0028, 0x0120, "xs");
        public static readonly DicomTag RescaleIntercept = new DicomTag(0x0028, 0x1052, "DS");
        internal static readonly DicomTag PixelData = new DicomTag(0x7FE0, 0x0010, "OW");
    }
}
