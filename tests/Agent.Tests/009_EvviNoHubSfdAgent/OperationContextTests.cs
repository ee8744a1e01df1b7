using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.DI;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Security;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.SfdAgent
{
    /// <summary>
    /// An operation keeps its values in its record in the state store; a volatile one (as the notification center
    /// makes for an app update) in a volatile record.
    /// </summary>
    public class OperationContextTests
    {
        [Fact]
        public void AVolatileOperationKeepsTheRecordItOpened()
        {
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent()
                .AddSingleton<IWindowsIdentity>(sp => new ServiceAccountIdentity(sp.GetRequiredService<WindowsIdentity>()))
                .BuildServiceProvider();

            using var context = new OperationContext(provider.GetRequiredService<IStateStore>(), true);
            context.UserSid = "S-1-5-21-1-2-3-1001";

            Assert.Equal("S-1-5-21-1-2-3-1001", context.UserSid);
        }

        [Fact]
        public void AnOperationWithoutADownloadSourceTakesNoSourceUrl()
        {
            using var provider = new ServiceCollection().AddLogging().UseSfdAgent()
                .AddSingleton<IWindowsIdentity>(sp => new ServiceAccountIdentity(sp.GetRequiredService<WindowsIdentity>()))
                .BuildServiceProvider();

            using var context = new OperationContext(provider.GetRequiredService<IStateStore>(), true);
            context.SourceUrl = null;

            Assert.Null(context.SourceUrl);
        }
    }
}
