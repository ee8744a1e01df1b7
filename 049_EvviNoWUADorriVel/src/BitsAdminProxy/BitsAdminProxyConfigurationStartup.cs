/*
 * Links agent events to BITS proxy setup. AgentInitialized creates the registry key for the BITS
 * proxy. A hub communication settings update, a logon, a user switch and a Windows service start
 * each run ConfigureBitsProxyAsync, which is awaited and whose result is ignored. All other events
 * are ignored.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Bitsadmin;
using System;
using System.Threading.Tasks;
using static EvviNo.Hub.Win32Agent.Common.Util.Enforce;

namespace EvviNo.WUA.DorriVel.BitsAdminProxy
{
    public class BitsAdminProxyConfigurationStartup : Win32AgentEventSubscriberBase
    {
        private readonly IConfigureBitsProxy bitsAdminProxyConfiguration;
        private readonly IPerformBitsRegistryOperation performBitsRegistryOperation;

        public BitsAdminProxyConfigurationStartup(IConfigureBitsProxy bitsAdminProxyConfiguration, IPerformBitsRegistryOperation performBitsRegistryOperation,
            IWin32TaskScheduler taskScheduler) : base(taskScheduler)
        {
            // The null checks make a missing dependency fail when the object is built rather than
            // when the first event arrives.
            NotNull(bitsAdminProxyConfiguration, nameof(bitsAdminProxyConfiguration));
            NotNull(performBitsRegistryOperation, nameof(performBitsRegistryOperation));
            NotNull(taskScheduler, nameof(taskScheduler));

            this.bitsAdminProxyConfiguration = bitsAdminProxyConfiguration;
            this.performBitsRegistryOperation = performBitsRegistryOperation;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            switch (agentContext.Event)
            {
                case Win32AgentEvent.AgentInitialized:
                    // This call is synchronous, so the key is created before the handler returns
                    // for AgentInitialized.
                    this.performBitsRegistryOperation.CreateRegistryKeyForBitsAdminProxy();

                    break;

                case Win32AgentEvent.HubCommunicationSettingsUpdate:
                case Win32AgentEvent.SessionChange_Logon:
                case Win32AgentEvent.UserSwitch:
                case Win32AgentEvent.WindowsServiceStarted:
                    await bitsAdminProxyConfiguration.ConfigureBitsProxyAsync().ConfigureAwait(false);

                    break;

                default:
                    break;
            }
        }
    }
}
