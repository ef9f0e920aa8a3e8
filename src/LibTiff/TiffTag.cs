namespace LibTiff
{
    /// <summary>
    /// TIFF tag numbers, as in the TIFF 6.0 specification.
    /// </summary>
    public enum TiffTag : uint
    {
        IMAGEWIDTH = 256,
        IMAGELENGTH = 257,
        BITSPERSAMPLE = 258,
        PHOTOMETRIC = 262,
        IMAGEDESCRIPTION = 270,
        SAMPLESPERPIXEL = 277,
        PLANARCONFIG = 284
    }
}
