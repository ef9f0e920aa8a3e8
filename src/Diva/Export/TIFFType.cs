/*
 * Declares TIFFType, a uint enum whose eight members take the values 0 to 7 in declaration order.
 */
using Diva.Scene;
using Diva.Scene.View;
using Diva.Utilities;
using Diva.Volume;
using LibTiff;
using UnityEngine;

namespace Diva.Export
{
    public enum TIFFType : uint
    {
        Filter,
        Tagger,
        Eraser,
        Cropper,
        TransferFunction,
        SelectorMask,
        SelectorCrop,
        SelectorErase
    }
}
