/*
 * Checks CalculateFromRiskAndThreats, which sets footprints and diversions from the risk count and
 * the threat level. Calculate seeds both with 9, so each test shows what the method overwrites.
 */
using Core.Objects.Classes;
using Xunit;

namespace Game.Tests
{
    public class RouteDataTests
    {
        private static RouteData Calculate(int risks, RouteData.ThreatLevels threat)
        {
            var data = new RouteData { risks = risks, threatLevel = threat, footprints = 9, diversions = 9 };
            data.CalculateFromRiskAndThreats();
            return data;
        }

        [Fact]
        public void RisksDropItemsByThreatLevel()
        {
            var risky = Calculate(4, RouteData.ThreatLevels.RISKY);
            // Four risks under RISKY give one footprint and one diversion.
            Assert.Equal((1, 1), (risky.footprints, risky.diversions));
        }

        [Fact]
        public void RisksCountAtMostTen()
        {
            var data = Calculate(12, RouteData.ThreatLevels.DANGEROUS);
            // Twelve risks still give only 10 footprints, the cap.
            Assert.Equal(10, data.footprints);
        }

        [Fact]
        public void UnknownThreatDropsNothing()
        {
            // Under UNKNOWN, six risks still give no footprints or diversions.
            var data = Calculate(6, RouteData.ThreatLevels.UNKNOWN);
            Assert.Equal((0, 0), (data.footprints, data.diversions));
        }
    }
}
