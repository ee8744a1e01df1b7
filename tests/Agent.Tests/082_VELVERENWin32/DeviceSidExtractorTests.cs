using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.SID;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The domain computer SID (<see cref="DeviceSidExtractor"/>), fetched from the domain when the registry has none.
    /// </summary>
    public class DeviceSidExtractorTests
    {
        /// <summary>
        /// The agent helper as far as the extractor reads it (running as system); any other member throws.
        /// </summary>
        private class SystemHelper : RealProxy
        {
            public SystemHelper() : base(typeof(IHelper)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == "get_" + nameof(IHelper.IsSystemContext)
                    ? new ReturnMessage(true, null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }

        /// <summary>
        /// A domain-joined device whose first domain lookup is slow, as under load at start-up.
        /// </summary>
        private class SlowFirstLookup : ISidHelper, IDomainAccountHelper
        {
            public const string Sid = "S-1-5-21-1004336348-1177238915-682003330-1104";
            private int lookups;

            public async Task<string> GetDomainComputerSidAsync(CancellationToken cancellation = default)
            {
                if (Interlocked.Increment(ref lookups) == 1)
                {
                    await Task.Delay(1000);
                }

                return Sid;
            }

            public bool IsDeviceDomainJoined() => true;

            public string GetUserSid(IntPtr token) => throw new NotSupportedException();

            public string GetAccount(string sid) => throw new NotSupportedException();

            public bool TryGetOnPremAdJoinedStatus(out bool isOnPremAdJoined) => throw new NotSupportedException();

            public bool TryGetAADJoinedStatus(out bool isAzureAdJoined) => throw new NotSupportedException();
        }

        [Fact]
        public async Task ALookupPastTheTimeout_IsNotKeptForLaterCalls()
        {
            using (var services = new ServiceCollection().AddLogging().AddWin32UtilitiesCore().BuildServiceProvider())
            {
                var domain = new SlowFirstLookup();
                var extractor = new DeviceSidExtractor(
                    NullLogger<DeviceSidExtractor>.Instance,
                    services.GetRequiredService<IRegistryManager>(),
                    (IHelper)new SystemHelper().GetTransparentProxy(),
                    domain,
                    domain)
                {
                    FetchSidTaskTimeoutInMilliseconds = 100
                };

                Assert.Equal(string.Empty, await extractor.GetDomainComputerSidAsync());
                Assert.Equal(SlowFirstLookup.Sid, await extractor.GetDomainComputerSidAsync());
            }
        }
    }
}
