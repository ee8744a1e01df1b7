/*
 * Installs a provisioning profile from a provision step. It takes the inner XML of the payload's
 * "parms" root and passes that to the ProvisionProfile command handler, flagged as a new
 * provisioning profile. GetProfileId uses the same extraction and reads the profile's Uuid through
 * the parser helper.
 */
namespace VELVEREN.Win32.NortaRia.ProvisionHandlers
{
    using System;
    using System.Xml;
    using System.Threading.Tasks;
    using Agent.Entity;
    using Agent.Entity.ProvisionJob.Conditions;
    using Agent.Entity.Profiles;
    using CommandHandlers;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Install Job Profile Handler Class
    /// </summary>
    public class InstallJobProfileHandler : IProvisionHandler
    {
        /// <summary>
        /// The parser helper
        /// </summary>
        private readonly IParserHelper parserHelper;

        /// <summary>
        /// The command handler factory
        /// </summary>
        private readonly ICommandHandlerFactory commandHandlerFactory;
        private readonly ILogger<InstallJobProfileHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallJobProfileHandler" /> class.
        /// </summary>
        /// <param name="parserHelper">The parser helper.</param>
        /// <param name="commandHandlerFactory">The command handler factory.</param>
        /// <param name="logger">The logger.</param>
        public InstallJobProfileHandler(IParserHelper parserHelper,
                                        ICommandHandlerFactory commandHandlerFactory,
                                        ILogger<InstallJobProfileHandler> logger)
        {
            this.parserHelper = parserHelper;
            this.commandHandlerFactory = commandHandlerFactory;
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
                // Strips the "parms" wrapper so that the command handler receives the profile XML
                // itself.
                string actualPayload = GetActualpayload(provisionJobStep.Payload);

                executionResult = await this.commandHandlerFactory.CreateObject(DeviceQueueCommandType.ProvisionProfile)
                                        .ProcessCommandAsync(new ProcessCommandEntity
                                        {
                                            CommandPayload = actualPayload,
                                            IsNewProvisioningProfile = true
                                        })
                                        .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error in installing profile");

                executionResult.Logs = "Error in installing profile";

                return executionResult;
            }

            return executionResult;
        }

        /// <summary>
        /// The parameter holds the raw payload XML. SelectSingleNode("parms") only matches a root
        /// element named parms, and without it the null node throws when InnerXml is read. For
        /// example, "&lt;parms&gt;&lt;a/&gt;&lt;/parms&gt;" yields "&lt;a/&gt;".
        /// </summary>
        private static string GetActualpayload(string provisionJobStep)
        {
            // get command payload
            XmlDocument gpo = new XmlDocument();
            gpo.LoadXml(provisionJobStep);

            var parms = gpo.SelectSingleNode("parms");

            string actualPayload = parms.InnerXml;

            return actualPayload;
        }

        /// <summary>
        /// Returns the Uuid of the profile document built from the payload, or an empty string when
        /// parsing or lookup throws.
        /// </summary>
        public string GetProfileId(ProvisionProduct provisionProduct)
        {
            try
            {
                string actualPayload = GetActualpayload(provisionProduct.Payload);

                return this.parserHelper.GetProvisioningDoc(actualPayload).Uuid;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
