using System.Globalization;
using VELVEREN.Win32.ProjectResources;
using Xunit;

namespace Agent.Tests.ProjectResources
{
    /// <summary>
    /// The agent's texts as its callers read them: the BitLocker To Go prompt asks for its button
    /// text, toasts pass the signed-on user's culture, which has no texts of its own.
    /// </summary>
    public class ProjectResourcesTests
    {
        [Fact]
        public void GetString_GivesTheTextOfTheKey_InTheUsersCultureToo()
        {
            Assert.Equal("Save", new GlobalizationResource().GetString("Save"));
            Assert.Equal("Remind me later", GlobalizationResource.GetString("RemindMeLater", new CultureInfo("fr-FR")));
        }
    }
}
