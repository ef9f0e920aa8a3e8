/*
 * Builds lookup tables that map an iso value to RGBA. Emission colours come from a natural cubic
 * spline through control points: CalculateCubicSpline solves for per-segment Cubic coefficients,
 * and ComputePointsOnSpline samples them one entry per iso step. Absorption comes from a spline or
 * from a clamped sum of symmetric or asymmetric Gaussians, chosen by AbsorptionCurveType.
 * ComputeFinalColor then joins emission RGB with the squared absorption as alpha. The
 * ComputeTransferFunction variants share that pipeline and differ only in where the control points
 * come from; ComputeTransferFunction2F instead splats rotated Gaussian ellipses for 16 blob slots
 * into a row-major 2D buffer and into per-blob textures.
 */
using System.Collections.Generic;
using UnityEngine;
using Dicom;
using Dicom.IO.Buffer;
using Dicom.Imaging;
using System.Linq;

namespace Diva.Utilities
{
    public class TransferFunctionUtilities
    {
        #region Transfer Function
        /// <summary>
        /// n arrives as the control point count and becomes the segment count after the decrement,
        /// so output needs n - 1 entries. At least two points are needed, since with one point
        /// gamma[n - 1] indexes -1. Points are treated as evenly spaced: each segment is
        /// parameterised from 0 to 1 regardless of its iso distance.
        /// </summary>
        public static void CalculateCubicSpline(int n, TransferControlPoint[] control_points, Cubic[] output)
        {

            n--;
            Vector4[] gamma = new Vector4[n + 1];
            Vector4[] delta = new Vector4[n + 1];
            Vector4[] D = new Vector4[n + 1];

            int i;

            /* We need here to solve the equation taken from: */
            /* http://mathworld.wolfram.com/CubicSpline.html  */
            /* First, calculate Gamma and Delta Prime values  */
            gamma[0] = Vector4.zero;
            // gamma holds the reciprocal pivots of a tridiagonal system with 2 on the end
            // diagonals, 4 inside and 1 beside the diagonal, solved forward and then back; the
            // values run 0.5, then 1/3.5 ≈ 0.286, then 1/(4 - 0.286) ≈ 0.269.
            gamma[0].x = 0.5f;
            gamma[0].y = 0.5f;
            gamma[0].z = 0.5f;
            gamma[0].w = 0.5f;

            for (i = 1; i < n; i++)
            {
                gamma[i] = 4 * Vector4.one - gamma[i - 1];
                gamma[i].x = 1.0f / gamma[i].x;
                gamma[i].y = 1.0f / gamma[i].y;
                gamma[i].z = 1.0f / gamma[i].z;
                gamma[i].w = 1.0f / gamma[i].w;
            }
            // The last row uses 2 instead of 4; with two points this gives gamma[1] = 1/(2 - 0.5)
            // = 2/3.
            gamma[n] = 2 * Vector4.one - gamma[n - 1];
            gamma[n].x = 1.0f / gamma[n].x;
            gamma[n].y = 1.0f / gamma[n].y;
            gamma[n].z = 1.0f / gamma[n].z;
            gamma[n].w = 1.0f / gamma[n].w;

            /* Now, Delta Prime values */
            delta[0] = 3 * Vector4.Scale(control_points[1]._color - control_points[0]._color, gamma[0]);
            for (i = 1; i < n; i++)
            {
                delta[i] = Vector4.Scale(3 * (control_points[i + 1]._color - control_points[i - 1]._color) - delta[i - 1], gamma[i]);
            }
            delta[n] = Vector4.Scale(3 * (control_points[n]._color - control_points[n - 1]._color) - delta[n - 1], gamma[n]);

            /* And finally, D values */
            D[n] = delta[n];
            for (i = n - 1; i >= 0; i--)
            {
                D[i] = delta[i] - Vector4.Scale(gamma[i], D[i + 1]);
            }

            /* Fill return Cubic array */
            for (i = 0; i < n; i++)
            {
                // These coefficients make each segment pass through point i at s = 0 and point i +
                // 1 at s = 1, with slopes D[i] and D[i + 1]; the two-point example gives 0, 1, 0,
                // 0, which is a straight line.
                output[i] = new Cubic(
                    control_points[i]._color,
                    D[i],
                    3 * (control_points[i + 1]._color - control_points[i]._color) - 2 * D[i] - D[i + 1],
                    2 * (control_points[i]._color - control_points[i + 1]._color) + D[i] + D[i + 1]);
            }
        }

