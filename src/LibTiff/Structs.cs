using System;
using System.Runtime.InteropServices;

namespace LibTiff
{
    /// <summary>
    /// With one field in sequential layout, a pointer to this struct points straight at the value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UInt16Field
    {
        [MarshalAs(UnmanagedType.I2)]
        public ushort value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct UInt32Field
    {
        [MarshalAs(UnmanagedType.I4)]
        public uint value;
    }

    /// <summary>
    /// The library writes a pointer to its own null-terminated text; ToString copies that text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StringField
    {
        public IntPtr value;

        public override string ToString()
        {
            return Marshal.PtrToStringAnsi(value);
        }
    }
}
