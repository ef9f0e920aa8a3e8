/*
 * Keeps each open volume's per-channel transfer function state in a dictionary keyed by volume and
 * connects it to the desktop interface's events. Most edits go through Edit, which changes the
 * channel's TransferFunction, rebuilds its colour table, pushes the table to the scene and redraws
 * the panel from the new table. A channel's opacity on the scene is its alpha, or 0 while it is
 * hidden, so hiding never loses the alpha. The handlers index the dictionary directly, so
 * InitializeVolumeTransferFunction must have run for a volume before any of its events arrive. The
 * end of an edition saves the volume's functions, and deleting the volume drops its entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Diva.Utilities;

namespace Diva
{
    /// <summary>
    /// The channel transfer functions on the desktop: the edits of a channel's panel go into the volume's transfer
    /// functions, whose colour tables go onto the scene and back into the panel; the end of an edition saves them.
    /// </summary>
    public partial class Main
    {
        /// <summary>
        /// A volume's channels: the transfer functions and alphas that are saved, and what the panel sets besides.
        /// </summary>
        class TransferFunctions
        {
            /// <summary>
            /// Every array in this class is indexed by channel and has one entry per channel, n
            /// being the volume's samples per pixel.
            /// </summary>
            public TransferFunction[] _channels;
            /// <summary>
            /// Start at 1 for each channel and go to the scene only through SetChannelOpacity,
            /// where a hidden channel gets 0 instead.
            /// </summary>
            public float[] _alphas;
            public bool[] _hidden;
            public bool[] _locked;
            /// <summary>
            /// Hold the default enum value until the panel picks a curve; each table rebuild reads
            /// the channel's curve from here.
            /// </summary>
            public AbsorptionCurveType[] _curves;
            /// <summary>
            /// Each channel's colour table has Constants.TRANSFER_FUNCTION_WIDTH entries, and its
            /// alpha column is the absorption curve shown in the panel.
            /// </summary>
            public Color[][] _colors;
            /// <summary>
            /// A channel's entry stays null until SampleLock stores one colour per emission point.
            /// </summary>
            public Color[][] _lock_samples;
        }

        /// <summary>
        /// The handlers index this map without checking, so an event for a volume with no entry
        /// throws KeyNotFoundException.
        /// </summary>
        Dictionary<Volume.Volume, TransferFunctions> _transfer_functions = new Dictionary<Volume.Volume, TransferFunctions>();

        partial void StartTransferFunctions()
        {
            _context_interface.OnVolumeChannelSelection += EditVolumeTransferFunction;
            _context_interface.OnVolumeChannelToggle += (volume, channel) =>
            {
                // Only the flag flips; the alpha stays as it was, so showing the channel again
                // restores its former opacity.
                _transfer_functions[volume]._hidden[channel] = !_transfer_functions[volume]._hidden[channel];
                SetChannelOpacity(volume, channel);
            };
            _context_interface.OnTransferFunctionChannelAlphaChange += (volume, channel, alpha) =>
            {
                _transfer_functions[volume]._alphas[channel] = alpha;
                SetChannelOpacity(volume, channel);
            };
            // The type argument goes unused, and AddPoint ignores the new point once the emission
            // array is full.
            _context_interface.OnTransferFunctionEmissionPointAddition += (volume, channel, color, iso_value, type) =>
                Edit(volume, channel, tf => AddPoint(ref tf._number_of_emission_points, tf._emission_control_points, new TransferControlPoint(color, iso_value)));
            _context_interface.OnTransferFunctionEmissionPointChange += (volume, channel, index, iso_value, type) =>
                Edit(volume, channel, tf => tf._emission_control_points[index]._iso_value = iso_value);
            _context_interface.OnTransferFunctionEmissionPointColorChange += (volume, channel, index, color, type) =>
                Edit(volume, channel, tf => tf._emission_control_points[index]._color = color);
            _context_interface.OnTransferFunctionEmissionPointDeletion += (volume, channel, index) =>
                Edit(volume, channel, tf => RemovePoint(ref tf._number_of_emission_points, tf._emission_control_points, index));
            // The colormap rebuilds the channel's points and writes into its colour table under
            // the channel's curve type; Edit then rebuilds the table from those points.
            _context_interface.OnTransferFunctionColormapChange += (volume, channel, colormap, type) =>
                Edit(volume, channel, tf => TransferFunctionUtilities.ComputeTransferFunctionFromColormap(tf, _transfer_functions[volume]._colors[channel], colormap, _transfer_functions[volume]._curves[channel]));
            // A new absorption point starts with both of its parameters at 10.
            _context_interface.OnTransferFunctionAbsorptionPointAddition += (volume, channel, alpha, iso_value) =>
                Edit(volume, channel, tf => AddPoint(ref tf._number_of_absorption_points, tf._absorption_control_points, new TransferControlPoint(alpha, iso_value, 10, 10)));
            _context_interface.OnTransferFunctionAbsorptionPointChange += MoveAbsorptionPoint;
            _context_interface.OnTransferFunctionAbsorptionPointDeletion += (volume, channel, index) =>
                Edit(volume, channel, tf => RemovePoint(ref tf._number_of_absorption_points, tf._absorption_control_points, index));
            // The wheel widens or narrows a gaussian by 5 iso values a notch, on the side of the pointer (both sides of
            // a symmetric one).
            _context_interface.OnTransferFunctionAbsorptionPointParameterChange += (volume, channel, index, delta, left_side) => Edit(volume, channel, tf =>
            {
                // The ref local aliases the array slot, so the writes below change the stored
                // point.
                ref TransferControlPoint point = ref tf._absorption_control_points[index];
                // A Gaussian mixture model curve uses only _parameter_1, so both wheel sides widen
                // it.
                if (left_side || _transfer_functions[volume]._curves[channel] == AbsorptionCurveType.GaussianMixtureModel)
                {
                    // The parameter changes by 50 times delta and is held at 0 or more: delta −0.2
                    // on a parameter of 4 gives max(0, −6) = 0.
                    point._parameter_1 = Mathf.Max(0, point._parameter_1 + 50 * delta);
                }
                else
                {
                    point._parameter_2 = Mathf.Max(0, point._parameter_2 + 50 * delta);
                }
            });
            _context_interface.OnTransferFunctionChangeAbsorptionCurve += (volume, channel, curve_type) =>
                Edit(volume, channel, tf => _transfer_functions[volume]._curves[channel] = (AbsorptionCurveType)curve_type);
            // Sets the flag without redrawing, and MoveAbsorptionPoint reads it on the next drag.
            _context_interface.OnTransferFunctionLockInitialization += (volume, channel, status) => _transfer_functions[volume]._locked[channel] = status;
            _context_interface.OnTransferFunctionLockSamplingChange += SampleLock;
            _context_interface.OnTransferFunctionLockEmissionPointColorChange += (volume, channel) => Edit(volume, channel, tf =>
            {
                // SampleLock left one colour per emission point, as counted when it sampled, and
                // the loop copies them onto the points in order.
                Color[] samples = _transfer_functions[volume]._lock_samples[channel];
                for (int i = 0; i < samples.Length; i++)
                {
                    tf._emission_control_points[i]._color = samples[i];
                }
            });
            _context_interface.OnTransferFunctionEndOfEdition += volume => SaveVolumeTransferFunction(volume);
            // Main's DeleteVolume is subscribed to the same event earlier in Start, so it runs
            // before this entry is removed.
            _context_interface.OnVolumeDeletion += volume => _transfer_functions.Remove(volume);
        }

        /// <summary>
        /// Each channel's transfer function from the file at path (the volume's saved one for ""), else the default;
        /// then the histogram of the panel is computed.
        /// </summary>
        partial void InitializeVolumeTransferFunction(Volume.Volume volume, string path)
        {
            // There is one channel per sample per pixel, and every channel gets its own transfer
            // function.
            int n = (int)volume._volume_data._samples_per_pixel;
            // Each TransferFunction receives its channel index and a flag telling whether the
            // volume has a single channel.
            TransferFunctions functions = new TransferFunctions
            {
                _channels = Enumerable.Range(0, n).Select(c => new TransferFunction(c, n == 1)).ToArray(),
                _alphas = Enumerable.Repeat(1f, n).ToArray(),
                _hidden = new bool[n],
                _locked = new bool[n],
                _curves = new AbsorptionCurveType[n],
                _colors = Enumerable.Range(0, n).Select(c => new Color[Constants.TRANSFER_FUNCTION_WIDTH]).ToArray(),
                _lock_samples = new Color[n][]
            };
            // Registered before the per-channel calls, because ApplyTransferFunction and
            // SetChannelOpacity look the volume up in this map.
            _transfer_functions[volume] = functions;
            // Channels and alphas go in by ref, so the loader can replace the defaults built above
            // with the functions in the file.
            _context_export.LoadTransferFunction(volume._volume_data, (uint)n, ref functions._channels, ref functions._alphas, path);
            for (uint channel = 0; channel < n; channel++)
            {
                // Each channel's table is built and uploaded first, then its opacity is set, so
                // the volume renders with every channel before any panel opens.
                ApplyTransferFunction(volume, channel);
                SetChannelOpacity(volume, channel);
            }
            // The job joins _compute_jobs, which Update polls and cleans up; the callback does
            // nothing, and the panel shows a histogram only once _normalized_log_histograms is
            // non-null.
            _compute_jobs.Add(_context_compute.ComputeHistogram(volume._volume_data, data => { }));
        }

        partial void SaveVolumeTransferFunction(Volume.Volume volume)
        {
            TransferFunctions functions = _transfer_functions[volume];
            // The channel count is taken from the length of the alphas array.
            _context_export.SaveTransferFunction(volume._volume_data, (uint)functions._alphas.Length, functions._channels, functions._alphas);
        }

        /// <summary>
        /// A hidden channel is transparent; a shown one has its alpha.
        /// </summary>
        void SetChannelOpacity(Volume.Volume volume, uint channel)
        {
            TransferFunctions functions = _transfer_functions[volume];
            _context_scene.SetVolumeChannelOpacity(volume._render_resource_handle, channel, functions._hidden[channel] ? 0 : functions._alphas[channel]);
        }

        /// <summary>
        /// The order matters: the edit comes first, then ApplyTransferFunction rebuilds _colors and
        /// uploads it, and only then does the panel redraw, because the panel reads the rebuilt
        /// table.
        /// </summary>
        void Edit(Volume.Volume volume, uint channel, Action<TransferFunction> edit)
        {
            edit(_transfer_functions[volume]._channels[channel]);
            ApplyTransferFunction(volume, channel);
            EditVolumeTransferFunction(volume, channel);
        }

        /// <summary>
        /// The channel's colour table onto the volume and, as its average colour, onto the channel's button (which
        /// keeps its alpha: a hidden channel's button stays dimmed).
        /// </summary>
        void ApplyTransferFunction(Volume.Volume volume, uint channel)
        {
            TransferFunctions functions = _transfer_functions[volume];
            // The table is written by ref into the channel's own _colors slot, which the scene
            // upload and the average colour both read next.
            TransferFunctionUtilities.ComputeTransferFunction(functions._channels[channel], ref functions._colors[channel], functions._curves[channel]);
            _context_scene.SetTransferFunction(volume._render_resource_handle, channel, functions._colors[channel]);
            _context_scene.EnableTransferFunctionKeyword(volume._render_resource_handle);
            Color average = TransferFunctionUtilities.ComputeAverageColor(functions._colors[channel]);
            // Only the colour is replaced, and the button's existing alpha is kept.
            average.a = _context_interface.GetChannelAverageColor(volume, channel).a;
            _context_interface.SetChannelAverageColor(volume, channel, average);
        }

        /// <summary>
        /// The channel's points, colour table, alpha, curve type and lock into the panel, over the channel's
        /// histogram once it is computed.
        /// </summary>
        void EditVolumeTransferFunction(Volume.Volume volume, uint channel)
        {
            TransferFunctions functions = _transfer_functions[volume];
            TransferFunction tf = functions._channels[channel];
            ColorArray colors = new ColorArray { colors = functions._colors[channel] };
            // The absorption curve shown in the panel is the alpha of each colour table entry.
            float[] absorption = functions._colors[channel].Select(color => color.a).ToArray();
            float[] histograms = volume._volume_data._normalized_log_histograms;
            if (histograms == null)
            {
                _context_interface.EditVolumeTransferFunction(volume, channel, tf._number_of_emission_points, tf._emission_control_points, tf._number_of_absorption_points,
                                                              tf._absorption_control_points, colors, absorption, functions._alphas[channel]);
            }
            else
            {
                _context_interface.EditVolumeTransferFunctionWithHistogram(volume, channel, tf._number_of_emission_points, tf._emission_control_points, tf._number_of_absorption_points,
                                                                           tf._absorption_control_points, colors, absorption, functions._alphas[channel],
                                                                           histograms.Skip((int)channel * Constants.TRANSFER_FUNCTION_WIDTH).Take(Constants.TRANSFER_FUNCTION_WIDTH).ToArray());
            }
            _context_interface.SetAbsorptionCurveType(volume, channel, functions._curves[channel], false);
            // The lock toggle is set per volume from this channel's flag.
            _context_interface.SetLockToggle(volume, functions._locked[channel]);
        }

        /// <summary>
        /// Under the lock, the inner emission points nearest to the absorption point move along with it.
        /// </summary>
        void MoveAbsorptionPoint(Volume.Volume volume, uint channel, uint index, float alpha, int iso_value) => Edit(volume, channel, tf =>
        {
            // Under the lock, each absorption point is given the emission points nearest to it,
            // and those inside its bounds shift by the same iso distance as the absorption point.
            TransferControlPoint[] emission = tf._emission_control_points, absorption = tf._absorption_control_points;
            int n = tf._number_of_emission_points;
            if (_transfer_functions[volume]._locked[channel])
            {
                // Holds one count per absorption point, all starting at 0.
                List<int> locked = new int[tf._number_of_absorption_points].ToList();
                for (int i = 0; i < n; i++)
                {
                    // Each emission point is counted to its nearest absorption point, and because
                    // OrderBy is stable a tie goes to the lower index. With absorption points at
                    // 0, 100 and 255 and emission points at 0, 40, 90, 200 and 255, the counts
                    // come out as [2, 1, 2].
                    locked[Enumerable.Range(0, locked.Count).OrderBy(a => System.Math.Abs(absorption[a]._iso_value - emission[i]._iso_value)).First()]++;
                }
                uint lower = 0, upper = 0;
                // A return value of 0 means the bounds were found; any other value leaves the
                // emission points where they are.
                if (TransferFunctionUtilities.GetLockedEmissionIndexBoundsOfAbsorptionPoint(locked, index, n, ref lower, ref upper) == 0)
                {
                    // The index starts at 1 or more and stays below n−1, so the first and last
                    // emission points never move.
                    for (uint i = System.Math.Max(lower, 1); i <= upper && i < n - 1; i++)
                    {
                        // The shift is the new iso value minus the absorption point's old one, so
                        // the absorption point must only be updated after this loop. A point at 90
                        // moved from 100 to 120 by its absorption point goes to 110, held within
                        // [1, WIDTH−1].
                        emission[i]._iso_value = Mathf.Clamp(emission[i]._iso_value + iso_value - absorption[index]._iso_value, 1, Constants.TRANSFER_FUNCTION_WIDTH - 1);
                    }
                }
                // Shifting and clamping can reorder the points, so they are sorted back into iso
                // order.
                TransferFunction.SortTransferControlPoints(n, emission);
            }
            absorption[index]._iso_value = iso_value;
            // The alpha of an absorption point is kept in the w component of its colour.
            absorption[index]._color.w = alpha;
        });

        /// <summary>
        /// The lock samples the colour strip evenly between its left and right bounds (0 to 1), one colour an emission
        /// point; the settings show the samples as lines, and the emission points take them when the settings close.
        /// </summary>
        void SampleLock(Volume.Volume volume, uint channel, Texture2D strip, float right, float left)
        {
            // Takes one sample per current emission point.
            int n = _transfer_functions[volume]._channels[channel]._number_of_emission_points;
            Color[] samples = new Color[n], lines = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
            for (int i = 0; i < n; i++)
            {
                // The sample positions go from left to right in equal steps, as a fraction times
                // WIDTH, capped at WIDTH−1. With n = 3, bounds 0 and 1 and WIDTH 256, the columns
                // are 0, 128 and 255.
                int x = Mathf.Min((int)((left + (right - left) * i / (n - 1)) * Constants.TRANSFER_FUNCTION_WIDTH), Constants.TRANSFER_FUNCTION_WIDTH - 1);
                // Lines stays clear everywhere except the sampled columns, which the settings draw
                // as marks.
                lines[x] = samples[i] = strip.GetPixel(x, 0);
            }
            // Stored for OnTransferFunctionLockEmissionPointColorChange, which copies the samples
            // onto the points.
            _transfer_functions[volume]._lock_samples[channel] = samples;
            _context_interface.EditLockSampling(volume, new ColorArray { colors = lines });
        }

        /// <summary>
        /// Adds the point in iso order, while there is room.
        /// </summary>
        static void AddPoint(ref int count, TransferControlPoint[] points, TransferControlPoint point)
        {
            // A full array drops the point silently, so the count never goes past the array's
            // length.
            if (count == points.Length)
            {
                return;
            }
            // The point is appended and count is raised by ref, which updates the
            // TransferFunction's own field, and then the sort puts the point in iso order.
            points[count++] = point;
            TransferFunction.SortTransferControlPoints(count, points);
        }

        /// <summary>
        /// Removes an inner point: the first and the last stay.
        /// </summary>
        static void RemovePoint(ref int count, TransferControlPoint[] points, uint index)
        {
            // Index 0 and the last point are refused, as is any index at or beyond the count, so a
            // channel always keeps its two end points.
            if (index == 0 || index >= count - 1)
            {
                return;
            }
            // The points after index shift left by one: with a count of 5 and index 2, points 3
            // and 4 move into slots 2 and 3 and the count becomes 4. The old last slot keeps its
            // value but now lies beyond the count.
            Array.Copy(points, index + 1, points, index, count - index - 1);
            count--;
        }
    }
}
