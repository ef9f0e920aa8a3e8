/*
 * Holds the data for editing transfer functions: control points that pair a color or an opacity
 * with an iso value, a comparer that orders them by iso value, and a Blob that keeps up to sixteen
 * emission points in a fixed array whose first _number_of_emission_points entries are live. Blob's
 * add and remove methods keep that live range ordered by calling
 * TransferFunction.SortTransferControlPoints after each change. Its setters edit entries in place
 * without re-sorting. ColorMaps supplies read-only color ramps as plain Color arrays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Diva.Utilities {
    /// <summary>
    /// One transfer-function point. _color is a Vector4, so a Color argument is stored as its (r,
    /// g, b, a) components.
    /// </summary>
    public struct TransferControlPoint {
        /// <summary>
        /// Color point: the full color, alpha included, goes into _color and both parameters are
        /// zeroed.
        /// </summary>
        public TransferControlPoint(Color color, int isovalue) {
            _color = color;
            _iso_value = isovalue;
            _parameter_1 = 0.0f;
            _parameter_2 = 0.0f;
        }

        /// <summary>
        /// Opacity point: red, green and blue are set to 0, alpha goes into the w component, and p1
        /// and p2 are stored as given.
        /// </summary>
        public TransferControlPoint(float alpha, int isovalue, float p1, float p2) {
            _color.x = 0.0f;
            _color.y = 0.0f;
            _color.z = 0.0f;
            _color.w = alpha;
            _iso_value = isovalue;
            _parameter_1 = p1;
            _parameter_2 = p2;
        }

        public Vector4 _color;
        public int _iso_value;
        public float _parameter_1;
        public float _parameter_2;
    }

    /// <summary>
    /// Groups four Vector4 values; each Blob holds a 16-entry array of them, sized to match its
    /// emission points.
    /// </summary>
    public struct Cubic {
        public Cubic(Vector4 a, Vector4 b, Vector4 c, Vector4 d) {
            _a = a;
            _b = b;
            _c = c;
            _d = d;
        }

        public Vector4 _a,
                       _b,
                       _c,
                       _d;
    };

    /// <summary>
    /// Orders points by ascending iso value. The difference is negative when x comes first, zero
    /// for equal iso values and positive otherwise; for example, 100 against 256 gives -156.
    /// </summary>
    public class IsoValuePointComparer : IComparer<TransferControlPoint> {
        public int Compare(TransferControlPoint x, TransferControlPoint y) {
            return x._iso_value - y._iso_value;
        }
    }

    /// <summary>
    /// A shape with a position (_abscissa, _ordinate), two radii, an opacity and a rotation, plus
    /// its own emission control points held in fixed arrays of 16.
    /// </summary>
    public class Blob {
        public Blob(uint index, 
                    float feature_1,
                    float feature_2, 
                    float radius_x, 
                    float radius_y, 
                    float alpha) {
            // A new blob starts inactive with no rotation and two emission points, black at iso
            // value 0 and white at 256. RemoveEmissionPoint never removes the first or the last
            // point.
            _active = false;
            _index = index;
            // Max allowed by Kd texture
            _emission_control_points = new TransferControlPoint[16];
            _emission_cubics = new Cubic[16];

            _abscissa = feature_1;
            _ordinate = feature_2;
            _radius_x = radius_x;
            _radius_y = radius_y;
            _alpha = alpha;

            // Set Background emission control points to default
            _number_of_emission_points = 2;
            _rotation_in_degrees = 0;
            _emission_control_points[0] = new TransferControlPoint(Color.black, 0);
            _emission_control_points[1] = new TransferControlPoint(Color.white, 256);
        }

        /// <summary>
        /// Appends the point after the live entries, re-sorts them, then finds where it landed by
        /// searching the live range for its iso value. Example: with points at 0 and 256, adding
        /// 100 gives 0, 100, 256 and index 1. If another point already has the same iso value, the
        /// search returns the first match, which may be that other point. Returns -1 with index 0
        /// when all 16 slots are full, otherwise 0.
        /// </summary>
        public int AddEmissionPoint(Color color, int iso_value, out uint index) {
            if (_number_of_emission_points == 16) {
                index = 0;
                return -1;
            }
            TransferControlPoint point = new TransferControlPoint(color, iso_value);
            _emission_control_points[_number_of_emission_points] = point;
            ++_number_of_emission_points;

            // Resort
            TransferFunction.SortTransferControlPoints(_number_of_emission_points, _emission_control_points);

            index = (uint)Array.FindIndex(_emission_control_points, 0, _number_of_emission_points, p => p._iso_value == iso_value);
            return 0;
        }

        /// <summary>
        /// Refuses index 0 and the last live index, so with only two points nothing can be removed.
        /// The chosen point is swapped with the last live entry and dropped by shrinking the count,
        /// and the sort puts the former last point back in order. Example: removing index 1 from 0,
        /// 100, 180, 256 swaps to 0, 256, 180, 100, shrinks to 0, 256, 180 and sorts to 0, 180,
        /// 256. Returns -1 when refused, otherwise 0.
        /// </summary>
        public int RemoveEmissionPoint(uint index) {
            if (index >= _number_of_emission_points - 1 || index == 0) { // Last one is alway max 
                return -1;
            }

            // Swap point to the end 
            TransferFunction.Swap(_emission_control_points, index, (uint)(_number_of_emission_points - 1));

            // Decrement number of points
            _number_of_emission_points--;

            // Sort remaining
            TransferFunction.SortTransferControlPoints(_number_of_emission_points, _emission_control_points);
            return 0;
        }

        /// <summary>
        /// Writes the iso value in place without re-sorting, so the live range keeps its old order
        /// until an add or remove sorts it again. End points can be changed here as well. Returns
        /// -1 for an index outside the live points.
        /// </summary>
        public int SetEmissionPointIsoValue(uint index, int iso_value) {
            if (index >= _number_of_emission_points || index < 0) {
                return -1;
            }

            _emission_control_points[index]._iso_value = iso_value;
            return 0;
        }

        /// <summary>
        /// Replaces the color in place, converting the Color to the Vector4 field. Returns -1 for
        /// an index outside the live points.
        /// </summary>
        public int SetEmissionPointColor(uint index, Color color) {
            if (index >= _number_of_emission_points || index < 0) {
                return -1;
            }

            _emission_control_points[index]._color = color;
            return 0;
        }

        public bool _active;
        public uint _index;
        public TransferControlPoint[] _emission_control_points;
        public Cubic[] _emission_cubics;
        public Color[] _emission_colors;
        public Texture2D _blob_texture; // (Abscissa, Ordinate)
        /// <summary>
        /// Count of live entries at the front of _emission_control_points. The methods here keep it
        /// between 2 and 16 and bound every index check by it.
        /// </summary>
        public int _number_of_emission_points;
        public float _abscissa;
        public float _ordinate;
        public float _radius_x, _radius_y;
        public float _alpha;
        public float _rotation_in_degrees;
        public ShapeType2F _shape_type;
    }

    /// <summary>
    /// Color ramps stored as arrays of 4 to 7 colors. Each array repeats its first and its last
    /// color, so every ramp begins with two equal entries and ends with two equal entries.
    /// </summary>
    public static class ColorMaps {
        public static readonly Color[] _red = {
                                        Color.black,
                                        Color.black,
                                        Color.red,
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _green = {
                                        Color.black,
                                        Color.black,
                                        Color.green,
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _blue = {
                                        Color.black,
                                        Color.black,
                                        new Color(0.0f, 0.4f, 1.0f, 1.0f),
                                        Color.white, 
                                        Color.white
                                        };

        public static readonly Color[] _cyan = {
                                        Color.black,
                                        Color.black,
                                        Color.cyan,
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _magenta = {
                                        Color.black,
                                        Color.black,
                                        Color.magenta,
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _yellow = {
                                        Color.black,
                                        Color.black,
                                        Color.yellow,
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _grey = {
                                        Color.black,
                                        Color.black,
                                        Color.white,
                                        Color.white
                                     };

        public static readonly Color[] _red_hot = {
                                        Color.black,
                                        Color.black,
                                        Color.red,
                                        Color.yellow,
                                        Color.white,
                                        Color.white
                                };

        public static readonly Color[] _cyan_hot = {
                                        Color.black,
                                        Color.black,
                                        Color.blue,
                                        Color.cyan,
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _inferno = {
                                        Color.black,
                                        Color.black,
                                        Color.magenta,
                                        Color.yellow,
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _flesh = {
                                        Color.black,
                                        Color.black,
                                        Color.white,
                                        Color.red,
                                        Color.red
                                    };

        public static readonly Color[] _bone = {
                                        Color.black,
                                        Color.black,
                                        new Color(1.0f, 0.7f, 0.0f, 1.0f),
                                        Color.white,
                                        Color.white
                                    };

        public static readonly Color[] _blue_red = {
                                        Color.blue,
                                        Color.blue,
                                        Color.white,
                                        Color.red,
                                        Color.red
                                    };
        public static readonly Color[] _jet = {
                                    Color.black, 
                                    Color.black,
                                    Color.red,
                                    Color.yellow,
                                    Color.cyan,
                                    Color.white,
                                    Color.white
                                };
    }
}
