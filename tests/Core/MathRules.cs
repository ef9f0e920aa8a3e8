using System.Linq;
using UnityEngine;
using Xunit;
using DivaMath = Diva.Utilities.Math;

namespace Tests.Core
{
    public class MathRules
    {
        [Fact]
        public void PowersOfTwoRoundUpAndExactPowersStay()
        {
            Assert.Equal(new uint[] { 1, 2, 4, 8, 8, 64, 0 }, new uint[] { 1, 2, 3, 5, 8, 33, 0 }.Select(DivaMath.RoundUpToPower2));
            Assert.Equal(1024u, DivaMath.PowerOf2(10));
        }

        [Fact]
        public void VolumePositionsAreHalfOpenAndRoundTripToLocal()
        {
            Vector3 voxel = DivaMath.LocalToVolumePosition(new Vector3(0, -0.5f, 0.25f), 256, 64, 8);
            Assert.Equal(new Vector3(128, 0, 6), voxel);
            Assert.Equal(new Vector3(0, -0.5f, 0.25f), DivaMath.VolumeToLocalPosition(voxel, 256, 64, 8));
            Assert.True(DivaMath.ValidVolumePosition(new Vector3(255.9f, 0, 7), 256, 64, 8));
            Assert.False(DivaMath.ValidVolumePosition(new Vector3(256, 0, 7), 256, 64, 8));
            Assert.False(DivaMath.ValidVolumePosition(new Vector3(0, -0.1f, 0), 256, 64, 8));
        }
    }
}
