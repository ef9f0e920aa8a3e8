/*
 * Builds a two-page TIFF byte by byte with a BinaryWriter, then reads it back through the libtiff
 * wrapper. WriteTiff lays out the header, then each page's directory, pixels and description in
 * one pass, so every offset is computed from the stream position before anything is written. The
 * test opens the file and reads the size, bit depth and description tags. It then switches to the
 * second directory and checks one of its scanlines.
 */
using System.IO;
using System.Text;
using LibTiff;
using Xunit;

public class LibTiffWrapperTests
{
    // Writes a little-endian baseline TIFF: one uncompressed 8-bit grey strip and one description per page.
    internal static void WriteTiff(string path, int width, int height, byte[][] pages, string description)
    {
        using BinaryWriter writer = new BinaryWriter(File.Create(path));
        // Header: "II" byte order (little-endian), magic 42, first directory at offset 8, right
        // after these 8 bytes.
        writer.Write((ushort)0x4949); writer.Write((ushort)42); writer.Write(8u);
        byte[] text = Encoding.ASCII.GetBytes(description + "\0");
        for (int p = 0; p < pages.Length; p++)
        {
            // A directory is a 2-byte entry count, ten 12-byte entries and a 4-byte next offset,
            // with the pixels straight after. For the 3×2 test page at ifd 8: pixels = 8+2+120+4 =
            // 134, and end = 134+6+21 = 161, which is where the second directory starts.
            uint ifd = (uint)writer.BaseStream.Position, pixels = ifd + 2 + 10 * 12 + 4, end = pixels + (uint)(width * height + text.Length);
            (ushort tag, ushort type, uint count, uint value)[] entries =
            {
                (256, 4, 1, (uint)width), (257, 4, 1, (uint)height), (258, 3, 1, 8), (259, 3, 1, 1), (262, 3, 1, 1),
                (270, 2, (uint)text.Length, pixels + (uint)(width * height)), (273, 4, 1, pixels), (277, 3, 1, 1),
                (278, 4, 1, (uint)height), (279, 4, 1, (uint)(width * height)),
            };
            writer.Write((ushort)entries.Length);
            // SHORT values are written as a uint. Little-endian puts them in the entry's first two
            // bytes, as TIFF expects.
            foreach (var e in entries) { writer.Write(e.tag); writer.Write(e.type); writer.Write(e.count); writer.Write(e.value); }
            // A next-directory offset of 0 ends the chain on the last page.
            writer.Write(p == pages.Length - 1 ? 0u : end);
            writer.Write(pages[p]); writer.Write(text);
        }
    }

    [Fact]
    public void ReadsSizePagesDescriptionAndScanlinesOfAMultiPageFile()
    {
        string path = Path.Combine(Path.GetTempPath(), "libtiff wrapper test ü.tif");
        WriteTiff(path, 3, 2, new[] { new byte[] { 1, 2, 3, 4, 5, 6 }, new byte[] { 10, 20, 30, 40, 50, 60 } }, "ImageJ=1.53 images=2");

        TIFFFile file = Wrapper.TIFFOpen(path, "r");
        Assert.NotEqual(System.IntPtr.Zero, file.file);
        UInt32Field width = new UInt32Field(), height = new UInt32Field();
        UInt16Field bits = new UInt16Field();
        StringField description = new StringField();
        Assert.Equal(1, Wrapper.TIFFGetField(file, TiffTag.IMAGEWIDTH, ref width));
        Assert.Equal(1, Wrapper.TIFFGetField(file, TiffTag.IMAGELENGTH, ref height));
        Assert.Equal(1, Wrapper.TIFFGetField(file, TiffTag.BITSPERSAMPLE, ref bits));
        Assert.Equal(1, Wrapper.TIFFGetField(file, TiffTag.IMAGEDESCRIPTION, ref description));
        // The wrapper reports a found tag by returning 1.
        Assert.Equal((3u, 2u, (ushort)8), (width.value, height.value, bits.value));
        Assert.Equal("ImageJ=1.53 images=2", description.ToString());
        Assert.Equal(2, Wrapper.TIFFNumberOfDirectories(file));

        // Directories count from 0, so 1 is the second page.
        Assert.Equal(1, Wrapper.TIFFSetDirectory(file, 1));
        byte[] scanline = new byte[Wrapper.TIFFScanlineSize(file)];
        // Row 1 of the second page is its last three bytes. The scanline is 3 pixels × 8 bits = 3
        // bytes.
        Assert.Equal(1, Wrapper.TIFFReadScanline(file, scanline, 1));
        Assert.Equal(new byte[] { 40, 50, 60 }, scanline);
        Wrapper.TIFFClose(file);
        File.Delete(path);
    }
}