        /// <summary>
        /// number_of_cubics is really the control point count, so the loop covers count - 1
        /// segments, and each segment yields as many samples as its iso span. Writing starts at
        /// index 0 whatever the first iso value is, so output needs at least last iso minus first
        /// iso entries. For example, isos 0, 16, 80 and 256 give 16 + 64 + 176 = 256 samples.
        /// </summary>
        public static void ComputePointsOnSpline(int number_of_cubics, TransferControlPoint[] control_points, Cubic[] cubics, ref Color[] output)
        {
            int number_of_cubics_subtracted = number_of_cubics - 1;

            int index_iterator = 0;

            for (int c = 0; c < number_of_cubics_subtracted; c++)
            {
                int number_of_points_to_compute = control_points[c + 1]._iso_value - control_points[c]._iso_value;

                /* Compute the Current Cubic Spline for each Point */
                for (int x = 0; x < number_of_points_to_compute; x++)
                {
                    // s runs from 0 to 1 inclusive, so a joint's value is written as the last
                    // sample of one segment and again as the first of the next; a one-sample
                    // segment gives its start.
                    float local_spline_index = (float)x / Mathf.Max(1.0f, (float)(number_of_points_to_compute - 1)); /* Offset within spline */
                    Vector4 result = GetPointOnSpline(cubics[c], local_spline_index);
                    output[index_iterator++] = result;
                }
            }
        }
        /// <summary>
        /// Sets only the alpha of the first TRANSFER_FUNCTION_WIDTH entries and leaves RGB as it
        /// was.
        /// </summary>
        public static void CalculateGaussianMixtureModel(int number_of_control_points, TransferControlPoint[] control_points, ref Color[] output)
        {
            for (int x = 0; x < Constants.TRANSFER_FUNCTION_WIDTH; x++)
            {
                output[x].a = GetPointOnGaussianMixtureModel(x, number_of_control_points, control_points);
            }
        }

        /// <summary>
        /// Uses _iso_value as the mean, _parameter_1 as the standard deviation (negatives count as
        /// 0) and _color.w as the peak height. For example, mean 80, deviation 10 and height 0.75
        /// at x = 90 give 0.75 * e^-0.5 ≈ 0.455. With a deviation of 0 the result is 0 away from
        /// the mean and NaN at the mean.
        /// </summary>
        public static float GetPointOnGaussian(float x, TransferControlPoint tcp)
        {
            float mu = tcp._iso_value;
            float std = tcp._parameter_1 > 0 ? tcp._parameter_1 : 0;
            return tcp._color.w * Mathf.Exp(-(x - mu) * (x - mu) / (2 * std * std));
        }

        /// <summary>
        /// Sums every point's Gaussian and clamps the total to [0, 1]; a NaN from any zero-width
        /// point at its own mean turns the whole value at that x into 0.
        /// </summary>
        public static float GetPointOnGaussianMixtureModel(float x, int number_of_control_points, TransferControlPoint[] gmm)
        {
            float gaussian_mixture_model_point = 0;
            for (int i = 0; i < number_of_control_points; i++)
            {
                gaussian_mixture_model_point += GetPointOnGaussian(x, gmm[i]);
            }
            return float.IsNaN(gaussian_mixture_model_point) ? 0 : Mathf.Clamp01(gaussian_mixture_model_point);
        }

        /// <summary>
        /// Like the symmetric fill, except that each point may have a different width on each side
        /// of its mean.
        /// </summary>
        public static void CalculateAsymmetricGaussianMixtureModel(int number_of_control_points, TransferControlPoint[] control_points, ref Color[] output)
        {
            for (int x = 0; x < Constants.TRANSFER_FUNCTION_WIDTH; x++)
            {
                output[x].a = GetPointOnAsymmetricGaussianMixtureModel(x, number_of_control_points, control_points);
            }
        }

