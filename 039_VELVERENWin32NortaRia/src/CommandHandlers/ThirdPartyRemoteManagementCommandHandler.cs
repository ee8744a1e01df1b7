/*
 * Handles a third-party remote management command. It reads an optional trace correlation id from
 * the XML payload, asks the helper to connect, and treats a reply whose ActionStatus equals
 * RemoteManagementResponse.Success as completion. If the first connection does not succeed, it
 * runs registration once and, when that completes, tries connecting one more time with the same
 * trace id. Any other outcome, including an exception, returns Failed.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Enums;
using VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.AdvancedRemoteManagement;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class ThirdPartyRemoteManagementCommandHandler : ICommandHandler
    {
        private readonly IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper;
        private readonly ILogger<ThirdPartyRemoteManagementCommandHandler> logger;

        public ThirdPartyRemoteManagementCommandHandler(
            IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper,
            ILogger<ThirdPartyRemoteManagementCommandHandler> logger)
        {
            this.thirdPartyRemoteManagementHelper = thirdPartyRemoteManagementHelper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                string traceCorrelationId = null;
                // Expects a payload shaped as cmd/parms/message with a value attribute. A missing
                // element at any level leaves traceCorrelationId null and the connection is still
                // attempted, while malformed or null payload text throws into the catch block.
                var traceXml = XDocument.Parse(commandDetails.CommandPayload)?.Element("cmd")?.Element("parms")?.Element("message");
                if (traceXml?.Attribute("value") != null)
                {
                    traceCorrelationId = traceXml.Attribute("value").Value;
                    logger.LogInformation("Command Payload TraceId:" + traceCorrelationId);
                }
                
                var jsonMessage = await thirdPartyRemoteManagementHelper.ConnectToThirdPartyRemoteManagementAsync(traceCorrelationId).ConfigureAwait(false);
                // A null reply, a reply without data or a non-success status all fall through to
                // the registration retry below.
                if (jsonMessage?.HasData == true)
                {
                    var actionStatus = jsonMessage.GetData<ActionStatus>();

                    if (actionStatus?.Status == (int)RemoteManagementResponse.Success)
                    {
                        return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
                    }
                }

                logger.LogError(
                    "Received failure response while connecting to Remote management");

                // Registration is attempted only once. Any status other than Completed skips the
                // second connection and returns Failed.
                var executionResult =
                    await thirdPartyRemoteManagementHelper
                        .ProcessRegistrationAsync(System.Threading.CancellationToken.None)
                        .ConfigureAwait(false);

                if (executionResult.ExecutionStatus == ExecutionStatus.Completed)
                {
                    jsonMessage = await thirdPartyRemoteManagementHelper
                        .ConnectToThirdPartyRemoteManagementAsync(traceCorrelationId).ConfigureAwait(false);

                    // The retry applies the same success test as the first attempt, and a second
                    // failure is not logged separately before returning Failed.
                    if (jsonMessage?.HasData == true)
                    {
                        var actionStatus = jsonMessage.GetData<ActionStatus>();

                        if (actionStatus?.Status == (int)RemoteManagementResponse.Success)
                        {
                            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred during processing Third Party remote management Command");
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
        }
    }
}
