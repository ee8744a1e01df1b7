using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using System;

namespace EvviNo.WUA.Diagnostic.Business
{
    /// <summary>
    /// Implement diagnostic collector in following format.
    /// </summary>
    public interface IDiagnosticCollector
    {
        /// <summary>
        /// Collect the diagnostic data related to the user input.
        /// </summary>
        /// <param name="packageItem">Package item details</param>
        /// <param name="tempOutputPath">Temporary output path.</param>
        void Collect(PackageItem packageItem, string tempOutputPath);

        /// <summary>
        /// Collect the diagnostic data related to the start time and end time.
        /// </summary>
        /// <param name="packageItem">Package item details</param>
        /// <param name="startTime">Start time of the diagnostic.</param>
        /// <param name="endTime">End time of the diagnostic.</param>
        /// <param name="tempOutputPath">Temporary output path.</param>
        void Collect(PackageItem packageItem, DateTime startTime, DateTime endTime, string tempOutputPath);

        /// <summary>
        /// Collect the latest diagnostic data of each type. Example: "Hub latest crash log".
        /// </summary>
        /// <param name="packageItem">Package item details</param>
        /// <param name="tempOutputPath">Temporary output path.</param>
        void CollectLatest(PackageItem packageItem, string tempOutputPath);
    }
}
