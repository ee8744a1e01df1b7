/*
 * Uninstalls a profile named by a provision step. It reads the profile UID from
 * parms/profileUid/@value in the payload and passes it to the profile helper. The helper's
 * returned status becomes the result's execution status. Errors are logged, and the result is
 * returned without that status.
 */
namespace VELVEREN.Win32.NortaRia.ProvisionHandlers
{
    using EvviNo.Hub.Win32Agent.Common.Util;
    using System;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Agent.Entity;
    using Agent.Entity.ProvisionJob.Conditions;
    using Microsoft.Extensions.Logging;
    using Profiles.Handlers;

    /// <summary>
    /// Uninstall Job Profile Handler Class
    /// </summary>
    public class UnInstallJobProfileHandler : IProvisionHandler
    {
        /// <summary>
        /// The profile helper
        /// </summary>
        private readonly IProfileHelper profileHelper;
        private readonly ILogger<UnInstallJobProfileHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnInstallJobProfileHandler"/> class.
        /// </summary>
        /// <param name="profileHelper">The profile helper.</param>
        /// <param name="logger">The logger.</param>
        public UnInstallJobProfileHandler(IProfileHelper profileHelper, ILogger<UnInstallJobProfileHandler> logger)
        {
            Enforce.NotNull(profileHelper, nameof(profileHelper));

            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="provisionJobStep">The provision job step.</param>
        public async Task<ExecutionResult> ProcessCommandAsync(ProvisionProduct provisionJobStep)
        {
            var executionResult = new ExecutionResult();

            try
            {
                // Installed Profile
                string profileUid = GetProfileUid(provisionJobStep.Payload);

                // The status comes straight from the profile helper, so success or failure is
                // decided there.
                executionResult.ExecutionStatus = await profileHelper.UnInstallProfileAsync(profileUid).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Unable to uninstall profile.");

                return executionResult;
            }

            return executionResult;
        }

        /// <summary>
        /// The parameter is the payload XML. A missing profileUid element gives an empty string,
        /// which is still passed to the helper. An element without a "value" attribute throws when
        /// Value is read.
        /// </summary>
        private static string GetProfileUid(string provisionJobStep)
        {
            var xmlDoc = XDocument.Parse(provisionJobStep);

            XElement profileUidNode = xmlDoc.Element("parms")?.Element("profileUid");
            if (profileUidNode != null)
            {
                return profileUidNode.Attribute("value").Value;
            }

            return string.Empty;
        }
    }
}
