using System.Linq;
using Diva;
using Diva.Utilities;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class TransferFunctionRules
    {
        [Fact]
        public void EmissionPointsStaySortedByIsoValue()
        {
            Blob blob = new Blob(0, 0.5f, 0.5f, 10f, 10f, 1f);
            blob.AddEmissionPoint(Color.red, 200, out uint index_200);
            Assert.Equal(1u, index_200);
            blob.AddEmissionPoint(Color.green, 100, out uint index_100);
            Assert.Equal(new[] { 0, 100, 200, 256, 0 }, blob._emission_control_points.Take(5).Select(p => p._iso_value));
            Assert.Equal(1u, index_100);

            Assert.Equal(0, blob.RemoveEmissionPoint(1));
            Assert.Equal(new[] { 0, 200, 256 }, blob._emission_control_points.Take(blob._number_of_emission_points).Select(p => p._iso_value));
        }

        [Fact]
        public void ColourTableOfTheFirstChannel()
        {
            // Channel 0 starts black at 0 and red at 256; opacity is the squared absorption
            // (0 up to iso 16, 0.75 at 80, 1 at 256).
            TransferFunction transfer_function = new TransferFunction(0, false);
            Color[] output = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
            TransferFunctionUtilities.ComputeTransferFunction(transfer_function, ref output, AbsorptionCurveType.Spline);

            Assert.Equal(0f, output[0].r, 3);
            Assert.Equal(0f, output[0].a, 3);
            Assert.Equal(0.5625f, output[80].a, 3);
            Assert.Equal(1f, output[255].r, 3);
            Assert.Equal(0f, output[255].g, 3);
            Assert.Equal(1f, output[255].a, 3);
            Assert.True(output[128].r > output[64].r);
        }

        [Fact]
        public void AOneIsoValueSegmentGivesItsStartColour()
        {
            // Channel 0's red point moved to iso 1: its segment from black is one sample long.
            TransferFunction transfer_function = new TransferFunction(0, false);
            transfer_function._emission_control_points[1]._iso_value = 1;
            Color[] output = new Color[Constants.TRANSFER_FUNCTION_WIDTH];
            TransferFunctionUtilities.ComputeTransferFunction(transfer_function, ref output, AbsorptionCurveType.Spline);
            Assert.Equal((0f, 0f, 0f), (output[0].r, output[0].g, output[0].b));
        }
    }
}
