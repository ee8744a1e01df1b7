/*
 * Answers two questions for unified application sampling. The first is whether sampling is
 * switched on, which needs both a server-side flag from agent settings and a local client flag.
 * The second is which architecture label applies to a given registry view, based on the
 * architecture of the running process.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RuntimeWrapper;
using Core.Business;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using static VELVEREN.Win32.Agent.Entity.ApplicationDetails.ArchitectureType;

namespace VELVEREN.Win32.Utilities.UnifiedAppSample
{
    public class UnifiedAppSampleUtility : IUnifiedAppSampleUtility
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IRuntimeInfoWrapper runtimeInfoWrapper;
        private readonly ILogger<UnifiedAppSampleUtility> logger;

        public UnifiedAppSampleUtility(IFeatureHelper featureHelper,
            IAgentSettingBusiness agentSettingBusiness, IRuntimeInfoWrapper runtimeInfoWrapper,
            ILogger<UnifiedAppSampleUtility> logger)
        {
            this.featureHelper = featureHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.runtimeInfoWrapper = runtimeInfoWrapper;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<bool> IsUnifiedAppSamplingEnabledAsync()
        {
            try
            {
                var serverFF = await agentSettingBusiness.IsServerFeatureEnabledAsync
                ("WindowsUnifiedApplicationSamplingFeatureFlag")
                    .ConfigureAwait(false);

                const string clientFFName = "WindowsHubUnifiedApplicationSamplingFeatureFlag";
                var clientFF = featureHelper.GetFeatureKeyValue(clientFFName, false);

                logger.LogDebug(
                    "Unified App sampling FF on Hub : {HubFF} and Server : {ServerFF}",
                    clientFF, serverFF);

                // Both flags must be true. The client flag defaults to false when it is not set,
                // and any exception during either lookup yields false.
                return clientFF && serverFF;
            }
            catch (Exception exception)
            {
                logger.LogError(exception,
                    "Unable to obtain FF status for unified app sampling.");
            }

            return false;
        }

        public ArchitectureType GetArchitectureType(RegistryView view)
        {
            var useX86 = view == RegistryView.Registry32;

            // Maps process architecture and view together. An Arm or Arm64 process gives Arm32Bit
            // with Registry32 and Arm64Bit otherwise. Any other architecture, such as X64 or X86,
            // gives X8632Bit with Registry32 and X8664Bit for every other view, including Default.
            return runtimeInfoWrapper.ProcessArchitecture switch
            {
                Architecture.Arm or Architecture.Arm64 when useX86 => Arm32Bit,
                Architecture.Arm or Architecture.Arm64 => Arm64Bit,
                _ when useX86 => X8632Bit,
                _ => X8664Bit,
            };
        }
    }
}
