using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using Xunit;

namespace Hub.Tests.InfraContract
{
    public class NavigationParametersTests
    {
        [Fact]
        public void Query_IsSplitOnFirstEquals_Unescaped_AndKeylessSegmentsDropped()
        {
            var parameters = new NavigationParameters("?pageName=Support%20Page&param=a=b&flag&");

            Assert.Equal(2, parameters.Count);
            Assert.Equal("Support Page", parameters[NavigationParameters.PageToNavigate]);
            Assert.Equal("a=b", parameters.GetValue<string>(NavigationParameters.Parameter));
            Assert.False(parameters.ContainsKey("flag"));
            Assert.Null(parameters["missing"]);
        }

        [Fact]
        public void GetValue_ConvertsStoredValues_AndTryGetValueReportsPresence()
        {
            var parameters = new NavigationParameters { { "count", "42" }, { "none", null } };

            Assert.Equal(42, parameters.GetValue<int>("count"));
            Assert.True(parameters.TryGetValue("none", out string none));
            Assert.Null(none);
            Assert.False(parameters.TryGetValue("absent", out int absent));
            Assert.Equal(0, absent);
        }
    }
}
