namespace EvviNo.WUA.Diagnostic.Business
{
    using System.Collections.Generic;
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
    using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;

    /// <summary>
    /// Interface for device diagnostic operations.
    /// </summary>
    public interface IDiagnosticHandler
    {
        /// <summary>
        /// Start device diagnosis via stack server call.
        /// </summary>
        /// <param name="diagnosticsOption">Diagnosis option detail.</param>
        /// <returns>Package unique identifier.</returns>
        string StartDeviceDiagnosis(DiagnosticsOption diagnosticsOption);

        /// <summary>
        /// Fetch all the device status.
        /// </summary>
        /// <returns>Device status for each category.</returns>
        List<Status> FetchDeviceStatus();

        /// <summary>
        /// Create device status report and save it in specified location.
        /// </summary>
        /// <param name="fileName">File name of the device status report.</param>
        /// <param name="folderLocation">Parent folder in which the file should be saved.</param>
        /// <returns>Device status report path.</returns>
        string CreateDeviceStatusReport(string fileName, string folderLocation = null);
    }
}
