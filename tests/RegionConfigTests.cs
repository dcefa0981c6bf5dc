/*
 * Checks how RegionConfig reads OrgOutId in the form type,region:engineering@project. Spaces
 * around the separators and text before or after the pattern are tolerated. Blank text, or text
 * without the leading type, leaves every field null and the type 0.
 */
using VelraTro.Security.Upstream.SZWB.Model;
using Xunit;

namespace VelraTro.Tests
{
    public class RegionConfigTests
    {
        [Theory]
        [InlineData("2, A-01 : E100 @ P200")]
        [InlineData("org 2,A-01:E100@P200 end")]
        public void Parses_TypeRegionEngineeringAndProject(string orgOutId)
        {
            RegionConfig region = new RegionConfig(orgOutId);

            Assert.Equal(2, region.RegionType);
            Assert.Equal("A-01", region.RegionNo);
            Assert.Equal("E100", region.EngineeringCode);
            Assert.Equal("P200", region.ProjectCode);
        }

        [Theory]
        [InlineData(" ")]
        [InlineData("A-01:E100@P200")]
        public void BlankOrNonMatching_LeavesNullsAndZero(string orgOutId)
        {
            RegionConfig region = new RegionConfig(orgOutId);

            Assert.Equal(0, region.RegionType);
            Assert.Null(region.RegionNo);
            Assert.Null(region.EngineeringCode);
            Assert.Null(region.ProjectCode);
        }
    }
}