        /// <summary>
        /// Sums and clamps as in the symmetric model, and a NaN total also maps to 0.
        /// </summary>
        public static float GetPointOnAsymmetricGaussianMixtureModel(float x, int number_of_control_points, TransferControlPoint[] agmm)
        {
            float asymmetric_gaussian_mixture_model_point = 0;
            for (int i = 0; i < number_of_control_points; i++)
            {
                asymmetric_gaussian_mixture_model_point += GetPointOnAsymmetricGaussian(x, agmm[i]);
            }
            return float.IsNaN(asymmetric_gaussian_mixture_model_point) ? 0 : Mathf.Clamp01(asymmetric_gaussian_mixture_model_point);
        }

        /// <summary>
        /// _parameter_1 is the width for x at or below the mean and _parameter_2 the width above
        /// it, each floored at 0. Both branches reach _color.w at x = mu, so the curve stays
        /// continuous there when both widths are positive.
        /// </summary>
        public static float GetPointOnAsymmetricGaussian(float x, TransferControlPoint tcp)
        {
            float mu = tcp._iso_value;
            float std_l = tcp._parameter_1 > 0 ? tcp._parameter_1 : 0;
            float std_r = tcp._parameter_2 > 0 ? tcp._parameter_2 : 0;
            if (x <= mu)
                return tcp._color.w * Mathf.Exp(-(x - mu) * (x - mu) / (2 * std_l * std_l));
            return tcp._color.w * Mathf.Exp(-(x - mu) * (x - mu) / (2 * std_r * std_r));
        }

        /// <summary>
        /// Takes RGB from emission and replaces alpha with the absorption alpha squared and clamped
        /// to [0, 1], so an absorption of 0.5 becomes 0.25. The emission's own alpha is discarded,
        /// and both inputs need TRANSFER_FUNCTION_WIDTH entries.
        /// </summary>
        public static void ComputeFinalColor(Color[] emission, Color[] absorption, ref Color[] output)
        {
            for (int a = 0; a < Constants.TRANSFER_FUNCTION_WIDTH; a++)
            {
                /* Compute final result of current control point */
                Vector4 color = (Vector4)emission[a];
                color.w = Mathf.Min(Mathf.Max(absorption[a].a * absorption[a].a, 0), 1);
                output[a] = color;
            }
        }

        /// <summary>
        /// Horner form of a + b*s + c*s^2 + d*s^3, applied to all four components at once.
        /// </summary>
        public static Vector4 GetPointOnSpline(Cubic c, float s)
        {
            /* Standard way to evaluate cubics. */
            return ((c._d * s + c._c) * s + c._b) * s + c._a;
        }

        /// <summary>
        /// Puts the left and right widths in output[0] and output[1], floored at 0 just as the
        /// asymmetric Gaussian reads them.
        /// </summary>
        public static void GetStandardDeviationOnAsymmetricGaussianMixtureModel(TransferControlPoint tcp, float[] output)
        {
            output[0] = tcp._parameter_1 > 0 ? tcp._parameter_1 : 0;
            output[1] = tcp._parameter_2 > 0 ? tcp._parameter_2 : 0;
        }

