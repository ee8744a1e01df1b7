/*
 * Decides whether a workflow engine feature flag is on by asking two sources in order. The local
 * feature helper is asked first, and the agent's server-side feature settings are asked only when
 * the helper reports the flag off. The constructor checks each dependency with Enforce.NotNull
 * before storing it.
 */
namespace EvviNo.Hub.Win32Agent.Workflow
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using Core.Business;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Implements the <see cref="IWorkflowFeatureFlagProvider" />
    /// </summary>
    public class WorkflowFeatureFlagProvider : IWorkflowFeatureFlagProvider
    {
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<WorkflowFeatureFlagProvider> logger;
        private readonly IAgentSettingsProvider agentSettingsProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowFeatureFlagProvider"/> class.
        /// </summary>
        /// <param name="featureHelper">feature helper for feature flag</param>
        /// <param name="logger">logger</param>
        /// <param name="agentSettingsProvider">Agent settings provider</param>
        public WorkflowFeatureFlagProvider(IFeatureHelper featureHelper, ILogger<WorkflowFeatureFlagProvider> logger, IAgentSettingsProvider agentSettingsProvider)
        {
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(agentSettingsProvider, nameof(agentSettingsProvider));
            this.featureHelper = featureHelper;
            this.agentSettingsProvider = agentSettingsProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<bool> IsFeatureEnabled(string featureFlag)
        {
            var state = await this.featureHelper.IsFeatureEnabledAsync(featureFlag).ConfigureAwait(false);

            // The flag counts as enabled when either source says so, and the server lookup is
            // skipped when the helper already returns true. For example, helper false and server
            // true gives true, while helper true gives true without a server call.
            if (!state)
            {
                state = await this.agentSettingsProvider.IsServerFeatureEnabledAsync(featureFlag).ConfigureAwait(false);
            }

            // Only the combined value is logged, not which source produced it.
            this.logger.LogDebug("Workflow Engine feature flag {featureFlag} is {state}", featureFlag, state);
            return state;
        }
    }
}
