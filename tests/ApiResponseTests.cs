/*
 * Checks that a response counts as successful only when Result reads "true", in any letter case,
 * and Code is exactly "0".
 */
using VelraTro.Security.Upstream.SZWB.Model;
using Xunit;

namespace VelraTro.Tests
{
    public class ApiResponseTests
    {
        [Theory]
        [InlineData("TRUE", "0", true)]
        [InlineData("true", "1", false)]
        [InlineData("false", "0", false)]
        public void IsSuccessful_NeedsResultTrueAndCodeZero(string result, string code, bool expected)
        {
            Assert.Equal(expected, new ApiResponse<object> { Result = result, Code = code }.IsSuccessful);
        }
    }
}
