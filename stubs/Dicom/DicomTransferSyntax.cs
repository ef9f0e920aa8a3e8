// Stands in for fo-dicom's DicomTransferSyntax: the little endian syntaxes, and the UIDs of the others.
using System;

namespace Dicom
{
    public sealed class DicomTransferSyntax
    {
        public static readonly DicomTransferSyntax ImplicitVRLittleEndian = new DicomTransferSyntax("1.2.840.10008.1.2");
        public static readonly DicomTransferSyntax ExplicitVRLittleEndian = new DicomTransferSyntax("1.2.840.10008.1.2.1");

        internal readonly string UID;

        private DicomTransferSyntax(string uid)
        {
            UID = uid;
        }

        // Any other syntax that this reader accepts keeps the dataset in explicit VR little endian
        // and encapsulates (compresses) the pixel data.
        internal bool IsEncapsulated
        {
            get { return this != ImplicitVRLittleEndian && this != ExplicitVRLittleEndian; }
        }

        internal static DicomTransferSyntax Parse(string uid)
        {
            if (uid == ImplicitVRLittleEndian.UID)
                return ImplicitVRLittleEndian;
            if (uid == ExplicitVRLittleEndian.UID)
                return ExplicitVRLittleEndian;
            if (uid == "1.2.840.10008.1.2.2" || uid == "1.2.840.10008.1.2.1.99")
                throw new NotSupportedException("Transfer syntax " + uid + " (big endian or deflated) is not supported");
            return new DicomTransferSyntax(uid);
        }

        public override string ToString()
        {
            return UID;
        }
    }
}
