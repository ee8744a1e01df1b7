/*
 * Downloads one file through a BITS job and survives restarts by keeping the job's GUID in the
 * registry between runs. DownloadFileAsync first checks that a BITS manager can be created, then
 * CreateOrResumeJob either reopens the stored job, when its first file has the same URL and
 * destination, or creates a new one and records its ID. A job already transferred is completed at
 * once; otherwise it is resumed at foreground priority and polled until it finishes, fails or is
 * cancelled. Success, failure and cancellation each clear the stored registry values, so a run
 * that ends that way leaves nothing to resume.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.RegistryManager;
using BITSReference1_5;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.UpdateManager.Bits
{
    /// <summary>
    /// Downloads files using Windows BITS (Background Intelligent Transfer Service).
    /// Provides resumable downloads that survive network interruptions and system restarts.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class BitsDownloader : IBitsDownloader
    {
        /// <summary>
        /// Display names are built from this prefix, but jobs are found again by GUID, never by
        /// name.
        /// </summary>
        private const string JobDisplayNamePrefix = "Hub_Update";
        /// <summary>
        /// Compared against COMException.HResult, a signed int, hence the unchecked cast of the hex
        /// literal; the job-not-found constant below is matched the same way.
        /// </summary>
        private const int BitsServiceDisabledHResult = unchecked((int)0x80070422);
        private const int BitsJobNotFoundHResult = unchecked((int)0x80200001);
        private readonly IRegistryHelper registryHelper;
        private readonly ILogger<BitsDownloader> logger;
        /// <summary>
        /// Seconds between state checks; the constructor substitutes 180 when given null.
        /// </summary>
        private readonly int pollIntervalSeconds;

        /// <summary>
        /// Converts System.Guid to BITSReference1_5.GUID by extracting byte components.
        /// </summary>
        private static GUID GuidToBitsGuid(Guid guid)
        {
            // ToByteArray stores the first three fields little-endian and BitConverter reads them
            // in machine order, so on little-endian Windows the fields come back intact:
            // 00112233-4455-6677-8899-AABBCCDDEEFF gives Data1 0x00112233, Data2 0x4455, Data3
            // 0x6677 and Data4 88 99 AA BB CC DD EE FF.
            var bytes = guid.ToByteArray();
            return new GUID
            {
                Data1 = BitConverter.ToUInt32(bytes, 0),
                Data2 = BitConverter.ToUInt16(bytes, 4),
                Data3 = BitConverter.ToUInt16(bytes, 6),
                Data4 = new byte[] { bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15] }
            };
        }

        /// <summary>
        /// Converts BITSReference1_5.GUID to System.Guid by combining byte components.
        /// </summary>
        private static Guid BitsGuidToGuid(GUID bitsGuid)
        {
            // Reverses GuidToBitsGuid byte for byte, so a value converted both ways round-trips;
            // Data4 fills bytes 8 to 15 and, as marshaled from BITS, holds eight bytes.
            var bytes = new byte[16];
            BitConverter.GetBytes(bitsGuid.Data1).CopyTo(bytes, 0);
            BitConverter.GetBytes(bitsGuid.Data2).CopyTo(bytes, 4);
            BitConverter.GetBytes(bitsGuid.Data3).CopyTo(bytes, 6);
            bitsGuid.Data4.CopyTo(bytes, 8);
            return new Guid(bytes);
        }

        public BitsDownloader(IRegistryHelper registryHelper, ILogger<BitsDownloader> logger, int? pollIntervalSeconds = null)
        {
            this.registryHelper = registryHelper;
            this.logger = logger;
            // Only null selects the default; any non-null value, including 0, is used as given.
            this.pollIntervalSeconds = pollIntervalSeconds ?? 180;
        }

        /// <summary>
        /// Returns OK only when the file ended up transferred and the job completed; a disabled
        /// service, a missing job, an exception, a failed transfer and cancellation all return
        /// false with ServiceUnavailable.
        /// </summary>
        public async Task<(bool isSuccess, HttpStatusCode statusCode)> DownloadFileAsync(
            string destinationPath,
            string sourceUrl,
            CancellationToken cancellationToken)
        {
            try
            {
                // The availability check below creates and discards its own manager;
                // CreateOrResumeJob then creates a second one for the real work.
                logger.LogInformation("Starting BITS download");

                // Check if BITS service is available
                if (!IsBitsServiceAvailable())
                {
                    logger.LogWarning("BITS service is not available");
                    return (false, HttpStatusCode.ServiceUnavailable);
                }

                // The flag is true only when a reopened job was already in the TRANSFERRED state.
                var (job, jobWasTransferred) = CreateOrResumeJob(destinationPath, sourceUrl);
                if (job == null)
                {
                    logger.LogError("Failed to create or resume BITS job");
                    return (false, HttpStatusCode.ServiceUnavailable);
                }

                try
                {
                    // If job was already transferred, just complete it
                    if (jobWasTransferred)
                    {
                        // Nothing is left to download, so the job is completed without resuming or
                        // polling, and the stored ID is cleared so the next run creates a fresh
                        // job.
                        logger.LogInformation("BITS job already transferred, will complete it");
                        job.Complete();
                        CleanupRegistry();
                        return (true, HttpStatusCode.OK);
                    }

                    // Set job priority to foreground for better throughput when server is available
                    // Foreground bypasses bandwidth throttling and provides best experience
                    job.SetPriority(BG_JOB_PRIORITY.BG_JOB_PRIORITY_FOREGROUND);

                    // Priority is set before this call on new and reopened jobs alike; both need
                    // Resume, since CreateNewJob never resumes and a reopened job may be
                    // suspended.
                    job.Resume();

                    logger.LogInformation("BITS job resumed, monitoring with {Interval}-seconds polling", pollIntervalSeconds);

                    // From here, we want to get the job state at the configured polling interval.
                    // If the job is in a completed state, we want to complete the job and return success.
                    // If the job is in an error state, we want to cancel the job and return failure.
                    // If the job is in a cancelled state, we want to return failure.
                    // If the job is in a transient error state, we want to check the error details.
                    var success = await PollForCompletionAsync(job, cancellationToken).ConfigureAwait(false);

                    // PollForCompletionAsync has already called Complete on success, so only the
                    // registry is left to clear.
                    if (success)
                    {
                        logger.LogInformation("BITS download completed successfully");
                        CleanupRegistry();
                    }
                    else
                    {
                        // A cancelled token also lands here, so a cancelled download drops both
                        // the job and its stored ID, and the next call starts a new job instead of
                        // resuming.
                        logger.LogWarning("BITS download failed, canceling job and cleaning up");
                        try
                        {
                            job.Cancel();
                        }
                        catch (Exception cancelEx)
                        {
                            logger.LogWarning(cancelEx, "Error canceling BITS job");
                        }
                        CleanupRegistry();
                    }

                    return (success, success ? HttpStatusCode.OK : HttpStatusCode.ServiceUnavailable);
                }
                finally
                {
                    // Release COM object to prevent memory leaks
                    try
                    {
                        // Runs once a job was obtained, including the transferred branch and
                        // exceptions thrown in this block, because the caller of CreateOrResumeJob
                        // owns the returned job.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(job);
                    }
                    catch (Exception releaseEx)
                    {
                        logger.LogDebug(releaseEx, "Error releasing COM object");
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException comEx) when (comEx.HResult == BitsServiceDisabledHResult)
            {
                // Reached only for exceptions that escape the inner block, such as Complete
                // failing in the transferred branch; both catches return the same result and
                // differ only in the log message.
                logger.LogError(comEx, "BITS service is disabled or unavailable");
                return (false, HttpStatusCode.ServiceUnavailable);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error during BITS download");
                return (false, HttpStatusCode.ServiceUnavailable);
            }
        }

        /// <summary>
        /// True only when a manager object can be created; the instance is released at once, so
        /// nothing stays open after the check.
        /// </summary>
        private bool IsBitsServiceAvailable()
        {
            IBackgroundCopyManager? manager = null;
            try
            {
                // Try to create BITS manager - if it fails, service is not available
                manager = GetBitsManager();
                return manager != null;
            }
            catch (System.Runtime.InteropServices.COMException comEx) when (comEx.HResult == BitsServiceDisabledHResult)
            {
                // Service is disabled
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Release COM object to prevent memory leaks
                if (manager != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(manager);
                }
            }
        }

        /// <summary>
        /// Any failure is logged and turned into null, so callers test for null instead of
        /// catching; a manager that is returned must be released by the caller.
        /// </summary>
        private IBackgroundCopyManager? GetBitsManager()
        {
            try
            {
                // The COM object created from this CLSID is cast to IBackgroundCopyManager; a
                // failed lookup, creation or cast ends in the catch below.
                var uuid = new Guid("4991D34B-80A1-4291-83B6-3328366B9097");
                var type = Type.GetTypeFromCLSID(uuid);
                return (IBackgroundCopyManager?)Activator.CreateInstance(type!);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to create BITS manager");
                return null;
            }
        }

        /// <summary>
        /// Returns the job to use and whether it is already transferred; the caller owns and
        /// releases the job, while the manager is released here whenever one was created.
        /// </summary>
        private (IBackgroundCopyJob?, bool) CreateOrResumeJob(string destinationPath, string sourceUrl)
        {
            IBackgroundCopyManager? manager = null;
            try
            {
                manager = GetBitsManager();
                if (manager == null)
                {
                    return (null, false);
                }

                // Check if we have an existing job ID to resume
                var (existingJob, jobWasTransferred) = TryResumeExistingJob(manager);
                if (existingJob != null)
                {
                    // A stored job is reused only for the same URL and destination, so a stored ID
                    // is never reused for a different file.
                    if (JobMatches(existingJob, destinationPath, sourceUrl))
                    {
                        logger.LogInformation("Using existing BITS job for download");
                        return (existingJob, jobWasTransferred);
                    }

                    logger.LogInformation("Existing BITS job targets a different file, will cancel it and create new job");
                    // The registry is cleared before CreateNewJob, so a failed creation does not
                    // leave the cancelled job's ID behind.
                    CancelAndRelease(existingJob, "Error canceling existing BITS job");
                    CleanupRegistry();
                }

                logger.LogInformation("Creating new BITS job for download");
                // Exceptions from CreateNewJob, such as AddFile failing, are caught below and
                // become a null job.
                return (CreateNewJob(manager, destinationPath, sourceUrl), false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error creating or resuming BITS job");
                return (null, false);
            }
            finally
            {
                // Release COM object to prevent memory leaks
                if (manager != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(manager);
                }
            }
        }

        /// <summary>
        /// Cancel errors are only logged so the release still happens; the job must not be used
        /// after this call.
        /// </summary>
        private void CancelAndRelease(IBackgroundCopyJob job, string cancelFailedMessage)
        {
            try
            {
                job.Cancel();
            }
            catch (Exception cancelEx)
            {
                logger.LogWarning(cancelEx, cancelFailedMessage);
            }
            System.Runtime.InteropServices.Marshal.ReleaseComObject(job);
        }

        /// <summary>
        /// Only the job's first file is checked: the URL must match exactly, while the path ignores
        /// case, so C:\Temp\Hub.msi equals c:\temp\HUB.MSI. Any COM error counts as no match, which
        /// makes the caller cancel the job and create a new one.
        /// </summary>
        private bool JobMatches(IBackgroundCopyJob job, string destinationPath, string sourceUrl)
        {
            try
            {
                job.EnumFiles(out var files);
                try
                {
                    // Asks for one file; fetched is 0 when the job has no files, which also counts
                    // as no match.
                    files.Next(1, out var file, out var fetched);
                    if (fetched != 1 || file == null)
                    {
                        return false;
                    }
                    try
                    {
                        file.GetRemoteName(out var remoteName);
                        file.GetLocalName(out var localName);
                        return string.Equals(remoteName, sourceUrl, StringComparison.Ordinal) &&
                               string.Equals(localName, destinationPath, StringComparison.OrdinalIgnoreCase);
                    }
                    finally
                    {
                        // Released innermost first, the file and then the enumerator, on both
                        // return and exception paths.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(file);
                    }
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(files);
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Error reading files of existing BITS job");
                return false;
            }
        }

        /// <summary>
        /// Validates the BITS job state before attempting to resume.
        /// Returns null if the job is in an error state or was not found in BITS service.
        /// </summary>
        private (IBackgroundCopyJob?, bool) TryResumeExistingJob(IBackgroundCopyManager manager)
        {
            // Reads the GUID saved by CreateNewJob; a missing or empty value means there is no job
            // to reopen.
            var jobIdString = registryHelper.GetValueFromRegistry("SOFTWARE\\LANVAREN\\Updates", "BITSJob");

            logger.LogDebug(
                "Registry lookup - Path: {RegistryPath}, Key: {BitsJobIdKey}, Value: '{JobIdString}'",
                "SOFTWARE\\LANVAREN\\Updates",
                "BITSJob",
                jobIdString ?? "(null)");

            if (string.IsNullOrEmpty(jobIdString))
            {
                logger.LogDebug("No BITS job ID found in registry (value is null or empty)");
                return (null, false);
            }

            // An unparsable value is left in the registry; CreateNewJob later overwrites it with
            // the new job's ID.
            if (!Guid.TryParse(jobIdString, out var jobId))
            {
                logger.LogWarning("Invalid BITS job ID in registry: '{JobIdString}'", jobIdString);
                return (null, false);
            }

            try
            {
                var bitsJobId = GuidToBitsGuid(jobId);
                // GetJob throws a COMException when BITS no longer knows the ID; the catches below
                // clear the stored ID for that case and for any other error.
                manager.GetJob(ref bitsJobId, out var job);
                job.GetState(out var state);

                // TRANSFERRED is the only state returned with the flag set, and ERROR is cancelled
                // and returns null; every other state, including ACKNOWLEDGED and CANCELLED, falls
                // through to return the job for resuming and polling.
                logger.LogInformation("Found existing BITS job {JobId} in state: {State}", jobId, state);

                // Handle different job states appropriately
                if (state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
                {
                    logger.LogInformation("BITS job already transferred, will complete it");
                    return (job, true);
                }
                else if (state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING ||
                         state == BG_JOB_STATE.BG_JOB_STATE_CONNECTING ||
                         state == BG_JOB_STATE.BG_JOB_STATE_QUEUED)
                {
                    // Job is active, safe to resume
                    logger.LogInformation("BITS job is active, will continue from current progress");
                }
                else if (state == BG_JOB_STATE.BG_JOB_STATE_SUSPENDED ||
                         state == BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR)
                {
                    // Job is paused/suspended, perfect for resuming
                    logger.LogInformation("BITS job is suspended/paused, will resume transfer");
                }
                else if (state == BG_JOB_STATE.BG_JOB_STATE_ERROR)
                {
                    // Job is in error state - canceling and creating new one is recommended
                    logger.LogWarning("BITS job is in error state, will cancel and create new job");
                    try
                    {
                        job.Cancel();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(job);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "Error canceling failed BITS job");
                    }
                    // Cleared so the next lookup does not reopen a job that was just cancelled.
                    CleanupRegistry();
                    return (null, false);
                }

                return (job, false);
            }
            catch (System.Runtime.InteropServices.COMException comEx) when (comEx.HResult == BitsJobNotFoundHResult)
            {
                // Job not found - this is expected after BITS service restart, job may have been cleaned up
                logger.LogInformation(comEx, "Previous BITS job {JobId} not found in BITS service, will create new job", jobId);
                CleanupRegistry();
                return (null, false);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Error retrieving existing BITS job, will create new job");
                CleanupRegistry();
                return (null, false);
            }
        }

        private IBackgroundCopyJob CreateNewJob(IBackgroundCopyManager manager, string destinationPath, string sourceUrl)
        {
            // Generate a unique job name using display prefix and timestamp
            var jobName = $"{JobDisplayNamePrefix}_{DateTime.UtcNow:yyyyMMdd_HHmmss}";

            // The name is the prefix plus the UTC time to the second in yyyyMMdd_HHmmss form. The
            // returned ID is converted with BitsGuidToGuid so its hyphenated string parses back
            // with Guid.TryParse in TryResumeExistingJob.
            manager.CreateJob(
                jobName,
                BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD,
                out var jobId,
                out var job);

            // Convert BITSReference1_5.GUID to System.Guid for proper string formatting
            var systemGuid = BitsGuidToGuid(jobId);

            // If AddFile or SetNoProgressTimeout fails, the job is cancelled and released before
            // rethrowing and the registry writes below are skipped, so no half-built job is ever
            // stored for reopening.
            try
            {
                job.AddFile(sourceUrl, destinationPath);
                job.SetNoProgressTimeout(7200); // 2 hours - BITS will retry after this timeout if no progress
            }
            catch
            {
                CancelAndRelease(job, "Error canceling new BITS job");
                throw;
            }

            // Store job ID immediately for resumption
            registryHelper.SetValueRegistry(
                "SOFTWARE\\LANVAREN\\Updates",
                "BITSJob",
                systemGuid.ToString(),
                Microsoft.Win32.RegistryValueKind.Unknown);

            // Store job start time to track timeout detection
            registryHelper.SetValueRegistry(
                "SOFTWARE\\LANVAREN\\Updates",
                "BITSJobStartTime",
                DateTime.UtcNow.ToString("o"), // ISO 8601 format
                Microsoft.Win32.RegistryValueKind.Unknown);

            // From here the stored ID outlives the process until CleanupRegistry removes it; the
            // returned job has not been resumed yet.
            logger.LogInformation("Created new BITS job: {JobId}", systemGuid);

            return job;
        }

        /// <summary>
        /// The delay comes before each state check, so with the default 180 seconds even a job that
        /// finishes at once is noticed only after three minutes.
        /// </summary>
        private async Task<bool> PollForCompletionAsync(IBackgroundCopyJob job, CancellationToken cancellationToken)
        {
            try
            {
                // The callback cancels the BITS job as soon as the token fires, even mid-delay;
                // disposing the registration when polling ends keeps it from touching the job
                // after the caller releases it.
                using (cancellationToken.Register(() =>
                {
                    try
                    {
                        logger.LogInformation("Cancellation requested, canceling BITS job");
                        job.Cancel();
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "Error canceling BITS job");
                    }
                }))
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // A cancelled token makes Task.Delay throw OperationCanceledException,
                        // which the catch below turns into false.
                        await Task.Delay(TimeSpan.FromSeconds(pollIntervalSeconds), cancellationToken).ConfigureAwait(false);

                        job.GetState(out var state);

                        logger.LogDebug("Polling - BITS job state: {State}", state);

                        if (state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
                        {
                            logger.LogInformation("BITS job completed successfully");
                            // Completing here means the caller only has to clear the registry on
                            // success.
                            job.Complete();
                            return true;
                        }

                        if (state == BG_JOB_STATE.BG_JOB_STATE_ERROR)
                        {
                            logger.LogError("BITS job failed");
                            LogJobError(job);
                            return false;
                        }

                        if (state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
                        {
                            logger.LogInformation("BITS job was cancelled");
                            return false;
                        }

                        if (state == BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR)
                        {
                            // A transient error is not treated as failure: the details are logged
                            // and polling goes on until the state changes or the token is
                            // cancelled.
                            logger.LogWarning("BITS job is in transient error state, will retry");
                            LogJobError(job);
                        }

                        // Log progress
                        LogJobProgress(job);
                    }

                    // Reached when the token is cancelled after a delay ends but before the loop
                    // test; the result matches the cancellation catch.
                    return false;
                }
            }
            catch (OperationCanceledException ex)
            {
                logger.LogInformation(ex, "BITS download was canceled");
                return false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error polling BITS job");
                return false;
            }
        }

        /// <summary>
        /// Logs the context, HRESULT and text of the job's current error; lookup failures are only
        /// logged, so they never end polling.
        /// </summary>
        private void LogJobError(IBackgroundCopyJob job)
        {
            IBackgroundCopyError? error = null;
            try
            {
                job.GetError(out error);
                error.GetError(out var context, out var hresult);

                try
                {
                    // The description has its own try so a failure there still logs context and
                    // HRESULT; X8 prints a negative HRESULT in eight-digit two's-complement hex,
                    // as -1 gives FFFFFFFF.
                    error.GetErrorDescription(0, out var description);
                    logger.LogError(
                        "BITS error - Context: {Context}, HRESULT: 0x{HResult:X8}, Description: {Description}",
                        context,
                        hresult,
                        description);
                }
                catch (Exception descriptionEx)
                {
                    logger.LogError(
                        descriptionEx,
                        "BITS error - Context: {Context}, HRESULT: 0x{HResult:X8}",
                        context,
                        hresult);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error getting BITS job error details");
            }
            finally
            {
                // Release COM object to prevent memory leaks
                if (error != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(error);
                }
            }
        }

        private void LogJobProgress(IBackgroundCopyJob job)
        {
            try
            {
                job.GetProgress(out var progress);
                // The check guards the division and skips totals still reported as zero;
                // 25,000,000 of 100,000,000 bytes logs 25.0%.
                if (progress.BytesTotal > 0)
                {
                    var percentComplete = ((double)progress.BytesTransferred / progress.BytesTotal) * 100;
                    logger.LogDebug(
                        "BITS progress: {Transferred}/{Total} bytes ({Percent:F1}%)",
                        progress.BytesTransferred,
                        progress.BytesTotal,
                        percentComplete);
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Error getting job progress");
            }
        }

        /// <summary>
        /// Errors are logged and swallowed so this can be called from any path, but a failure
        /// deleting the ID also skips deleting the start time.
        /// </summary>
        private void CleanupRegistry()
        {
            try
            {
                registryHelper.DeleteRegistryKey("SOFTWARE\\LANVAREN\\Updates", "BITSJob");
                logger.LogDebug("Deleted registry key: {Key}", "BITSJob");
                registryHelper.DeleteRegistryKey("SOFTWARE\\LANVAREN\\Updates", "BITSJobStartTime");
                logger.LogDebug("Deleted registry key: {Key}", "BITSJobStartTime");
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Error cleaning up registry");
            }
        }
    }
}
