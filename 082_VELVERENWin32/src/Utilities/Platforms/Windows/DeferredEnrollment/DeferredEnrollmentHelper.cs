namespace VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.OverrideConfig;
    using VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper;
    using Core.Business;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Common.Enums;

    /// <summary>
    /// Class to perform all the defer enrollment workflow operations.
    /// </summary>
    public class DeferredEnrollmentHelper : IDeferredEnrollmentHelper
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IHelper helper;
        private readonly IArgumentHelper argumentHelper;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;
        private readonly ILogger<DeferredEnrollmentHelper> logger;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IOverrideConfig overrideConfig;

        public DeferredEnrollmentHelper(
            IFeatureHelper featureHelper,
            IHelper helper,
            IArgumentHelper argumentHelper,
            IEnrollmentStatusManager enrollmentStatusManager,
            ILogger<DeferredEnrollmentHelper> logger,
            IAgentSettingBusiness agentSettingBusiness,
            IOverrideConfig overrideConfig)
        {
            this.featureHelper = featureHelper;
            this.helper = helper;
            this.argumentHelper = argumentHelper;
            this.enrollmentStatusManager = enrollmentStatusManager;
            this.logger = logger;
            this.agentSettingBusiness = agentSettingBusiness;
            this.overrideConfig = overrideConfig;
        }

        /// <summary>
        /// This method is used to determine whether we should defer EMM enrollment or not.
        /// The logic of the method is the following:
        /// First, check if the agent was already enrolled. If yes, return false.
        /// Second, check if the device has Defer Enrollment feature flag enabled. If not, return false.
        /// Third, check if the agent has a hostname. If not, return true.
        /// Fourth, split the conditions to defer enrollment as per HostType:
        ///     a) WorkingMode = Workstation: In this case, defer enrollment if user is not logged on.
        ///     b) WorkingMode = Server: In this case, always return false.
        /// </summary>
        /// <param name="checkUserSession">Flag to check if the user session validation is to be overridden.</param>
        /// <returns>True if we should defer the enroll, else false.</returns>
        public async Task<bool> ShouldDeferEnrollAsync(bool checkUserSession = true)
        {
            var enrolled = await agentSettingBusiness.TryGetBoolSettingAsync("InitializationStatus").ConfigureAwait(false);

            this.logger.LogDebug("Defer Check - AgentEnrolled is: {AgentEnrolled}", enrolled);

            if (enrolled.GetValueOrDefault())
            {
                this.logger.LogInformation("Agent is already enrolled. No need to defer enrollment.");
                return false;
            }

            if (!this.featureHelper.TryGetFeatureKeyValue("DeferEnrollmentFeatureFlag", out bool deferEnrollmentFeatureFlag) || !deferEnrollmentFeatureFlag)
            {
                this.logger.LogInformation("Defer Enrollment feature is not enabled.");
                return false;
            }

            var hostname = (await agentSettingBusiness.GetSettingsAsync("silentenrollment." + "hostname").ConfigureAwait(false))?.Value;

            if (string.IsNullOrWhiteSpace(hostname))
            {
                this.logger.LogInformation("Host name is not set. Defer the enrollment");
                return true;
            }
            else
            {
                this.logger.LogDebug("Defer Check - hostName is: {HostName}", hostname);
            }

            var checkForUserSessionValue = this.overrideConfig.GetValue("CheckForUserSession")?.ToString();
            var overrideForUserSessionCheck = checkForUserSessionValue != null && checkForUserSessionValue.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase);

            //Always return false if windows server. No need to check user session or override.
            if (this.helper.IsWindowsServer())
            {
                this.logger.LogDebug("HostType is Server. Allowing Enrollment");
                return false;
            }

            var isUserLoggedOn = this.helper.IsLoggedOn();

            var shouldDefer = overrideForUserSessionCheck || !checkUserSession || !isUserLoggedOn;

            this.logger.LogDebug(
                "Defer conditions - OverrideForUserSessionCheck: {Override}, CheckUserSession: {CheckUserSession}, IsUserLoggedOn: {IsUserLoggedOn}",
                overrideForUserSessionCheck,
                checkUserSession,
                isUserLoggedOn);

            return shouldDefer;
        }

        /// <summary>
        /// Save arguments in database.
        /// </summary>
        /// <param name="arguments">List of arguments.</param>
        /// <returns>ExecutionResult indicating success/failure.</returns>
        public async Task<ExecutionResult> SaveArgumentsInDbAsync(IDictionary<string, string> arguments)
        {
            try
            {
                if (await this.argumentHelper.SaveArgumentToDatabaseAsync(arguments).ConfigureAwait(false))
                {
                    this.enrollmentStatusManager.UpdateEnrollmentStatus(null, null, EnrollmentState.DeferredEnrollmentStarted);
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to save arguments in DB.");
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
        }
    }
}
