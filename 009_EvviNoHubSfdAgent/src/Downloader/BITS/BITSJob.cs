/*
 * Wraps one BITS background copy job for the deployment agent and drives it from creation to
 * completion. The constructor applies timeout, retry, proxy and priority settings from the traits.
 * Callers then add files and set the manifest, content source, logger and progress callback, and
 * await WaitForCompletionAsync. That method polls the job state on a fixed interval, reports
 * progress, and sends errors through GetError and HandleFileError. For a hard error on a remote
 * file, SetNextUrl moves the file to the manifest's next usable source URL. Every exit of the
 * polling loop records its outcome in ExStatus.Description. SetLogger and SetContentManifest must
 * be called before errors occur, or error handling returns EAbort.
 */
namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using Deployment;
    using Deployment.Cache;
    using SfdAgent.Common;
    using SfdAgent.Common.Security;
    using Diagnostics;
    using Schemas;
    using static BITSReference1_5.BG_JOB_PRIORITY;
    using static BITSReference1_5.BG_JOB_STATE;
    using static BITSReference1_5.BG_JOB_PROXY_USAGE;
    using static BITSReference1_5.BG_ERROR_CONTEXT;
    using static BITSReference5_0.BG_JOB_PRIORITY;
    using static EvviNo.Hub.HubApi.Apps.SourceType;

    /// <summary>
    /// Enumerating an instance yields the job's files through GetEnumerator.
    /// GetBranchCacheStatisticsForJob relies on this to walk the files.
    /// </summary>
    public class BitsJob : IEnumerable<BITSReference1_5.IBackgroundCopyFile>, IBitsJob
    {
        /// <summary>
        /// These result codes pass between HandleFileError and the polling loop. The loop compares
        /// against them to decide whether to keep polling, stop with the job's error, or fail
        /// outright.
        /// </summary>
        private const uint EFail = 0x80004005;

        private const uint EAbort = 0x80004004;

        private const uint EPending = 0x8000000A;

        /// <summary>
        /// HandleFileError returns this after suspending the job on a network disconnect. The
        /// polling loop then breaks and returns 1 instead of waiting for recovery.
        /// </summary>
        private const uint JobDelayed = 1;

        /// <summary>
        /// The value is above int.MaxValue, so it needs unchecked to fit an int. GetError reports
        /// the job error as an int, and this is compared against it directly.
        /// </summary>
        private const int BgENetworkDisconnected = unchecked((int)0x80200010);

        /// <summary>
        /// Set once in the constructor and never replaced. The null checks in the public methods
        /// guard only against that original assignment.
        /// </summary>
        private readonly BITSReference1_5.IBackgroundCopyJob job;

        /// <summary>
        /// Supplies the CMID reported with progress and the source list used to pick a fallback
        /// URL. While it is null, HandleFileError aborts on any error.
        /// </summary>
        private ContentManifest contentManifest;

        /// <summary>
        /// The source currently reported with progress. SetNextUrl replaces it when the file
        /// switches to another URL.
        /// </summary>
        private ContentManifestContentSource contentManifestContentSource;

        private IDownloadProgress downloadProgressCallback;

        /// <summary>
        /// Flags accumulate by bitwise OR in UpdateJobDownloadSourceTypes and are never cleared.
        /// </summary>
        private DownloadSourceTypes downloadSourceTypes;

        /// <summary>
        /// Filled by GetId in the constructor; JobId formats it as a string.
        /// </summary>
        private readonly BITSReference1_5.GUID jobId;

        private IDeploymentLogger logger;

        /// <summary>
        /// SetNextUrl uses this to find the manifest's cache directory, which it strips from each
        /// file's local path.
        /// </summary>
        private readonly ICacheUtility deploymentCacheUtility;

        /// <summary>
        /// Description is overwritten on each exit from WaitForCompletionAsync, so after the await
        /// it describes the latest outcome.
        /// </summary>
        public ExExecStatus ExStatus { get; set; } = new ExExecStatus();

        /// <summary>
        /// The job is configured fully here, so a failing COM call aborts construction. The
        /// exception is logged and rethrown rather than leaving a half-configured wrapper.
        /// </summary>
        public BitsJob(
            IBitsTraits traits,
            BITSReference1_5.IBackgroundCopyJob job,
            ICacheUtility deploymentCacheUtility)
        {
            this.deploymentCacheUtility = deploymentCacheUtility;

            if (job == null)
            {
                Logger.TraceSource.Error("ArgumentNull job");

                throw new ArgumentNullException(nameof(job));
            }

            // A null traits argument falls back to the shared default traits, so later reads of
            // Traits never see null.
            this.Traits = traits ?? BitsTraits.Traits;

            try
            {
                this.job = job;
                this.job.GetId(out this.jobId);
                this.job.SetNoProgressTimeout(this.Traits.NoProgressTimeout);
                this.job.SetMinimumRetryDelay(this.Traits.MinimumRetryDelay);

                BITSReference1_5.BG_JOB_PROXY_USAGE proxyUsage;
                string proxyServerList;
                string proxyBypassList;
                proxyUsage = this.Traits.GetProxySettings(out proxyServerList, out proxyBypassList);
                this.job.SetProxySettings(proxyUsage, proxyServerList, proxyBypassList);

                this.job.SetPriority(this.Traits.Priority);

                // HTTP-GET-only mode needs the BITS 5.0 job interface. Before enabling dynamic
                // content, the job is raised to foreground priority, which overrides any other
                // traits priority. Without that interface the code only logs, and the job keeps
                // the traits priority with no dynamic-content setting.
                if (this.Traits.IsHttpGetOnly)
                {
                    if (this.job is BITSReference5_0.IBackgroundCopyJob5 job5)
                    {
                        BITSReference5_0.BITS_JOB_PROPERTY_VALUE value = new BITSReference5_0.BITS_JOB_PROPERTY_VALUE { Enable = 1 };

                        if (this.Traits.Priority != BITSReference1_5.BG_JOB_PRIORITY.BG_JOB_PRIORITY_FOREGROUND)
                        {
                            job5.SetPriority(BITSReference5_0.BG_JOB_PRIORITY.BG_JOB_PRIORITY_FOREGROUND);
                        }

                        job5.SetProperty(BITSReference5_0.BITS_JOB_PROPERTY_ID.BITS_JOB_PROPERTY_DYNAMIC_CONTENT, value);
                    }
                    else
                    {
                        Logger.TraceSource.Error("No such interface: IBackgroundCopyJob5");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                throw;
            }
        }

        public string JobId => GUIDConverter.ToGuid(this.jobId).AsString();

        private IBitsTraits Traits { get; }

        public void SetProgressCallback(IDownloadProgress progressCallback)
        {
            this.downloadProgressCallback = progressCallback;
        }

        public void SetLogger(IDeploymentLogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The immediate zero-byte report lets the progress callback learn the manifest's CMID and
        /// source before any transfer starts.
        /// </summary>
        public void SetContentManifest(ContentManifest contentManifest)
        {
            this.contentManifest = contentManifest;
            this.OnDownloadProgress(0, 0);
        }

        public void SetContentManifestContentSource(ContentManifestContentSource contentManifestContentSource)
        {
            this.contentManifestContentSource = contentManifestContentSource;
        }

        /// <summary>
        /// Runs the polling loop on the thread pool. It returns 0 when the transfer finished or the
        /// job was cancelled in BITS. It returns 1 on token cancellation or a network-delay exit,
        /// and EFail when the job cannot be resumed or inspected. Otherwise it returns the BITS
        /// error code, or the HResult of an unexpected exception.
        /// </summary>
        public async Task<uint> WaitForCompletionAsync(
            CancellationToken cancellationToken) => await Task.Run(
            async () =>
            {
                Logger.TraceSource.Information(
                    $"IsCancellationTokenNone: {cancellationToken == CancellationToken.None}");

                if (this.job == null)
                {
                    Logger.TraceSource.Error("_job == NULL");
                    this.ExStatus.Description = "Bits identified null job";
                    return EFail;
                }

                var timer = Stopwatch.StartNew();
                var wroteQueuedMsg = false;
                var wroteConnecting = false;
                var transientErrorExit = false;

                try
                {
                    // A failed first resume only warns. If the job stays suspended, the loop's
                    // suspended branch retries, and a second failure there is fatal.
                    if (!this.Resume())
                    {
                        Logger.TraceSource.Warning("Resume Failed.");
                        
                        // attempt to resume early, then go into while loop
                    }

                    // Starting from 0% at DateTime.MinValue gives the progress throttle a
                    // baseline, so the first transferring pass can log.
                    var lastLogged = (percent: 0, time: DateTime.MinValue);

                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // The state is read once per pass, and each branch below handles exactly
                        // one state before the delay.
                        this.job.GetState(out var state);

                        if (state == BG_JOB_STATE_SUSPENDED)
                        {
                            if (!this.Resume())
                            {
                                Logger.TraceSource.Error("Resume Failed.");
                                this.ExStatus.Description = "Bits failed to resume";
                                return EFail;
                            }
                        }
                        else if (state == BG_JOB_STATE_TRANSIENT_ERROR)
                        {
                            Logger.TraceSource.Information($"[{timer.Elapsed.TotalMilliseconds}] BITS download has encountered a transient error: ");

                            // A failed GetError is fatal here. A successful call that finds no
                            // error object still continues, with a null error and code 0.
                            if (!this.GetError(
                                out var context,
                                out var errorCode,
                                out var errorDescription,
                                out var error))
                            {
                                Logger.TraceSource.Error(this.JobId + " - GetError failed.");
                                this.ExStatus.Description = "Bits encountered a transient error but failed to get detailed info";
                                return EFail;
                            }

                            // A false hardError sends this into the transient branch of
                            // HandleFileError. That branch may suspend the job, resume it, or
                            // abort.
                            var handleFileResult = this.HandleFileError(false, error);

                            if (handleFileResult == JobDelayed)
                            {
                                transientErrorExit = true;
                                Logger.TraceSource.Information("Transient error will be resolved later.  Exiting function.");
                                this.ExStatus.Description = "Bits encountered a transient error which needs to be resolved later";
                                break;
                            }

                            // EPending means HandleFileError could not read the error. The loop
                            // only logs and re-reads the state on the next pass.
                            if (handleFileResult == EPending)
                            {
                                Logger.TraceSource.Information("Transient error occurred, handler returned E_PENDING.");
                            }
                            else if (handleFileResult == EAbort)
                            {
                                Logger.TraceSource.Information("Transient error has not been resolved.  Aborting.");
                                this.ExStatus.Description = "Bits encountered a transient error which has not been resolved";
                                // The int error code is cast bit for bit, so a negative HRESULT
                                // comes back as its unsigned pattern, for example -2145386480
                                // becomes 0x80200010.
                                return (uint)errorCode;
                            }
                            else if (handleFileResult == 0)
                            {
                                Logger.TraceSource.Information("HandleFileError has handled the transient error.  Resuming operation.");
                                wroteQueuedMsg = false;
                                wroteConnecting = false;
                                this.Resume();
                            }
                        }
                        else if (state == BG_JOB_STATE_ERROR)
                        {
                            Logger.TraceSource.Information($"[{timer.Elapsed.TotalMilliseconds}] BITS download has encountered an error: ");

                            if (!this.GetError(
                                out var context,
                                out var errorCode,
                                out var errorDescription,
                                out var error))
                            {
                                Logger.TraceSource.Error(this.JobId + " - GetError failed.");
                                this.ExStatus.Description = "Bits download encountered an error but failed to get detailed info";
                                return EFail;
                            }

                            // For a hard error only a result of 0 continues. EAbort or EPending
                            // both end the wait with the job's own error code.
                            var handleFileResult = this.HandleFileError(
                                              true,
                                              error);

                            if (handleFileResult == 0)
                            {
                                Logger.TraceSource.Information("HandleFileError has handled the error.  Resuming operation.");
                                wroteQueuedMsg = false;
                                wroteConnecting = false;
                                this.Resume();
                            }
                            else
                            {
                                this.ExStatus.Description = $"Bits download encountered an error {(uint)errorCode}";
                                return (uint)errorCode;
                            }
                        }
                        else if (state == BG_JOB_STATE_TRANSFERRED)
                        {
                            // Complete hands the files over from BITS. Its failure only warns, and
                            // the method still reports success.
                            if (!this.Complete())
                            {
                                Logger.TraceSource.Warning(this.JobId + " - Complete failed.");
                            }

                            Logger.TraceSource.Information($"[{timer.Elapsed.TotalMilliseconds}] Download job completed.");
                            this.ExStatus.Description = "Bits download job completed";
                            break;
                        }
                        else if (state == BG_JOB_STATE_QUEUED)
                        {
                            // Each flag limits the phase message to one log line per phase,
                            // however many polls the job spends there.
                            if (!wroteQueuedMsg)
                            {
                                Logger.TraceSource.Information($"[{timer.Elapsed.TotalMilliseconds}] Download job queued.");
                            }

                            wroteQueuedMsg = true;
                        }
                        else if (state == BG_JOB_STATE_CONNECTING)
                        {
                            if (!wroteConnecting)
                            {
                                Logger.TraceSource.Information($"[{timer.Elapsed.TotalMilliseconds}] Download job connecting.");
                            }

                            wroteConnecting = true;
                        }
                        else if (state == BG_JOB_STATE_TRANSFERRING)
                        {
                            this.job.GetProgress(out var progress);

                            // The percentage is computed in double before truncation. For example,
                            // 50 of 200 bytes gives 0.25 * 100 = 25.
                            var newPercentage = (int)((double)progress.BytesTransferred / progress.BytesTotal * 100);

                            // Logging is throttled by the shared helper against the last logged
                            // percentage and time. The callback below runs on every pass.
                            if (DownloadProgressUtils.IsDownloadProgressReportNeeded(newPercentage, lastLogged))
                            {
                                Logger.TraceSource.Information($"[{timer.Elapsed.TotalMilliseconds}] Download progress - {newPercentage}% - {progress.BytesTransferred} of {progress.BytesTotal} bytes");

                                lastLogged = (newPercentage, time: DateTime.Now);
                            }

                            this.OnDownloadProgress(progress.BytesTransferred, progress.BytesTotal);
                        }
                        else if (state == BG_JOB_STATE_CANCELLED)
                        {
                            Logger.TraceSource.Information($"[{timer.Elapsed.TotalMilliseconds}] Download job cancelled.");
                            this.job.GetState(out state);

                            if (state != BG_JOB_STATE_CANCELLED)
                            {
                                this.Cancel();
                            }
                            this.ExStatus.Description = "Bits download job cancelled";
                            return 0u;
                        }

                        // A cancellation during the wait makes Task.Delay throw
                        // OperationCanceledException. The handler below turns that into result
                        // code 1.
                        await Task.Delay(
                                      this.Traits.PollInterval,
                                      cancellationToken)
                                  .SuppressContextFlow();
                    }

                    // The loop exits without returning when the token is cancelled before a pass,
                    // on the network-delay break, or on the transferred break. Only the last of
                    // these reaches the final return of 0.
                    if (cancellationToken.IsCancellationRequested |
                        transientErrorExit)
                    {
                        this.ExStatus.Description = "Bits identified cancellation request or transient error";

                        const uint operationAbortedCode = 1;
                        return operationAbortedCode;
                    }

                    return 0u;
                }
                catch (OperationCanceledException)
                {
                    Logger.TraceSource.Information(this.JobId + " - Download cancelled via cancellation token.");

                    this.ExStatus.Description = "Bits identified cancellation request";

                    const uint operationAbortedCode = 1;
                    return operationAbortedCode;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    this.ExStatus.Description = "Bits raised exception " + ex.Message;
                    return (uint)ex.HResult;
                }
            }).ConfigureAwait(false);

        /// <summary>
        /// Cancel, Resume, Complete and Suspend follow one pattern: they call the COM job method
        /// and turn any exception into a logged false, so callers never see the exception.
        /// </summary>
        public bool Cancel()
        {
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            try
            {
                this.job.Cancel();
                return true;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error($"{this.JobId} - {exception}");
                return false;
            }
        }


        public bool Resume()
        {
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            try
            {
                this.job.Resume();
                return true;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error($"{this.JobId} - {exception}");
                return false;
            }
        }


        public bool Complete()
        {
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            try
            {
                this.job.Complete();
                return true;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error($"{this.JobId} - {exception}");
                return false;
            }
        }


        /// <summary>
        /// HandleFileError suspends the job here on a network disconnect, and the job is left
        /// suspended when WaitForCompletionAsync returns.
        /// </summary>
        public bool Suspend()
        {
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            try
            {
                this.job.Suspend();
                return true;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error($"{this.JobId} - {exception}");
                return false;
            }
        }


        /// <summary>
        /// Parsing ignores case and ORs the result into the accumulated flags. Repeating a type
        /// leaves the value unchanged. An empty or unrecognised type is rejected without changing
        /// the flags.
        /// </summary>
        public bool UpdateJobDownloadSourceTypes(string sourceType)
        {
            if (string.IsNullOrEmpty(sourceType))
            {
                Logger.TraceSource.Error("Invalid Arg. sourceType: " + sourceType);
                return false;
            }

            if (!Enum.TryParse(sourceType, true, out DownloadSourceTypes sourceTypes))
            {
                Logger.TraceSource.Error("Error: unrecognized download source type: " + sourceType +
                                               ", for the BITS job " + this.JobId + ".");
                return false;
            }

            this.downloadSourceTypes = this.downloadSourceTypes | sourceTypes;
            Logger.TraceSource.Information(
                "Updated download source types with: " + sourceType + ", for the BITS job " + this.JobId + ".");
            return true;
        }


        /// <summary>
        /// The remote URL and local name go to BITS unchanged. Any COM rejection, such as an
        /// invalid name, becomes false.
        /// </summary>
        public bool AddFile(string remoteUrl, string localName)
        {
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            try
            {
                this.job.AddFile(remoteUrl, localName);
                return true;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error($"{this.JobId} - {exception}");
                return false;
            }
        }

        /// <summary>
        /// Only raises priority, never lowers it. The threshold is 209,715,200 bytes: a 300 MB
        /// download is set to HIGH, while 200 MB or less returns true and leaves the priority
        /// alone.
        /// </summary>
        public bool UpdateJobPriority(long downloadSize)
        {
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            if (downloadSize > 200 * 1024 * 1024) //200 * 1024 * 1024  = 200 MB
            {
                try
                {
                    // The current priority is read first, so a job already at HIGH is not set
                    // again.
                    this.job.GetPriority(out var jobPriority);
                    if (jobPriority == BITSReference1_5.BG_JOB_PRIORITY.BG_JOB_PRIORITY_HIGH)
                    {
                        Logger.TraceSource.Information(
                            "BITS job priority is already set to high.");
                        return true;
                    }

                    this.job.SetPriority(BITSReference1_5.BG_JOB_PRIORITY.BG_JOB_PRIORITY_HIGH);
                    Logger.TraceSource.Information(
                        "BITS job priority successfully set to high.");
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Sums BranchCache statistics over all files. A file without the BITS 4.0 interface, or
        /// one whose stat calls throw, is logged and adds nothing, but the other files are still
        /// summed.
        /// </summary>
        public bool GetBranchCacheStatisticsForJob(out long bytesFromCache, out long bytesFromServer, out bool downloadedFromPeer,
            out int filesWithInvalidStats)
        {
            bytesFromCache = 0;
            bytesFromServer = 0;
            downloadedFromPeer = false;
            filesWithInvalidStats = 0;

            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            try
            {
                // The expected count comes from a separate EnumFiles call. Comparing it with the
                // files actually yielded shows how many the enumerator skipped.
                var expectedFileCount = this.GetCount();
                var gottenFileCount = 0;
                foreach (var bitsFile in this)
                {
                    // The counter goes up before the interface check, so a file skipped for the
                    // interface still counts as gotten.
                    gottenFileCount++;

                    var bitsFileEx = bitsFile as BITSReference4_0.IBackgroundCopyFile4;
                    if (bitsFileEx == null)
                    {
                        Logger.TraceSource.Error(this.JobId +
                                               " - BITS file: failed to initialize IBackgroundCopyFile4");
                        continue;
                    }

                    try
                    {
                        bitsFileEx.IsDownloadedFromPeer(out var downloadedFromPeerTemp);

                        Logger.TraceSource.Information(this.JobId +
                                                     " - BITS file: downloaded from peer = " +
                                                     (downloadedFromPeerTemp > 0 ? "true" : "false"));

                        bitsFileEx.GetPeerDownloadStats(out var bytesFromServerTemp, out var bytesFromCacheTemp);

                        Logger.TraceSource.Information($"{this.JobId} - BITS file: bytes downloaded from cache = {bytesFromCacheTemp}");
                        Logger.TraceSource.Information($"{this.JobId} - BITS file: bytes downloaded from server = {bytesFromServerTemp}");

                        bytesFromCache += (long)bytesFromCacheTemp;
                        bytesFromServer += (long)bytesFromServerTemp;

                        // The flag only moves from false to true, so one peer-served file marks
                        // the whole job.
                        if (downloadedFromPeerTemp > 0 && !downloadedFromPeer)
                        {
                            downloadedFromPeer = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceSource.Error(ex);
                    }
                }

                // GetCount returns 0 both for an empty job and on failure. The guard keeps
                // filesWithInvalidStats at 0 in that case. For example, 3 expected and 2 yielded
                // gives 1.
                if (expectedFileCount > 0)
                {
                    filesWithInvalidStats = expectedFileCount - gottenFileCount;
                }

                return true;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error(exception);
                return false;
            }

        }

        /// <summary>
        /// Returns the download source types accumulated for this BITS job.
        /// </summary>
        public DownloadSourceTypes GetJobDownloadSourceTypes()
        {
            return this.downloadSourceTypes;
        }

        /// <summary>
        /// Returns 0 when the job is null, when enumeration fails, or when a COM call throws.
        /// Callers cannot tell these cases apart from an empty job.
        /// </summary>
        public int GetCount()
        {
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return 0;
            }

            try
            {
                this.job.EnumFiles(out var enumerator);

                if (enumerator == null)
                {
                    Logger.TraceSource.Error(this.JobId + " - EnumFiles failed.");
                    return 0;
                }

                enumerator.GetCount(out var count);

                Logger.TraceSource.Verbose($"{this.JobId} - count: {count}");

                return (int)count;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error(exception);
                return 0;
            }
        }

        /// <summary>
        /// If the CMID does not parse, TryParse leaves Guid.Empty, and the callback is still
        /// invoked with it. The source type parses without regard to case and falls back to
        /// Unknown.
        /// </summary>
        private void OnDownloadProgress(ulong bytesTransferred, ulong bytesTotal)
        {
            var ok = Guid.TryParse(
                this.contentManifest?.Identity?.Id,
                out var cmid);

            if (!ok)
            {
                Logger.TraceSource.Error(this.JobId + " - Unable to et CMID!");
            }

            try
            {
                this.downloadProgressCallback?.OnDownloadProgress(
                    cmid,
                    bytesTransferred,
                    bytesTotal,
                    Enum.TryParse(this.contentManifestContentSource?.Type, true, out EvviNo.Hub.HubApi.Apps.SourceType source) ?
                        source : EvviNo.Hub.HubApi.Apps.SourceType.Unknown,
                    this.contentManifestContentSource?.Value);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the files of this download job.
        /// </summary>
        /// <returns>
        /// <see cref="IEnumerator{T}"/> containing the job's files.
        /// </returns>
        public IEnumerator<BITSReference1_5.IBackgroundCopyFile> GetEnumerator()
        {
            // As an iterator, this body runs lazily, so nothing is logged or enumerated until the
            // first MoveNext.
            Logger.TraceSource.Information(this.JobId ?? "");

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                yield break;
            }

            this.job.EnumFiles(out var enumerator);

            if (enumerator == null)
            {
                Logger.TraceSource.Error(this.JobId + " - EnumFiles failed.");
                yield break;
            }

            enumerator.GetCount(out var count);

            Logger.TraceSource.Verbose($"{this.JobId} - count: {count}");

            // The code asks BITS for one file per Next call, and fetchCount receives how many were
            // returned. A null file is skipped, so fewer files than count may be yielded.
            var fetchCount = 1u;

            for (var i = 0; i < count; i++)
            {
                enumerator.Next(1, out var file, ref fetchCount);

                if (file != null)
                {
                    yield return file;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// All outputs get defaults first, so callers can read them even on failure. The method
        /// returns true even when the job has no error object, leaving code 0 and a null message.
        /// </summary>
        private bool GetError(
            out BITSReference1_5.BG_ERROR_CONTEXT context,
            out int jobError,
            out string errMsg,
            out BITSReference1_5.IBackgroundCopyError error)
        {
            context = BITSReference1_5.BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_NONE;
            jobError = 0;
            errMsg = null;
            error = null;

            if (this.job == null)
            {
                Logger.TraceSource.Error(this.JobId + " - _job == NULL");
                return false;
            }

            try
            
            {
                this.job.GetError(out error);

                if (error != null)
                {
                    // The description is requested with a language id of 0.
                    const uint lang = 0;
                    error.GetErrorDescription(
                                    lang,
                                    out errMsg);
                    error.GetError(
                        out context,
                        out jobError);

                    // The error code is logged in hex alongside the description, so the code
                    // written to the log matches the HRESULT form.
                    Logger.TraceSource.Error($"{this.JobId} - 0x{jobError:X} - {errMsg}");
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns 0 when the error is handled, JobDelayed after a network suspend, EPending if the
        /// error cannot be read, and EAbort otherwise. The error is fetched again here. The passed
        /// error object is used only to find the failing file on a hard error.
        /// </summary>
        private uint HandleFileError(
            bool hardError,
            BITSReference1_5.IBackgroundCopyError error)
        {
            const uint jobHandled = 0;
            const uint jobDelayed = JobDelayed;

            var result = jobHandled;

            // This fresh read supplies the context and code that pick the branch below.
            if (!this.GetError(out var context, out var hr, out var errMsg, out var biError))
            {
                return EPending;
            }

            if (this.logger == null)
            {
                Logger.TraceSource.Error(
                "NULL IPluginLogger object. A valid IPluginLogger object must be specified.");
                return EAbort;
            }

            if (this.contentManifest == null)
            {
                Logger.TraceSource.Error(
                "NULL IContentManifest object. A valid IContentManifest object must be specified.");
                return EAbort;
            }

            if (hardError)
            {
                const int LogLevelInfo = 0;

                this.logger.Log(
                    LogLevelInfo,
                    "BITS download has encountered an error: ");
                this.logger.Log(
                    LogLevelInfo,
                    errMsg);

                bool nextTry = false;

                // Only a remote-file error can fall back to another URL. Every other hard-error
                // context ends in EAbort.
                if (context == BITSReference1_5.BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE)
                {
                    error.GetFile(out var bitsFile);

                    if (bitsFile is BITSReference4_0.IBackgroundCopyFile2 bitsFile2 &&
                        SetNextUrl(
                            this,
                            this.contentManifest,
                            bitsFile2,
                            this.logger))
                    {
                        // The fallback counts as successful only if the job resumes after the
                        // remote name is changed.
                        nextTry = this.Resume();
                    }
                }

                if (!nextTry)
                {
                    result = EAbort;
                }
            }
            else
            {
                const int LogLevelInfo = 0;

                this.logger.Log(
                    LogLevelInfo,
                    "BITS download has encountered a transient error: ");
                this.logger.Log(
                    LogLevelInfo,
                    errMsg);

                // On a network disconnect the job is suspended instead of retried, and the caller
                // stops polling with JobDelayed.
                if (hr == BgENetworkDisconnected)
                {
                    this.logger.Log(
                        LogLevelInfo,
                        "Network disconnect detected. Suspending.");
                    result = jobDelayed;
                    this.Suspend();
                    return result;
                }

                // Any other transient error is handled by resuming the job. Only a failed resume
                // turns it into EAbort.
                this.logger.Log(
                    LogLevelInfo,
                    $"error code: 0x{hr:X}, context: {context}. Resuming job to retry after unknown transient error.");

                if (!this.Resume())
                {
                    Logger.TraceSource.Error(
                    this.JobId + " - Resume job from transient error failed.");
                    result = EAbort;
                }
            }

            return result;
        }

        /// <summary>
        /// In the only call, job is this instance. The file's local path is mapped back to a
        /// manifest content entry by removing the cache directory prefix. Sources are considered
        /// only after the file's current URL in that entry's list, and the first FTP- and P2P-free
        /// candidate that is set wins.
        /// </summary>
        private bool SetNextUrl(
            BitsJob job,
            ContentManifest contentManifest,
            BITSReference4_0.IBackgroundCopyFile2 file,
            IDeploymentLogger logger)
        {
            if (job == null || contentManifest == null || file == null || logger == null)
            {
                Logger.TraceSource.Error(
                $"ArgumentNull. {nameof(job)}:{job}, " +
                $"{nameof(contentManifest)}:{contentManifest}, " +
                $"{nameof(file)}:{file}, {nameof(logger)}:{logger}");
                return false;
            }

            var ok = Guid.TryParse(contentManifest.Identity?.Id, out var cmid);

            if (!ok)
            {
                Logger.TraceSource.Error("Guid Parse Failed " + contentManifest.Identity?.Id);
                return false;
            }

            // The cache directory is looked up by the manifest's CMID, so local paths must sit
            // under that manifest's cache.
            if (!this.deploymentCacheUtility.GetCache(cmid, out var cacheDir))
            {
                Logger.TraceSource.Error($"GetCache ({cmid}) failed.");
                return false;
            }

            try
            {
                file.GetLocalName(out var localPath);

                if (string.IsNullOrEmpty(localPath))
                {
                    Logger.TraceSource.Error("GetLocalName failed.");
                    return false;
                }

                file.GetRemoteName(out var remotePath);

                if (string.IsNullOrEmpty(remotePath))
                {
                    Logger.TraceSource.Error("GetRemoteName failed.");
                    return false;
                }

                // The length check keeps Substring in range and rules out an empty relative name.
                // For example, a cache dir of C:\c\X and a path of C:\c\X\pkg\a.bin give pkg\a.bin
                // after trimming.
                if (localPath.Length <= cacheDir.Length)
                {
                    Logger.TraceSource.Error("Invalid local file path. " + localPath + ". cacheDir: " + cacheDir);
                    return false;
                }

                var localName = localPath.Substring(cacheDir.Length).Trim(Path.DirectorySeparatorChar);

                // Local names are compared case-sensitively and ordinally, so the manifest must
                // use the exact spelling BITS reports.
                var foundContent = contentManifest.Contents?.FirstOrDefault(c => string.Equals(c.LocalName, localName));
                if (foundContent == null)
                {
                    Logger.TraceSource.Error("No content with local name " + localName);
                    return false;
                }

                var foundOriginal = false;
                // With sources in the order A (current), B (FTP), C (P2P), D, the loop skips A, B
                // and C and tries D. If the current URL is not in the list, no source is tried and
                // the method returns false.
                foreach (var source in foundContent.Source)
                {
                    if (ContentManifestUtils.IsFtpUrl(source.Value))
                        continue;

                    if (string.Equals(remotePath, source.Value))
                    {
                        foundOriginal = true;
                        continue;
                    }

                    if (!foundOriginal)
                        continue;

                    if (source.Type == DownloadSourceTypes.P2P.ToString())
                        continue;

                    logger.Log(
                        0,
                        "Trying next remote, Source Type: " + source.Type + ", URL: " +
                        UrlSanitizer.GetDomainName(source.Value));

                    try
                    {
                        // The reported source and the progress reset come before SetRemoteName. If
                        // that call throws an ArgumentException, the loop goes on to try the next
                        // candidate.
                        this.SetContentManifestContentSource(source);

                        this.OnDownloadProgress(0, 0);

                        file.SetRemoteName(source.Value);

                        // The new source's type is added to the job's accumulated source flags
                        // once the file points at it.
                        job.UpdateJobDownloadSourceTypes(source.Type);

                        return true;
                    }
                    catch (ArgumentException ex)
                    {
                        Logger.TraceSource.Error(source.Type + ": " + UrlSanitizer.GetDomainName(source.Value) + " " +
                                               UrlSanitizer.FormatExceptionForLogging(ex));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(UrlSanitizer.FormatExceptionForLogging(ex));
            }

            return false;
        }
    }
}