        /// <summary>
        /// Writes the single clamped width into both slots, giving the same two-value shape as the
        /// asymmetric version.
        /// </summary>
        public static void GetStandardDeviationOnGaussianMixtureModel(TransferControlPoint tcp, float[] output)
        {
            output[0] = tcp._parameter_1 > 0 ? tcp._parameter_1 : 0;
            output[1] = tcp._parameter_1 > 0 ? tcp._parameter_1 : 0;
        }
        /// <summary>
        /// Treats the list entries as counts. It returns -1 with both bounds zeroed when index is
        /// past the list, and -2 with the bounds untouched when the entry is 0. Otherwise it
        /// returns 0, with lower set to the sum of counts before index and upper to the emission
        /// point count minus the counts after index minus 1, floored at 0. For example, list 1, 0,
        /// 2, 1 with six emission points and index 2 gives lower 1 and upper 6 - 1 - 1 = 4.
        /// </summary>
        public static int GetLockedEmissionIndexBoundsOfAbsorptionPoint(List<int> list_locked_points, uint index, int number_of_emission_points_to_consider, ref uint lower_index_bound, ref uint upper_index_bound)
        {
            if (index >= list_locked_points.Count || index < 0)
            {
                lower_index_bound = 0;
                upper_index_bound = 0;
                return -1;
            }

            if (list_locked_points[(int)index] == 0)
            {
                return -2;
            }

            int lower_counter = 0;
            for (int i = 0; i < index; i++)
            {
                lower_counter += list_locked_points[i];
            }

            int upper_counter = 0;
            for (int i = (int)index + 1; i < list_locked_points.Count; i++)
            {
                upper_counter += list_locked_points[i];
            }
            lower_index_bound = (uint)lower_counter;
            // The conditional floors the value at 0 before the uint cast, so a negative difference
            // cannot wrap to a huge value.
            upper_index_bound = (uint)(number_of_emission_points_to_consider - upper_counter - 1 <= 0 ? 0 : number_of_emission_points_to_consider - upper_counter - 1);
            return 0;
        }

