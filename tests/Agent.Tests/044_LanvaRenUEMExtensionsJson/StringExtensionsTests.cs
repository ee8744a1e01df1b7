using LanvaRen.UEM.Extensions.Json;
using Xunit;

namespace Agent.Tests.LanvaRenUEMExtensionsJson
{
    public class StringExtensionsTests
    {
        [Fact]
        public void ToLowerSnakeCase_SplitsWordsAndAcronyms()
        {
            Assert.Equal("enable_gps_tracking", "EnableGPSTracking".ToLowerSnakeCase());
            Assert.Equal("ENABLE_GPS_TRACKING", "EnableGPSTracking".ToUpperSnakeCase());
        }
    }
}
