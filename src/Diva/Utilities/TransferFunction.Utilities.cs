using System;
using System.Runtime.InteropServices;
using Diva.Events;
using Diva.Volume;
using UnityEngine;

namespace Diva.Utilities
{
    #region Enums

    public enum TransferFunctionType
    {
        OneDimensional,
        TwoDimensional,
        TwoFeature
    }

    public enum ShapeType2F
    {
        Blob
    }

    public enum AbsorptionCurveType
    {
        Spline,
        GaussianMixtureModel,
        AsymmetricGaussianMixtureModel
    }

    /// <summary>
    /// Both status enums use negative codes for failure and zero for success.
    /// </summary>
    public enum LookupStatus
    {
        TABLE_FULL = -2,
        INVALID_ID = -1,
        SUCCESS = 0
    }

    public enum PoolStatus
    {
        INVALID_HANDLE = -3,
        GROWING_FAILED = -2,
        POOL_FULL = -1,
        SUCCESS = 0
    }
    #endregion

    #region Structures

    /// <summary>
    /// This struct is used to assign some data to an element of the pool.
    /// </summary>
    internal struct Index
    {
        public ID _id;
        /// <summary>
        /// Both fields are 16-bit, so neither can address an element beyond 65535.
        /// </summary>
        public ushort _index;
        public ushort _next;
    }
    
    /// <summary>
    /// This accurately packs the colors type explicitly
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]    
    public struct ColorArray
    {
        /// <summary>
        /// All three fields share offset 0, so they are one array reference viewed through either
        /// element type, and no elements are copied.
        /// </summary>
        [FieldOffset(0)]
        public float[] float_colors;
        [FieldOffset(0)]
        public Color[] vectors;        
        [FieldOffset(0)]
        public Color[] colors;
    }

    #endregion
}
