/*
 * Gathers troubleshooting data for the user session. The diagnostic handler produces a zipped
 * diagnostic log package and an HTML status report. The agent status is fetched from the system
 * process over IPC and read from JSON. Every method catches its own exceptions and returns a
 * fallback value, either an empty path or an uninitialized status, so callers always get a result.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using Newtonsoft.Json;
using System;
using EvviNo.WUA.Diagnostic.Business;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities
{
    using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Provide troubleshooting information that user process can access.
    /// </summary>
    public class Troubleshoot : ITroubleshoot
    {
        /// <summary>
        /// Diagnostic handler.
        /// </summary>
        private readonly IDiagnosticHandler diagnosticHandler;

        /// <summary>
        /// IPC helper.
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Constructor with all dependencies.
        /// </summary>
        /// <param name="ipcHelper">IPC helper.</param>
        /// <param name="diagnosticHandler">diagnostic handler.</param>
        /// <param name="logger">logger.</param>
        public Troubleshoot(IIpcHelper ipcHelper, IDiagnosticHandler diagnosticHandler, ILogger<Troubleshoot> logger)
        {
            this.ipcHelper = ipcHelper;
            this.diagnosticHandler = diagnosticHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Extracts the diagnostic details.
        /// </summary>
        /// <returns>Generated logs path.</returns>
        public string ExtractLogs()
        {
            // The empty string stays the result when diagnosis throws, so callers should treat an
            // empty path as failure.
            string specifiedDownloadLocation = string.Empty;
            try
            {
                var diagnosticsOption = new DiagnosticsOption();
                // Only the package type is changed from the option defaults, asking for a Zip
                // package.
                diagnosticsOption.LogRequest.PackageType = VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.PackageType.Zip;
                specifiedDownloadLocation = diagnosticHandler.StartDeviceDiagnosis(diagnosticsOption);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to extract Logs from Device.");
            }

            return specifiedDownloadLocation;
        }

        /// <summary>
        /// Generates the hub status report-HTML.
        /// </summary>
        /// <returns>File path to the HTML.</returns>
        public string GenerateHubStatusReport()
        {
            string outputFilePath = string.Empty;
            try
            {
                // Asks for a report named HubStatus.html with a null second argument; the returned
                // path is passed through unchanged.
                outputFilePath = diagnosticHandler.CreateDeviceStatusReport("HubStatus.html", null);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Hub status report generation failed.");
            }

            return outputFilePath;
        }

        /// <summary>
        /// Gets the AgentStatus.
        /// </summary>
        /// <returns> AgentStatus.</returns>
        public AgentStatus GetAgentStatus()
        {
            // Default result, with AgentInitialized false, returned when the system process gives
            // no response or any step throws.
            AgentStatus agentStatus = new AgentStatus
            {
                AgentInitialized = false,
            };
            try
            {
                // Relayed to the system process as a QueryLastStatus query, with
                // DeviceStatusForTroubleshooting as its request object.
                var response = ipcHelper.DelegateToSystemProcessIpc(new IpcEntity
                {
                    IpcTypes = IpcTypes.QueryLastStatus,
                    RequestObject = "DeviceStatusForTroubleshooting",
                });

                if (response != null)
                {
                    // The reply text is JSON for AgentStatus; a null Response makes the
                    // deserializer throw, and the catch then returns the default status.
                    agentStatus = JsonConvert.DeserializeObject<AgentStatus>(response.Response?.ToString());
                }
            }
            catch (Exception)
            {
                // The exception is not passed to the logger, so only this message is recorded.
                logger.LogError("Failed to fetch Agent Status");
            }

            return agentStatus;
        }
    }
}
