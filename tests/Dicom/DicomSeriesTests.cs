using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Dicom;
using Diva.Utilities;
using Xunit;

public class DicomSeriesTests : IDisposable
{
    readonly string _folder = Directory.CreateTempSubdirectory("dicom-series-").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    internal static byte[] Text(string value, char pad = ' ') => Encoding.ASCII.GetBytes(value.Length % 2 == 0 ? value : value + pad);

    // A Part 10 file in explicit VR little endian: preamble, DICM, the meta group, then the elements in tag order.
    internal static void WriteDicom(string path, SortedDictionary<uint, (string vr, byte[] value)> elements)
    {
        using BinaryWriter writer = new BinaryWriter(File.Create(path));
        writer.Write(new byte[128]); writer.Write(Encoding.ASCII.GetBytes("DICM"));
        var meta = new SortedDictionary<uint, (string, byte[])> { [0x00020010] = ("UI", Text("1.2.840.10008.1.2.1", '\0')) };
        foreach (var (tag, (vr, value)) in meta.Concat(elements))
        {
            writer.Write((ushort)(tag >> 16)); writer.Write((ushort)tag); writer.Write(Encoding.ASCII.GetBytes(vr));
            if (vr == "OW" || vr == "SQ") { writer.Write((ushort)0); writer.Write(value == null ? 0xFFFFFFFF : (uint)value.Length); }
            else writer.Write((ushort)value.Length);
            writer.Write(value ?? new byte[0]);
            // A sequence of undefined length (value null): one item of undefined length holding one element, then the delimiters.
            if (value == null) { writer.Write(new byte[] { 0xFE, 0xFF, 0x00, 0xE0, 0xFF, 0xFF, 0xFF, 0xFF, 0x08, 0x00, 0x50, 0x11, (byte)'U', (byte)'I', 2, 0, (byte)'1', 0,
                                                         0xFE, 0xFF, 0x0D, 0xE0, 0, 0, 0, 0, 0xFE, 0xFF, 0xDD, 0xE0, 0, 0, 0, 0 }); }
        }
    }

    internal static SortedDictionary<uint, (string, byte[])> Slice(int z, ushort[] voxels) => new SortedDictionary<uint, (string, byte[])>
    {
        [0x00080060] = ("CS", Text("CT")), [0x00081140] = ("SQ", null), [0x00100010] = ("PN", Text("Doe^Jane")),
        [0x00101010] = ("AS", Text("042Y")), [0x00180050] = ("DS", Text("2.5")), [0x00180088] = ("DS", Text("2.5")),
        [0x00200011] = ("IS", Text("7")), [0x00200032] = ("DS", Text(FormattableString.Invariant($"-10.5\\20\\{z * 2.5}"))),
        [0x00280002] = ("US", BitConverter.GetBytes((ushort)1)), [0x00280010] = ("US", BitConverter.GetBytes((ushort)2)),
        [0x00280011] = ("US", BitConverter.GetBytes((ushort)3)), [0x00280030] = ("DS", Text("0.75\\0.8")),
        [0x00280100] = ("US", BitConverter.GetBytes((ushort)16)), [0x00280120] = ("SS", BitConverter.GetBytes((short)-2000)),
        [0x00281052] = ("DS", Text("-1024")), [0x7FE00010] = ("OW", voxels.SelectMany(BitConverter.GetBytes).ToArray()),
    };

    [Fact]
    public void ReadsTheMetadataAndThe16BitVoxelsOfASeriesInSliceOrder()
    {
        string[] files = Enumerable.Range(0, 3).Select(z => Path.Combine(_folder, $"slice{z}.dcm")).ToArray();
        ushort[] expected = Enumerable.Range(0, 18).Select(i => (ushort)(i / 6 * 1000 + i % 6 * 300)).ToArray();
        for (int z = 0; z < 3; z++)
            WriteDicom(files[z], Slice(z, expected[(z * 6)..(z * 6 + 6)]));

        var first = new DICOM.DICOMMetadata();
        var second = new DICOM.DICOMMetadata();
        Assert.Equal(0, DICOM.ReadDICOMMetadata(DicomFile.Open(files[0]).Dataset, ref first));
        Assert.Equal(0, DICOM.ReadDICOMMetadata(DicomFile.Open(files[1]).Dataset, ref second));
        Assert.Equal(("Doe^Jane", "042Y", "CT", "7", "", ""), (first._patient_name, first._patient_age, first._modality, first._series_number, first._heart_rate, first._manufacturer));
        Assert.Equal((3u, 2u, 16u, 1u, 0.75f, 2.5f, 2.5f), (first._width, first._height, first._bits_per_sample, first._samples_per_pixel, first._pixel_spacing, first._spacing_between_slices, first._slice_thickness));
        Assert.Equal((63536u, -1024), (first._pixel_padding_value, first._rescale_intercept));
        Assert.Equal(new UnityEngine.Vector3(-10.5f, 20f, 0f), first._image_position_patient);
        float spacing = 0;
        Assert.Equal(Diva.Volume.ImageOrientation.PositiveZ, DICOM.GetImageOrientation(first._image_position_patient, second._image_position_patient, ref spacing));
        Assert.Equal(2.5f, spacing);

        byte[] output = new byte[expected.Length * 2];
        IntPtr percentage = Marshal.AllocHGlobal(4);
        try
        {
            Assert.Equal(0, DICOM.LoadDICOM(null, files, 2, 3, 3, 0, output, 0, percentage));
            Assert.Equal(66, Marshal.ReadInt32(percentage));
        }
        finally { Marshal.FreeHGlobal(percentage); }
        Assert.Equal(expected, Enumerable.Range(0, 18).Select(i => BitConverter.ToUInt16(output, i * 2)));
    }

    [Fact]
    public void AbsentOptionalTagsTakeTheirDefaultsAndAnAbsentPixelSpacingFails()
    {
        string path = Path.Combine(_folder, "slice.dcm");
        var slice = Slice(0, new ushort[6]);
        foreach (uint tag in new uint[] { 0x00180050, 0x00180088, 0x00280002, 0x00280120, 0x00281052 })
            slice.Remove(tag);
        WriteDicom(path, slice);
        var metadata = new DICOM.DICOMMetadata();
        Assert.Equal(0, DICOM.ReadDICOMMetadata(DicomFile.Open(path).Dataset, ref metadata));
        Assert.Equal((1u, 1f, 1f, 62512u, 0), (metadata._samples_per_pixel, metadata._spacing_between_slices, metadata._slice_thickness, metadata._pixel_padding_value, metadata._rescale_intercept));

        slice.Remove(0x00280030);
        WriteDicom(path, slice);
        metadata = new DICOM.DICOMMetadata();
        Assert.Equal(-1, DICOM.ReadDICOMMetadata(DicomFile.Open(path).Dataset, ref metadata));
        Assert.Equal("Doe^Jane", metadata._patient_name);
    }

    [Fact]
    public void ASliceSmallerThanTheVolumeSliceFailsTheLoad()
    {
        string path = Path.Combine(_folder, "slice.dcm");
        WriteDicom(path, Slice(0, new ushort[6]));
        IntPtr percentage = Marshal.AllocHGlobal(4);
        try { Assert.Equal(-1, DICOM.LoadDICOM(null, new[] { path }, 2, 4, 1, 0, new byte[16], 0, percentage)); }
        finally { Marshal.FreeHGlobal(percentage); }
    }
}
