using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.WUA.DorriVel.BitsAdminProxy;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Bitsadmin;
using Xunit;

namespace Agent.Tests.DorriVel
{
    /// <summary>
    /// The services' agent events as the engine raises them: a service waiting under another name of an engine event
    /// acts on it.
    /// </summary>
    public class AgentEventTests
    {
        [Fact]
        public async Task TheBitsProxyStartup_MakesItsKeyAtTheEnrolledStartup_AndCopiesTheSettingsWhenTheServiceStarts()
        {
            var scheduler = new Scheduler();
            var calls = new List<string>();
            new BitsAdminProxyConfigurationStartup(
                StandIn<IConfigureBitsProxy>.Of((name, args) => { calls.Add(name); return true; }),
                StandIn<IPerformBitsRegistryOperation>.Of((name, args) => { calls.Add(name); return null; }),
                scheduler);

            // An enrolled agent's start, in the engine's order.
            foreach (var agentEvent in new[] { Win32AgentEvent.Initialize_Setup, Win32AgentEvent.Initialize_SetupComplete, Win32AgentEvent.Initialize_EnrolledStartup, Win32AgentEvent.ModuleRegistered, Win32AgentEvent.Initialize_StartBusinessThreads })
            {
                await scheduler.Raise(agentEvent);
            }

            Assert.Equal(new[] { nameof(IPerformBitsRegistryOperation.CreateRegistryKeyForBitsAdminProxy), nameof(IConfigureBitsProxy.ConfigureBitsProxyAsync) }, calls);
        }
    }
}
