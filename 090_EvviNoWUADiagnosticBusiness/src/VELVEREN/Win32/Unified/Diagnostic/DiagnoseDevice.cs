/*
 * Builds the device status report as HubStatus.html through the diagnostic handler, logging any
 * exception instead of letting it reach the caller.
 */
using System;
using Microsoft.Extensions.Logging;
using EvviNo.WUA.Diagnostic.Business;

namespace VELVEREN.Win32.Unified.Diagnostic
{
    public class DiagnoseDevice : IDiagnoseDevice
    {
        private readonly ILogger<DiagnoseDevice> logger;
        private readonly IDiagnosticHandler diagnosticHandler;

        public DiagnoseDevice(ILogger<DiagnoseDevice> logger, IDiagnosticHandler diagnosticHandler)
        {
            this.logger = logger;
            this.diagnosticHandler = diagnosticHandler;
        }

        public void GenerateDeviceStatusReport()
        {
            try
            {
                // No folder is passed, so the handler forwards a null location to the report. This
                // differs from the diagnosis path, which writes into the temp HubStatusReport
                // folder.
                diagnosticHandler.CreateDeviceStatusReport(@"HubStatus.html");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to create Device status report.");
            }
        }
    }
}
