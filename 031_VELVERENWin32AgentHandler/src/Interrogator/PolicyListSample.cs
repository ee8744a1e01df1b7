/*
 * Builds one binary record for each stored provision job and attaches log text to at most one of
 * those records. When SampleObject holds a ProvisionJobModel, only that job's log file is
 * considered, and it is sent even if its hash has not changed. When SampleObject is null, the
 * first job whose log file exists and whose hash differs from the stored LogFileHash has its log
 * attached. The job that received the log is returned in SampleJobObject with its LogFileHash
 * updated in memory. The records are concatenated and wrapped in a PolicyList header, and any
 * exception inside the try block yields an empty sample.
 */
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System.Text;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Class which prepare Sample for Policy
    /// </summary>
    public class PolicyListSample : IPolicyListSample
    {
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ProvisionJobBusiness provisionJobBusiness;
        private readonly ILogger < PolicyListSample > logger;
        /// <summary>
        /// The limit is applied to string characters before UTF-8 encoding, so an attached log can
        /// encode to more bytes than this value when it contains non-ASCII text.
        /// </summary>
        private const int AllowedBytesForLog = 60000;
        /// <summary>
        /// Initializes a new instance of the <see cref="PolicyListSample"/> class.
        /// </summary>
        /// <param name="provisionJobProvider">policy job Provider</param>
        /// <param name="fileSystemWrapper">file system wrapper</param>
        /// <param name="helper">helper</param>
        /// <param name="logger">logger instance</param>
        public PolicyListSample(IProvisionJobProvider provisionJobProvider,
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper,
            ILogger < PolicyListSample > logger)
        {
            this.helper = helper;
            // The business object is built here from the injected provider rather than being
            // injected itself.
            provisionJobBusiness = new ProvisionJobBusiness(provisionJobProvider);
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public object SampleObject { get; set; }

        /// <inheritdoc/>
        public async Task < SampleMessageEntity > PrepareSamplesAsync()
        {
            SampleMessageEntity sampleMessage = new SampleMessageEntity();
            // The cast happens before the try block, so a SampleObject of any other type throws to
            // the caller instead of producing an empty sample.
            ProvisionJobModel sampleObject = (ProvisionJobModel)SampleObject;
            try
            {
                var provisionJobs = await provisionJobBusiness.SelectAllProvisionJobsAsync().ConfigureAwait(false);
                var policySample = new List < byte >();
                // Once one log has been attached, later jobs skip the whole file lookup and emit
                // records with a zero size field.
                var policyLogFileFound = false;
                foreach(var policy in provisionJobs)
                {
                    byte[] policyJobId = BitConverter.GetBytes(policy.PolicyJobId);
                    byte[] policyStatus = BitConverter.GetBytes((short)policy.Status);
                    byte[] policyResultCode = BitConverter.GetBytes((short)policy.ResultCode);
                    // Each record always has a 4-byte size field, which stays 0 when no content
                    // follows it.
                    byte[] logFileSize = BitConverter.GetBytes(0);
                    byte[] logFileContent = null;
                    if(!policyLogFileFound)
                    {
                        // With a specific job requested, every other job's log is ignored, even
                        // when that job's hash has changed.
                        if (sampleObject == null || sampleObject.PolicyJobId == policy.PolicyJobId)
                        {
                            // Log files are named by job name and id, so a job named Wifi with id
                            // 42 is looked for as Wifi_42.txt.
                            var logFilePath = Path.Combine(helper.ProductsJobLogsPath, $"{policy.Name}_{policy.PolicyJobId}.txt");
                            if(fileSystemWrapper.IsFileExists(logFilePath))
                            {
                                var logFileHash = helper.GetFileHash(logFilePath);
                                // When SampleObject is null, a log is sent only if its hash
                                // changed. For a requested job, the log is sent unconditionally.
                                if ((sampleObject == null && logFileHash != policy.LogFileHash) || sampleObject?.PolicyJobId == policy.PolicyJobId)
                                {
                                    // Method getting called for wso1 samples and everything else,
                                    // For wso1 sample logHash will not get updated in db, so we are updating it here at reql time.
                                    policy.LogFileHash = logFileHash;
                                    string logContent = fileSystemWrapper.ReadAllText(logFilePath);
                                    int logContentLength = logContent.Length;
                                    // The tail is kept because it holds the newest lines. A
                                    // 75000-character log drops its first 15000 characters and
                                    // gets "...." prepended, giving 60004 characters.
                                    if (logContentLength > AllowedBytesForLog)
                                    {
                                        logContent = "...." + logContent.Substring(logContentLength - AllowedBytesForLog);
                                    }

                                    // Whitespace-only content sends no bytes and keeps size 0, yet
                                    // the job still counts as found and becomes SampleJobObject.
                                    if (!string.IsNullOrWhiteSpace(logContent))
                                    {
                                        // logFileSize holds the UTF-8 byte count of the content.
                                        logFileContent = Encoding.UTF8.GetBytes(logContent);
                                        logFileSize = BitConverter.GetBytes(logFileContent.Length);
                                    }
                                    policyLogFileFound = true;
                                    sampleMessage.SampleJobObject = policy;
                                }
                            }
                        }
                    }

                    // Record layout is the job id bytes, 2-byte status, 2-byte result code and
                    // 4-byte log size, followed by the log bytes when present. BitConverter writes
                    // these values in the machine's byte order.
                    policySample.AddRange(policyJobId);
                    policySample.AddRange(policyStatus);
                    policySample.AddRange(policyResultCode);
                    policySample.AddRange(logFileSize);
                    if (logFileContent != null)
                    {
                        policySample.AddRange(logFileContent);
                    }
                }

                sampleMessage.SampleMessage = Utility.AddHeaderToSample(policySample, InterrogatorEnumerations.PolicyList);
            }
            catch(Exception ex)
            {
                // Any partially built data is discarded, so the caller sees an empty sample.
                sampleMessage.SampleMessage = Array.Empty<byte>();
                logger.LogError(ex, "Error while preparing the policy list Sample.");
            }

            return sampleMessage;
        }
    }
}
