/*
 * Handles a batch of agent settings changes and acts only when one of them has the key
 * "ServerVersion". It logs the old and new server version, updates the SFD app status alert
 * feature flag when the console check allows it, and then asks the feature helper to set the
 * content manifest refresh flag. Any exception from these steps is logged and swallowed, so the
 * caller always sees the task complete.
 */
namespace VELVEREN.Win32.TaskScheduler.AgentSettingsChanged
{
    using VELVEREN.Win32.Utilities.AgentSettingsTracker;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    /// <summary>
    /// Class which handles the Aw server version settings changed event from Hub.
    /// </summary>
    public class AwServerVersionChangedHandler : IAgentSettingsChangedHandler
    {
        private readonly IHelper helper;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<AwServerVersionChangedHandler> logger;

        /// <summary>
        /// Initializes a new instance of <see cref="AwServerVersionChangedHandler"/> class.
        /// </summary>
        /// <param name="helper">Hub settings helper instance.</param>
        /// <param name="featureHelper">Feature helper instance.</param>
        /// <param name="logger">Logger instance.</param>
        public AwServerVersionChangedHandler(IHelper helper, IFeatureHelper featureHelper, ILogger<AwServerVersionChangedHandler> logger)
        {
            this.logger = logger;
            this.helper = helper;
            this.featureHelper = featureHelper;
        }

        /// <inheritdoc/>
        public async Task HandleAsync(System.Collections.Generic.IEnumerable<AgentSettingsChangedArgs> agentSettingsChangedArgs)
        {
            try
            {
                this.logger.LogInformation("Server version change event received.");

                if (agentSettingsChangedArgs != null)
                {
                    if (agentSettingsChangedArgs.Any(x => x.SettingsKey == "ServerVersion") == true)
                    {
                        var serverVersionArgs = agentSettingsChangedArgs.FirstOrDefault(x => x.SettingsKey == "ServerVersion");

                        if (serverVersionArgs == null)
                        {
                            this.logger.LogWarning("No changed value detected for Aw version change handler. Ignoring event.");
                            return;
                        }

                        // OldValue can be null, for example when no earlier version was stored, so
                        // it is logged as an empty string.
                        this.logger.LogInformation("Old Server version : {OldValue}, New Server Version : {NewValue}", serverVersionArgs.OldValue ?? string.Empty, serverVersionArgs.NewValue);

                        // The alert flag is updated before the manifest refresh flag is set. If
                        // the alert step throws, the refresh step is skipped.
                        await this.SetSfdAlertViaHubFfAsync().ConfigureAwait(continueOnCapturedContext: false);

                        await this.featureHelper.SetSfdRefreshContentManifestFeatureFlagAsync().ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is not rethrown, so other handlers processing the same batch are
                // unaffected.
                this.logger.LogError(ex, "Failed to handle server version change event");
            }
        }

        private async Task SetSfdAlertViaHubFfAsync()
        {
            bool isConsoleVersionBelow2010 = await this.helper.IsEnrolledConsoleServerCompatibleAsync("20.10.0.0").ConfigureAwait(false);

            if (isConsoleVersionBelow2010)
            {
                // The flag is read with true as its second argument. It is written back as true
                // only when this read returns true. Otherwise the disabled state is logged and
                // left unchanged.
                var SfdAppStatusAlertFeatureFlagValue = this.featureHelper.GetFeatureKeyValue("SfdAppStatusAlertFeatureFlag", true);

                if (SfdAppStatusAlertFeatureFlagValue)
                {
                    this.featureHelper.SetFeatureKeyValue("SfdAppStatusAlertFeatureFlag", true);
                }
                else
                {
                    this.logger.LogInformation("Hub SfdAppStatusAlertFeatureFlag feature flag disabled");
                }
            }
        }
    }
}