        /// <summary>
        /// Pair 1 starts at 0, 0 and pair 2 at the last emission index, and at index 0 neither
        /// changes. Otherwise pair 1 comes from the nearest earlier entry with a nonzero count, and
        /// pair 2 from the nearest entry at or after index with a nonzero count.
        /// </summary>
        public static void GetLockedEmissionIndexBoundsOfAbsorptionAdjacentPoints(List<int> list_locked_points, int number_emission_points, uint index, out uint lower_bound_1, out uint upper_bound_1, out uint lower_bound_2, out uint upper_bound_2)
        {
            lower_bound_1 = 0;
            upper_bound_1 = 0;
            lower_bound_2 = (uint)(number_emission_points - 1);
            upper_bound_2 = (uint)(number_emission_points - 1);

            if (index != 0) /* Then we are not at the first point */
            {
                int result = TransferFunctionUtilities.GetLockedEmissionIndexBoundsOfAbsorptionPoint(list_locked_points, index - 1, number_emission_points, ref lower_bound_1, ref upper_bound_1);
                if (result < 0 && result != -2)
                    return;

                int offset = -1;
                // Skips zero-count entries downward. Stepping below 0 casts a negative number to a
                // huge uint, which the helper reports as -1 with pair 1 zeroed, and the return
                // then leaves pair 2 at its default.
                while (result == -2)
                {
                    offset--;
                    result = TransferFunctionUtilities.GetLockedEmissionIndexBoundsOfAbsorptionPoint(list_locked_points, (uint)((int)index + offset), number_emission_points, ref lower_bound_1, ref upper_bound_1);
                    if (result < 0 && result != -2)
                        return;
                }
            }

            // Pair 2 is reached only if pair 1 was found without an early return.
            if (index != 0)
            {
                int result = TransferFunctionUtilities.GetLockedEmissionIndexBoundsOfAbsorptionPoint(list_locked_points, index, number_emission_points, ref lower_bound_2, ref upper_bound_2);
                if (result < 0 && result != -2)
                    return;

                int offset = 0;
                // Skips zero-count entries upward; running past the end yields -1, which zeroes
                // pair 2 rather than leaving it at the last index.
                while (result == -2)
                {
                    offset++;
                    result = TransferFunctionUtilities.GetLockedEmissionIndexBoundsOfAbsorptionPoint(list_locked_points, (uint)((int)index + offset), number_emission_points, ref lower_bound_2, ref upper_bound_2);
                    if (result < 0 && result != -2)
                        return;
                }
            }
        }
        /// <summary>
        /// In single-channel mode, output needs five slots and gets a black to orange to white ramp
        /// over isos 0 to 256. Otherwise it needs two slots: black at 0 and the channel's colour at
        /// 256, which the spline turns into a straight ramp. An unknown channel number leaves
        /// output[1] as it was.
        /// </summary>
        public static void ComputeInitialEmissionPoints(uint channel_number, TransferControlPoint[] output, bool single_channel = false)
        {

            output[0] = new TransferControlPoint(Color.black, 0);
            if (single_channel)
            {
                output[0] = new TransferControlPoint(Color.black, 0);
                output[1] = new TransferControlPoint(Color.black, 32);
                output[2] = new TransferControlPoint(new Color(1f, 0.7f, 0f, 1f), 128);
                output[3] = new TransferControlPoint(Color.white, 220);
                output[4] = new TransferControlPoint(Color.white, 256);
                return;
            }
            switch (channel_number)
            {
                case 0: // ChA   
                    output[1] = new TransferControlPoint(Color.red, 256);
                    break;
                case 1: // ChB
                    output[1] = new TransferControlPoint(Color.green, 256);
                    break;
                case 2: // ChC
                    output[1] = new TransferControlPoint(Color.cyan, 256);
                    break;
                case 3: // ChD
                    output[1] = new TransferControlPoint(Color.white, 256);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes four slots, so output needs at least four entries; the spline and both Gaussian
        /// models read these same points, depending on the curve type chosen later.
        /// </summary>
        public static void ComputeInitialAbsorptionPoints(TransferControlPoint[] output)
        {
            output[0] = new TransferControlPoint(0f, 0, 10, 10);
            output[1] = new TransferControlPoint(0f, 16, 10, 10);
            output[2] = new TransferControlPoint(0.75f, 80, 10, 10);
            output[3] = new TransferControlPoint(1f, 256, 0, 0);
        }

        /// <summary>
        /// Alpha-weighted mean of RGB with alpha forced to 1: red at alpha 1 and blue at alpha 3
        /// give (0.25, 0, 0.75, 1). An empty array or all-zero alphas divide 0 by 0 and yield NaN
        /// components.
        /// </summary>
        public static Vector4 ComputeAverageColor(Color[] colors)
        {
            Vector4 output = new Vector4();
            float w_comp = 0.0f;
            for (int i = 0; i < colors.Length; i++)
            {
                Vector4 vec4 = (Vector4)(colors[i]);
                output.x += vec4.x * vec4.w;
                output.y += vec4.y * vec4.w;
                output.z += vec4.z * vec4.w;
                w_comp += vec4.w;
            }
            output.x /= w_comp;
            output.y /= w_comp;
            output.z /= w_comp;
            output.w = 1;
            return output;
        }

        /// <summary>
        /// Runs the full pipeline on the transfer function's own point arrays and overwrites its
        /// cubic arrays. A curve type that is not listed leaves absorption at its default of zero,
        /// so every output alpha becomes 0.
        /// </summary>
        public static void ComputeTransferFunction(TransferFunction transfer_function, ref Color[] output, AbsorptionCurveType curve_type)
        {
            /* Calculate and evaluate the control points' cubic spline PER channel used to compute the Emission Tranfer Function */
            TransferFunctionUtilities.CalculateCubicSpline(transfer_function._number_of_emission_points, transfer_function._emission_control_points, transfer_function._emission_cubics);
            Color[] emission = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
            TransferFunctionUtilities.ComputePointsOnSpline(transfer_function._number_of_emission_points, transfer_function._emission_control_points, transfer_function._emission_cubics, ref emission);

            /* Calculate and evaluate the control points' polynomial used in the Absorption Tranfer Function */
            Color[] absorption = new Color[Constants.TRANSFER_FUNCTION_WIDTH];

            switch (curve_type)
            {
                case AbsorptionCurveType.Spline:
                    {
                        /* Calculate and evaluate the control points' cubic spline used to compute the Absorption Tranfer Function */
                        TransferFunctionUtilities.CalculateCubicSpline(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, transfer_function._absorption_cubics);
                        TransferFunctionUtilities.ComputePointsOnSpline(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, transfer_function._absorption_cubics, ref absorption);
                        break;
                    }
                case AbsorptionCurveType.AsymmetricGaussianMixtureModel:
                    {
                        TransferFunctionUtilities.CalculateAsymmetricGaussianMixtureModel(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, ref absorption);
                        break;
                    }
                case AbsorptionCurveType.GaussianMixtureModel:
                    {
                        TransferFunctionUtilities.CalculateGaussianMixtureModel(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, ref absorption);
                        break;
                    }
            }

            TransferFunctionUtilities.ComputeFinalColor(emission, absorption, ref output);
        }
        /// <summary>
        /// For each of the 16 slots whose _active flag is set, samples the blob's emission spline
        /// into a one-row texture and stores those colours on the blob. It then draws a rotated
        /// elliptical Gaussian twice: into output at the blob's position, and unrotated into a new
        /// blob texture. Both blobs and transfer_function._blobs need 16 entries. output is never
        /// cleared, and a later blob overwrites earlier ones pixel by pixel rather than blending
        /// with them.
        /// </summary>
        public static void ComputeTransferFunction2F(TransferFunction transfer_function, Color[] output, Blob[] blobs)
        {
            Vector2Int position_in_visualization = Vector2Int.zero;
            float _rx = 0, _ry = 0;
            int max_y = 0;
            Vector2Int local_position_in_tensor = Vector2Int.zero;

            for (int k = 0; k < 16; k++)
            {
                if (blobs[k]._active)
                {
                    // EMMISION

                    /* Calculate and evaluate the control points' cubic spline PER channel used to compute the Emission Tranfer Function */
                    TransferFunctionUtilities.CalculateCubicSpline(transfer_function._blobs[k]._number_of_emission_points, transfer_function._blobs[k]._emission_control_points, transfer_function._blobs[k]._emission_cubics);
                    Color[] emission = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
                    TransferFunctionUtilities.ComputePointsOnSpline(transfer_function._blobs[k]._number_of_emission_points, transfer_function._blobs[k]._emission_control_points, transfer_function._blobs[k]._emission_cubics, ref emission);
                    blobs[k]._emission_colors = emission;
                    Texture2D _emission = new Texture2D(Constants.TRANSFER_FUNCTION_WIDTH, 1);
                    _emission.SetPixels(emission);
                    _emission.Apply();

                    // _abscissa and _ordinate are multiplied by the table's width and height to
                    // get the centre, and _radius_x and _radius_y are full extents that get halved
                    // into _rx and _ry.
                    position_in_visualization = new Vector2Int((int)(blobs[k]._abscissa * Constants.TRANSFER_FUNCTION_WIDTH), (int)(blobs[k]._ordinate * Constants.TRANSFER_FUNCTION_HEIGHT));

                    _rx = blobs[k]._radius_x / 2;
                    _ry = blobs[k]._radius_y / 2;
                    Color[] texture_pixels = new Color[(int)(blobs[k]._radius_x * blobs[k]._radius_y)];
                    float rotation_in_radians = blobs[k]._rotation_in_degrees * Mathf.Deg2Rad;

                    /* draw ellipse */
                    for (int x = -2 * (int)_rx; x <= 2 * (int)_rx; x++)
                    {
                        float gaussian_x = ((float)x) / 2;
                        max_y = Mathf.RoundToInt(Mathf.Sqrt(_ry * _ry * (1 - gaussian_x * gaussian_x / (_rx * _rx))));
                        for (int y = -max_y; y <= max_y; y++)
                        {
                            /* gaussian function */
                            float alpha = Mathf.Exp(-gaussian_x * gaussian_x / (4 * _rx * _rx) - y * y / (4 * _ry * _ry));
                            // At gx = _rx and y = 0 the exponent is -0.25, so alpha is about 0.78
                            // at the ellipse edge. The colour is read across the emission row at
                            // (gx + _rx) / (2 * _rx), from 0 at the left edge to 1 at the right.
                            Color pixel = _emission.GetPixelBilinear((gaussian_x + _rx) / (2 * _rx), 0.5f);

                            /* for the blob texture */
                            local_position_in_tensor.x = Mathf.RoundToInt(gaussian_x * Mathf.Cos(rotation_in_radians) - y * Mathf.Sin(rotation_in_radians));
                            local_position_in_tensor.y = Mathf.RoundToInt(gaussian_x * Mathf.Sin(rotation_in_radians) + y * Mathf.Cos(rotation_in_radians));
                            // The rotated offset is added to the blob centre; the check below
                            // drops points outside the table, and output is row-major, indexed y *
                            // WIDTH + x.
                            local_position_in_tensor.x += position_in_visualization.x;
                            local_position_in_tensor.y += position_in_visualization.y;
                            if (local_position_in_tensor.y >= 0 && local_position_in_tensor.y < Constants.TRANSFER_FUNCTION_HEIGHT && local_position_in_tensor.x >= 0 && local_position_in_tensor.x < Constants.TRANSFER_FUNCTION_WIDTH)
                            {
                                output[local_position_in_tensor.y * Constants.TRANSFER_FUNCTION_WIDTH + local_position_in_tensor.x] = pixel;
                                output[local_position_in_tensor.y * Constants.TRANSFER_FUNCTION_WIDTH + local_position_in_tensor.x].a = alpha * blobs[k]._alpha;
                            }

                            /* for the texture rendered in the absorption function */
                            local_position_in_tensor.x = Mathf.RoundToInt(gaussian_x + _rx);
                            // The texture copy skips rotation: x is shifted by _rx and y by
                            // (int)_ry so the bounding box starts at 0, 0, and pixels that are
                            // never hit stay transparent black.
                            local_position_in_tensor.y = y + (int)_ry;
                            if (local_position_in_tensor.y >= 0 && local_position_in_tensor.y < (int)blobs[k]._radius_y && local_position_in_tensor.x >= 0 && local_position_in_tensor.x < (int)blobs[k]._radius_x)
                            {
                                texture_pixels[local_position_in_tensor.y * (int)blobs[k]._radius_x + local_position_in_tensor.x] = pixel;
                                texture_pixels[local_position_in_tensor.y * (int)blobs[k]._radius_x + local_position_in_tensor.x].a = alpha * blobs[k]._alpha;
                            }
                        }
                    }
                    // The new texture replaces the blob's previous one and uses clamp wrapping and
                    // bilinear filtering; Apply uploads the pixels.
                    blobs[k]._blob_texture = new Texture2D((int)blobs[k]._radius_x, (int)blobs[k]._radius_y);
                    blobs[k]._blob_texture.wrapMode = TextureWrapMode.Clamp;
                    blobs[k]._blob_texture.filterMode = FilterMode.Bilinear;
                    blobs[k]._blob_texture.SetPixels(texture_pixels);
                    blobs[k]._blob_texture.Apply();
                }
            }
        }
        /// <summary>
        /// Replaces the transfer function's emission points and count with one point per colormap
        /// entry, then runs the same absorption and merge steps as ComputeTransferFunction. The
        /// points array has 16 slots, so the colormap needs 2 to 16 entries.
        /// </summary>
        public static void ComputeTransferFunctionFromColormap(TransferFunction transfer_function, Color[] output, Color[] colormap, AbsorptionCurveType curve_type)
        {
            transfer_function._number_of_emission_points = colormap.Length;
            /* Creation of control points for each channel of emission function */
            TransferControlPoint[] emission_points = new TransferControlPoint[16];
            for (int k = 0; k < colormap.Length; k++)
            {
                emission_points[k]._color = new Vector4(colormap[k].r, colormap[k].g, colormap[k].b, colormap[k].a);
                // The spacing is (TRANSFER_FUNCTION_WIDTH / length) - 1 in integer division, and
                // the last point is forced to 256. With a width of 256 and four colours, the isos
                // are 0, 63, 126 and 256, so the last segment is the longest.
                emission_points[k]._iso_value = k * (Constants.TRANSFER_FUNCTION_WIDTH / colormap.Length - 1);
                if (k == colormap.Length - 1)
                {
                    emission_points[k]._iso_value = 256;
                }
            }
            transfer_function._emission_control_points = emission_points;
            /* Calculate and evaluate the control points' cubic spline PER channel used to compute the Emission Tranfer Function */
            TransferFunctionUtilities.CalculateCubicSpline(transfer_function._number_of_emission_points, transfer_function._emission_control_points, transfer_function._emission_cubics);
            Color[] emission = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
            TransferFunctionUtilities.ComputePointsOnSpline(transfer_function._number_of_emission_points, transfer_function._emission_control_points, transfer_function._emission_cubics, ref emission);

            /* Calculate and evaluate the control points' cubic spline used to compute the Absorption Tranfer Function */
            Color[] absorption = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
            switch (curve_type)
            {
                case AbsorptionCurveType.Spline:
                    {
                        /* Calculate and evaluate the control points' cubic spline used to compute the Absorption Tranfer Function */
                        TransferFunctionUtilities.CalculateCubicSpline(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, transfer_function._absorption_cubics);
                        TransferFunctionUtilities.ComputePointsOnSpline(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, transfer_function._absorption_cubics, ref absorption);
                        break;
                    }
                case AbsorptionCurveType.AsymmetricGaussianMixtureModel:
                    {
                        TransferFunctionUtilities.CalculateAsymmetricGaussianMixtureModel(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, ref absorption);
                        break;
                    }
                case AbsorptionCurveType.GaussianMixtureModel:
                    {
                        TransferFunctionUtilities.CalculateGaussianMixtureModel(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, ref absorption);
                        break;
                    }
            }
            TransferFunctionUtilities.ComputeFinalColor(emission, absorption, ref output);
        }

        /// <summary>
        /// Runs the same pipeline on a freshly constructed TransferFunction; emission is sampled
        /// into a 256-entry array, while absorption uses TRANSFER_FUNCTION_WIDTH.
        /// </summary>
        public static void ComputeInitialTransferFunction(Color[] output, AbsorptionCurveType curve_type)
        {
            /* create transfer function with no channels */
            TransferFunction transfer_function = new TransferFunction(0, false);

            /* Calculate and evaluate the control points' cubic spline PER channel used to compute the Emission Tranfer Function */
            CalculateCubicSpline(transfer_function._number_of_emission_points, transfer_function._emission_control_points, transfer_function._emission_cubics);
            Color[] emission = new Color[256];
            ComputePointsOnSpline(transfer_function._number_of_emission_points, transfer_function._emission_control_points, transfer_function._emission_cubics, ref emission);

            /* Calculate and evaluate the control points' cubic spline used to compute the Absorption Tranfer Function */
            Color[] absorption = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
            switch (curve_type)
            {
                case AbsorptionCurveType.Spline:
                    {
                        /* Calculate and evaluate the control points' cubic spline used to compute the Absorption Tranfer Function */
                        CalculateCubicSpline(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, transfer_function._absorption_cubics);
                        ComputePointsOnSpline(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, transfer_function._absorption_cubics, ref absorption);
                        break;
                    }
                case AbsorptionCurveType.AsymmetricGaussianMixtureModel:
                    {
                        CalculateAsymmetricGaussianMixtureModel(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, ref absorption);
                        break;
                    }
                case AbsorptionCurveType.GaussianMixtureModel:
                    {
                        CalculateGaussianMixtureModel(transfer_function._number_of_absorption_points, transfer_function._absorption_control_points, ref absorption);
                        break;
                    }
            }

            ComputeFinalColor(emission, absorption, ref output);
        }
        /// <summary>
        /// Overwrites every slot with a new Blob built from its index and the same fixed arguments;
        /// ComputeTransferFunction2F expects 16 slots.
        /// </summary>
        public static void ComputeInitialBlobs(Blob[] blobs)
        {
            for (uint i = 0; i < blobs.Length; i++)
            {
                blobs[i] = new Blob(i, 127f, 127f, 40f, 40f, 1f);
            }
        }
        #endregion
    }
}
