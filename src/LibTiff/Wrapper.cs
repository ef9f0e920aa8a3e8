/*
 * Declares the native libtiff entry points, using the C calling convention, and makes them
 * callable from managed code. A file handle from TIFFOpen is passed to every other call and ends
 * with TIFFClose. Field reads pass a one-field struct by reference so that the library writes the
 * value into it. Field writes pass the struct by value, so the library receives the bare value as
 * its variadic argument.
 */
using System.Runtime.InteropServices;


namespace LibTiff

{
    static public class Wrapper
    { 
        /// <summary>
        /// Ansi marshaling passes both the file name and the mode as null-terminated narrow
        /// strings.
        /// </summary>
        [DllImport("tiff", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern TIFFFile TIFFOpen(string filename, string mode);


        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIFFClose(TIFFFile file);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIFFError(string filename, char[] message);

        /// <summary>
        /// The delegate must stay referenced for as long as the library may call it, because the
        /// function pointer handed to native code does not keep the delegate alive.
        /// </summary>
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIFFSetErrorHandler(TIFFErrorHandler handler);

        /// <summary>
        /// The struct type must match the tag's C type, for example UInt16Field for a 16-bit tag. A
        /// return value of 0 means the tag was not read.
        /// </summary>
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFGetField(TIFFFile file, TiffTag tag, ref UInt16Field t);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFGetField(TIFFFile file, TiffTag tag, ref UInt32Field t);
        
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFGetField(TIFFFile file, TiffTag tag, ref FloatField t);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFGetField(TIFFFile file, TiffTag tag, ref DoubleField t);

        /// <summary>
        /// The string pointer belongs to the library and is only read through StringField.ToString
        /// while the file is open.
        /// </summary>
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFGetField(TIFFFile file, TiffTag tag, ref StringField t);

        /// <summary>
        /// This per-row byte count is the buffer size for TIFFReadScanline and TIFFWriteScanline.
        /// </summary>
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFScanlineSize(TIFFFile file);


        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort TIFFNumberOfDirectories(TIFFFile file);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint TIFFNumberOfStrips(TIFFFile file);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint TIFFNumberOfTiles(TIFFFile file);

        /// <summary>
        /// The buffer must hold at least TIFFScanlineSize bytes, because the library writes a whole
        /// row into it.
        /// </summary>
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFReadScanline(TIFFFile file, byte[] buffer, int row);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFSetDirectory(TIFFFile file, uint diroff);
        
        /// <summary>
        /// Returns 0 when there is no next directory, which ends a loop over the pages.
        /// </summary>
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFReadDirectory(TIFFFile file);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFSetField(TIFFFile file, TiffTag tag, UInt16Field t);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFSetField(TIFFFile file, TiffTag tag, UInt32Field t);

        /// <summary>
        /// The variadic C function reads a float argument as a double, so the value goes through
        /// the double overload.
        /// </summary>
        public static int TIFFSetField(TIFFFile file, TiffTag tag, FloatField t)
        {
            // For example, a FloatField holding 1.5f is widened to 1.5 before it is passed.
            return TIFFSetField(file, tag, new DoubleField { value = t.value });
        }

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFSetField(TIFFFile file, TiffTag tag, DoubleField t);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFSetField(TIFFFile file, TiffTag tag, StringField t);

        /// <summary>
        /// Call this after a page's scanlines are written, before starting the next page.
        /// </summary>
        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFWriteDirectory(TIFFFile file);

        [DllImport("tiff", CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIFFWriteScanline(TIFFFile file, byte[] buffer, int row);
    }
}
