using System;

namespace Diva.Utilities
{
    /// <summary>
    /// One channel's transfer function: emission colours and absorption opacities as control
    /// points over iso values 0 to 256 (at most 16 each, kept sorted by iso value), the cubics
    /// fitted through them, and the 16 blobs of the two-feature function.
    /// </summary>
    public class TransferFunction
    {
        public TransferControlPoint[] _emission_control_points = new TransferControlPoint[16];
        public Cubic[] _emission_cubics = new Cubic[16];
        public int _number_of_emission_points;
        public TransferControlPoint[] _absorption_control_points = new TransferControlPoint[16];
        public Cubic[] _absorption_cubics = new Cubic[16];
        public int _number_of_absorption_points;
        public Blob[] _blobs = new Blob[16];

        /// <summary>
        /// Starts from the initial points of the channel (five grey-scale points for a
        /// single-channel volume) and the initial blobs.
        /// </summary>
        public TransferFunction(int channel, bool single_channel)
        {
            TransferFunctionUtilities.ComputeInitialEmissionPoints((uint)channel, _emission_control_points, single_channel);
            _number_of_emission_points = single_channel ? 5 : 2;
            TransferFunctionUtilities.ComputeInitialAbsorptionPoints(_absorption_control_points);
            _number_of_absorption_points = 4;
            TransferFunctionUtilities.ComputeInitialBlobs(_blobs);
        }

        /// <summary>
        /// Sorts the first number_of_points points by ascending iso value; the rest stay as they
        /// are.
        /// </summary>
        public static void SortTransferControlPoints(int number_of_points, TransferControlPoint[] points)
        {
            Array.Sort(points, 0, number_of_points, new IsoValuePointComparer());
        }

        public static void Swap(TransferControlPoint[] points, uint a, uint b)
        {
            TransferControlPoint point = points[a];
            points[a] = points[b];
            points[b] = point;
        }
    }
}
