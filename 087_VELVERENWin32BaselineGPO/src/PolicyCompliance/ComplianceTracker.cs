using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.BaselineGPO.Utilities.Uem;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    public partial interface IComplianceTracker
    {
        /// <summary>
        /// Reads the policies from the baseline file and constructs a <see cref="BaselineReport"/> containing Group Policy Object (GPO)
        /// information without evaluating device compliance.
        /// </summary>
        /// <param name="policyFileLocation">
        /// Path to the baseline policy file (for example, an XML or CSV file) that defines the expected GPO settings.
        /// </param>
        /// <returns>
        /// A <see cref="BaselineReport"/> populated with policies from the baseline file,
        /// or <c>null</c> if the file cannot be processed.
        /// </returns>
        BaselineReport ReadPoliciesFromBaseline(string policyFileLocation);

        /// <summary>
        /// Reads the actual Group Policy Object (GPO) settings applied to the local device and updates the provided <see cref="BaselineReport"/>.
        /// </summary>
        /// <param name="baselineReport">
        /// The baseline report to populate with current GPO settings from the local device.
        /// </param>
        /// <param name="exportFilePath">
        /// Optional location where the collected GPO settings can be exported as a file.
        /// </param>
        /// <returns>
        /// A task that provides the updated <see cref="BaselineReport"/> containing the actual device GPO settings.
        /// </returns>
        Task<BaselineReport> ReadFromDeviceAsync(BaselineReport baselineReport, string exportFilePath = null);

        /// <summary>
        /// Reads GPO policy information from parsed GPO result metadata
        /// and populates a <see cref="BaselineReport"/> accordingly.
        /// The session context determines which policies are considered.
        /// </summary>
        /// <param name="reportMetadata">
        /// Metadata containing the current GPO policy definitions.
        /// </param>
        /// <param name="activeUserSession">
        /// Optional flag indicating the session type.
        /// <list type="bullet">
        /// <item>
        /// <description><c>true</c> - Active user session is available.</description>
        /// </item>
        /// <item>
        /// <description><c>false</c> - No active user session is available.</description>
        /// </item>
        /// <item>
        /// <description><c>null</c> - Session type could not be determined.</description>
        /// </item>
        /// </list>
        /// </param>
        /// <returns>
        /// A <see cref="BaselineReport"/> that reflects the GPO settings from the supplied metadata.
        /// </returns>
        BaselineReport ReadPoliciesFromMetadata(GpoResult reportMetadata, bool? activeUserSession = true);
    }

    /// <summary>
    /// Base class for the trackers. It reads the expected policies first and then fills in the
    /// device values on that same report.
    /// </summary>
    public abstract class ComplianceTracker : IComplianceTracker
    {
        private readonly ICompression compression;
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<ComplianceTracker> logger;

        public ICompression Compression => compression;

        public IHelper Helper => helper;

        public IFileSystemWrapper FileSystemWrapper => fileSystemWrapper;

        protected ComplianceTracker(ICompression compression, IHelper helper,
            IFileSystemWrapper fileSystemWrapper, ILogger<ComplianceTracker> logger)
        {
            this.compression = compression;
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        public abstract BaselineReport ReadPoliciesFromBaseline(string policyFileLocation);

        public abstract Task<BaselineReport> ReadFromDeviceAsync(BaselineReport baselineReport, string exportFilePath = null);

        /// <summary>
        /// The parameter name differs from the interface's activeUserSession, so named arguments
        /// depend on which declared type is used for the call.
        /// </summary>
        public abstract BaselineReport ReadPoliciesFromMetadata(GpoResult reportMetadata, bool? hasActiveUserSession = true);

        public async Task<BaselineReport> ProcessLocalGroupPoliciesAsync(string policyFile, GpoResult reportMetaData = null,
            string exportFilePath = null, bool? hasActiveUserSession = true)
        {
            // Metadata takes precedence: the baseline file is read only when no metadata is
            // supplied.
            var report = reportMetaData == null
                ? ReadPoliciesFromBaseline(policyFile)
                : ReadPoliciesFromMetadata(reportMetaData, hasActiveUserSession);

            // A null report from either source stops processing before the device is read.
            if (report == null)
            {
                logger.LogError("Failed in reading the policies from Baseline");
                return null;
            }
            return await ReadFromDeviceAsync(report, exportFilePath).ConfigureAwait(false);
        }
    }
}
