/*
 * Converts transfer functions between the in-memory TransferFunction, Blob and
 * TransferControlPoint types and serializable records for the saved JSON files. The abstract base
 * holds the emission points for both kinds. FromEmissionPoints copies the first n points into
 * plain iso/r/g/b records, and ToEmissionPoints writes them back into an array the caller owns.
 * The 1D record adds a channel, an overall alpha and absorption points, and the 2F record adds a
 * blob's centre, radii, rotation and alpha. Loading fills existing objects passed by ref, so their
 * point arrays must already hold at least the saved counts.
 */
using System;
using Diva.Utilities;
using UnityEngine;

namespace Diva.Export
{
    /// <summary>
    /// The emission control points of a saved transfer function: iso value and colour of each.
    /// </summary>
    [Serializable]
    public abstract class EmissionTransferFunction
    {
        /// <summary>
        /// The nested class is [Serializable] so that its points are written as part of the outer
        /// record.
        /// </summary>
        [Serializable]
        public class EmissionControlPoint
        {
            public int _iso_value;
            /// <summary>
            /// Only the colour's x, y and z are saved. On load the three-argument Color constructor
            /// sets alpha to 1.
            /// </summary>
            public float _r, _g, _b;
        }

        /// <summary>
        /// The load loop runs to this count rather than to the array length, so _emission_points
        /// needs at least this many entries.
        /// </summary>
        public int _number_of_emission_points;
        public EmissionControlPoint[] _emission_points;

        /// <summary>
        /// This copies entries 0 to number_of_points - 1. Slots of points past the count are not
        /// saved, and a count of 0 gives an empty array.
        /// </summary>
        protected void FromEmissionPoints(int number_of_points, TransferControlPoint[] points)
        {
            _number_of_emission_points = number_of_points;
            _emission_points = new EmissionControlPoint[number_of_points];
            for (int i = 0; i < number_of_points; i++)
            {
                _emission_points[i] = new EmissionControlPoint { _iso_value = points[i]._iso_value, _r = points[i]._color.x, _g = points[i]._color.y, _b = points[i]._color.z };
            }
        }

        /// <summary>
        /// This overwrites entries in place up to the saved count and leaves later entries as they
        /// were. The count stored next to the array decides how many are read.
        /// </summary>
        protected void ToEmissionPoints(TransferControlPoint[] points)
        {
            for (int i = 0; i < _number_of_emission_points; i++)
            {
                points[i] = new TransferControlPoint(new Color(_emission_points[i]._r, _emission_points[i]._g, _emission_points[i]._b), _emission_points[i]._iso_value);
            }
        }
    }

    /// <summary>
    /// One channel of transfer_function.json: its alpha, emission points and absorption points.
    /// </summary>
    [Serializable]
    public class TransferFunction1D : EmissionTransferFunction
    {
        [Serializable]
        public class AbsorptionControlPoint
        {
            public int _iso_value;
            public float _alpha;
        }

        /// <summary>
        /// The channel is stored as the caller passes it. Nothing here checks it against the
        /// volume's channel count.
        /// </summary>
        public uint _channel;
        /// <summary>
        /// This is an overall alpha for the channel, separate from the per-point alphas of the
        /// absorption points.
        /// </summary>
        public float _alpha;
        public int _number_of_absorption_points;
        public AbsorptionControlPoint[] _absorption_points;

        public static TransferFunction1D FromTransferFunction(uint channel, TransferFunction transfer_function, float alpha)
        {
            TransferFunction1D output = new TransferFunction1D { _channel = channel, _alpha = alpha };
            output.FromEmissionPoints(transfer_function._number_of_emission_points, transfer_function._emission_control_points);
            output._number_of_absorption_points = transfer_function._number_of_absorption_points;
            // The array is sized to the count exactly, so unused slots of the source array are not
            // written.
            output._absorption_points = new AbsorptionControlPoint[output._number_of_absorption_points];
            for (int i = 0; i < output._number_of_absorption_points; i++)
            {
                TransferControlPoint point = transfer_function._absorption_control_points[i];
                // Only the w component of an absorption point's colour is kept, as its alpha.
                output._absorption_points[i] = new AbsorptionControlPoint { _iso_value = point._iso_value, _alpha = point._color.w };
            }
            return output;
        }

        /// <summary>
        /// Absorption points take the widths of an added point (10 iso values on each side): widths are not saved.
        /// </summary>
        public static void ToTransferFunction(TransferFunction1D input, ref TransferFunction transfer_function, ref float alpha)
        {
            // The count is set before the points are copied, and the target array must already be
            // at least this long.
            transfer_function._number_of_emission_points = input._number_of_emission_points;
            input.ToEmissionPoints(transfer_function._emission_control_points);
            transfer_function._number_of_absorption_points = input._number_of_absorption_points;
            for (int i = 0; i < input._number_of_absorption_points; i++)
            {
                // A saved point at iso 100 comes back spanning 90 to 110.
                transfer_function._absorption_control_points[i] = new TransferControlPoint(input._absorption_points[i]._alpha, input._absorption_points[i]._iso_value, 10, 10);
            }
            // The overall alpha goes back through the ref parameter, which is why the caller
            // passes it by reference.
            alpha = input._alpha;
        }
    }

    [Serializable]
    public class TransferFunction1DArray
    {
        /// <summary>
        /// The array sits in a named field because a bare array cannot be the root object for
        /// Unity's JsonUtility.
        /// </summary>
        public TransferFunction1D[] _transfer_function_1d;
    }

    /// <summary>
    /// One active blob of transfer_function_2f.json: its index, geometry, opacity and emission points.
    /// </summary>
    [Serializable]
    public class TransferFunction2F : EmissionTransferFunction
    {
        /// <summary>
        /// The index is the one the caller passes, so it places the blob back in the same slot on
        /// load.
        /// </summary>
        public uint _index;
        /// <summary>
        /// These are the blob's centre in the two-feature plane, as abscissa and ordinate.
        /// </summary>
        public float _abscissa, _ordinate;
        public float _radius_x, _radius_y;
        public float _alpha;
        /// <summary>
        /// The rotation is kept in degrees, and no conversion happens in either direction.
        /// </summary>
        public float _rotation_in_degrees;

        public static TransferFunction2F FromTransferFunction2F(uint index, Blob blob)
        {
            TransferFunction2F output = new TransferFunction2F
            {
                _index = index,
                _abscissa = blob._abscissa,
                _ordinate = blob._ordinate,
                _radius_x = blob._radius_x,
                _radius_y = blob._radius_y,
                _alpha = blob._alpha,
                _rotation_in_degrees = blob._rotation_in_degrees
            };
            output.FromEmissionPoints(blob._number_of_emission_points, blob._emission_control_points);
            return output;
        }

        /// <summary>
        /// Only active blobs are saved, so the blob written to becomes active.
        /// </summary>
        public static void ToTransferFunction2F(TransferFunction2F input, ref Blob blob)
        {
            blob._active = true;
            blob._abscissa = input._abscissa;
            blob._ordinate = input._ordinate;
            blob._radius_x = input._radius_x;
            blob._radius_y = input._radius_y;
            blob._alpha = input._alpha;
            blob._rotation_in_degrees = input._rotation_in_degrees;
            // The count is written first, and blob._emission_control_points must already hold at
            // least that many entries.
            blob._number_of_emission_points = input._number_of_emission_points;
            input.ToEmissionPoints(blob._emission_control_points);
        }
    }

    [Serializable]
    public class TransferFunction2FArray
    {
        public TransferFunction2F[] _transfer_function_2f;
    }
}
