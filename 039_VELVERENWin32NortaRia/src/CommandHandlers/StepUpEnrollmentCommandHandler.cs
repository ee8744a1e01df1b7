using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using ExecutionResult = VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionResult;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Handles the StepUpEnrollment command. Delegates the IPC request to the System process
    /// via the StepUpEnrollment IPC type.
    /// </summary>
    public class StepUpEnrollmentCommandHandler : ICommandHandler
    {
        private const string OtaToken = "OtaToken";
        private const string RemoveThirdPartyMdm = "RemoveThirdPartyMdm";

        /// <summary>
        /// Instance of the Ipc Helper
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        private readonly ILogger<StepUpEnrollmentCommandHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepUpEnrollmentCommandHandler"/> class.
        /// </summary>
        /// <param name="ipcHelper">Instance of the IpcHelper</param>
        /// <param name="logger">Logger instance</param>
        public StepUpEnrollmentCommandHandler(IIpcHelper ipcHelper, ILogger<StepUpEnrollmentCommandHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            if (string.IsNullOrWhiteSpace(commandDetails.CommandPayload))
            {
                logger.LogError("The command payload cannot be null, empty or whitespace.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
            }

            try
            {
                // Parse the command payload to extract the OTA token and RemoveThirdPartyMdm flag.
                var element = XDocument.Parse(commandDetails.CommandPayload)
                    .Element("cmd")?.Element("parms");

                var otaToken = element?.Element(OtaToken)?.Attribute("value")?.Value;
                var removeThirdPartyMdmStr = element?.Element(RemoveThirdPartyMdm)
                    ?.Attribute("value")?.Value?.Trim();

                if (string.IsNullOrWhiteSpace(otaToken))
                {
                    logger.LogError("OtaToken is missing or empty in the command payload.");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
                }

                var request = new StepUpEnrollmentRequest
                {
                    OtaToken = otaToken,
                    RemoveThirdPartyMdm = ParseRemoveThirdPartyMdmFlag(removeThirdPartyMdmStr),
                };

                var ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.StepUpEnrollment,
                    RequestObject = request,
                };

                var response = await ipcHelper.DelegateToSystemProcessIpcAsync(ipcEntity).ConfigureAwait(false);

                if (response == null || response.IsFailed || response.IsCancelled)
                {
                    logger.LogError("IPC call for StepUpEnrollment failed.");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
                }

                logger.LogInformation("StepUpEnrollment command processed successfully.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Sucess };
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception processing StepUpEnrollment command.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Fail };
            }
        }

        /// <summary>
        /// Parses the RemoveThirdPartyMdm flag from a string representation.
        /// </summary>
        /// <param name="strValue">String representation of the flag (e.g. "true" / "false").</param>
        /// <returns><c>true</c> if the value could be parsed as a boolean true; otherwise <c>false</c>.</returns>
        private static bool ParseRemoveThirdPartyMdmFlag(string strValue)
        {
            if (string.IsNullOrWhiteSpace(strValue))
            {
                return false;
            }

            return bool.TryParse(strValue, out var parsed) && parsed;
        }
    }
}
