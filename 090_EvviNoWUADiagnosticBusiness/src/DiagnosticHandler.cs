using System.Collections.Generic;
using System.IO;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Utilities.DI;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.WUA.Diagnostic.Business.DeviceStatus;
using EvviNo.WUA.Diagnostic.Business.LogAggregator;
using EvviNo.WUA.Diagnostic.Business.Reports;

namespace EvviNo.WUA.Diagnostic.Business
{
    /// <summary>
    /// Resolves its collaborators from the global service provider on every call rather than
    /// through the constructor, so ServiceProviderHandle must be set before any method runs.
    /// </summary>
    public sealed class DiagnosticHandler : IDiagnosticHandler
    {
        public DiagnosticHandler()
        {
        }

        /// <summary>
        /// Start Diagnosis of device
        /// </summary>
        /// <param name="diagnosticsOption"></param>
        /// <returns>File path of the zipped segment</returns>
        public string StartDeviceDiagnosis(DiagnosticsOption diagnosticsOption)
        {
            var aggregator = ServiceProviderHandle.ServiceProvider.GetService<IAggregator>();
            // The status report is written before log aggregation, into a folder of its own under the
            // temporary folder (%TMP%\HubStatusReport in Diagnostics.xml), which lets it be included in
            // the aggregated output.
            CreateDeviceStatusReport("HubStatus.html", Path.Combine(Path.GetTempPath(), "HubStatusReport"));

            // Aggregate logs
            return aggregator.AggregateLogs(diagnosticsOption, true);
        }

        public List<Status> FetchDeviceStatus()
        {
            var statusFinder = ServiceProviderHandle.ServiceProvider.GetService<IStatusFinder>();

            // fetch device status
            return statusFinder.GetDeviceStatus();
        }

        /// <summary>
        /// folderLocation defaults to null and is passed through unchanged; the report
        /// implementation decides where a null location writes.
        /// </summary>
        public string CreateDeviceStatusReport(string fileName, string folderLocation = null)
        {
            // Fetch device status
            var status = FetchDeviceStatus();

            var report = ServiceProviderHandle.ServiceProvider.GetService<IReport>();
            // Generate Report
            return report.Create(status, fileName, folderLocation);
        }
    }
}
