/*
 * Declares interop types for the native TIFF library: single-value structs marshalled as a native
 * double and a float, a pointer-sized file handle, and a cdecl error callback.
 */
using System;
using System.Runtime.InteropServices;

namespace LibTiff
{
        public struct DoubleField
        {
                [MarshalAsAttribute(UnmanagedType.R8)]
                public double value;
        }

        public struct FloatField
        {
                [MarshalAsAttribute(UnmanagedType.R4)]
                public float value;
        }

        /// <summary>
        /// Keep a reference to any instance handed to native code, or the garbage collector may
        /// free it.
        /// </summary>
        [
         UnmanagedFunctionPointer(CallingConvention.Cdecl, 
         SetLastError = true)
        ]
        public delegate void TIFFErrorHandler(string module, string fmt, IntPtr argsAddress);

        public struct TIFFFile
        {
                [MarshalAsAttribute(UnmanagedType.SysInt)]
                public IntPtr file;
        }
}
