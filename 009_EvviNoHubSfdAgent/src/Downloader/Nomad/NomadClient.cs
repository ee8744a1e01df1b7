/*
 * Wraps one session with the Nomad branch service COM object. Connect creates the object and opens
 * a session whose events go to the shared NomadServiceEventHandler. QueueJob starts one
 * file-download job per content id and saves its job id in the state record.
 * WaitForCompletionAsync hands the session to the event handler, which polls progress under a
 * one-hour limit. QueueJob, CancelJob and waiting rely on the session id and COM object that
 * Connect stores, so Connect must succeed first. Disconnect, a ServiceQuitting notification and
 * disposal each clear the session and release the COM object, so a later Connect starts fresh.
 */
using NomadReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Downloader.Nomad
{
    public class NomadClient : INomadClient, IDisposable
    {
        /// <summary>
        /// Event mask passed to the service's Connect call; it selects which events reach the event
        /// handler.
        /// </summary>
        private const long AllEventsMask = 281474976710655L;

        /// <summary>
        /// Serves as the job timeout given to QueueFileListJob2 and, multiplied by 1000, as the
        /// wait limit in WaitForCompletionAsync: 3600 * 1000 = 3,600,000 ms, which is one hour.
        /// </summary>
        private const uint TIMEOUT = 3600;

        private readonly NomadServiceEventHandler eventHandler;

        private INomadBranchService3? nomadBranchService3;

        /// <summary>
        /// Session id returned by the service, where 0 means no session. Because this is a uint,
        /// each &lt;= 0 check matches only 0.
        /// </summary>
        private uint sessionId;

        private bool disposed = false;

        public NomadClient(NomadServiceEventHandler eventHandler)
        {
            this.eventHandler = eventHandler;
            // When the service quits, the session is dropped and the COM object released, so the
            // next Connect (or IsActive) builds a new object and session instead of reusing a dead
            // one.
            this.eventHandler.ServiceQuitting += delegate
            {
                sessionId = 0;
                ReleaseNomadServiceObject();
            };
        }

        ~NomadClient()
        {
            Dispose(false);
        }

        public bool QueueJob(string contentId, string fileName, string sha256, long fileSize, string cacheFolder, IEnumerable<string> cdnUrls, IStateRecord cmRecord)
        {
            if (disposed)
            {
                Logger.TraceSource.Error("ObjectDisposed.");
                return false;
            }

            if (sessionId <= 0)
            {
                Logger.TraceSource.Error("Not in session.");
                return false;
            }

            if (cmRecord == null)
            {
                Logger.TraceSource.Error($"{nameof(cmRecord)} is null.");
                return false;
            }

            try
            {
                // A stored job id means an earlier job for this content has not yet reported
                // completion or error, because the event handler deletes the entry on either
                // event.
                if (cmRecord.GetValue(GetJobIdRegistryName(contentId), out Guid jobId))
                {
                    nomadBranchService3!.IsJobRunning(sessionId, jobId, out var result);

                    // A result of 1 means the earlier job is still running, so it is kept and
                    // nothing new is queued. Any other result cancels the stale job before a new
                    // one replaces it.
                    if (result == 1)
                    {
                        Logger.TraceSource.Information($"Job for content {contentId} already running. {jobId}");
                        return true;
                    }

                    nomadBranchService3!.CancelJob(sessionId, ref jobId);
                }

                Logger.TraceSource.Information($"Creating new job for content {contentId}");

                var fileList = new FileInfo
                {
                    filePath = fileName,
                    fileSize = fileSize,
                    fileHash = sha256
                };

                ushort fileType = 1; // AOD_ADV_BTSTRP_FILE
                ushort jobStatus = 0; // NOTIFY ON SUCCESS
                var filesCount = 1;

                // cdnUrls is enumerated twice, once for the array and once for the count. The
                // single-file list must match filesCount. jobId is overwritten with the new job's
                // id.
                nomadBranchService3!.QueueFileListJob2(sessionId, contentId, fileType, cdnUrls.ToArray(), cdnUrls.Count(), new[] { fileList }, filesCount, cacheFolder, jobStatus, TIMEOUT, JOB_PRIORITY.JOB_PRIORITY_NORMAL, string.Empty, "--UseUrlAsIs", out jobId);

                Logger.TraceSource.Verbose($"New Job queued for content. ContentId:{contentId}, JobId:{jobId}");

                // The id is saved under the upper-cased key so a later call can find the running
                // job and the event handler can delete it. If saving fails, the job is still
                // queued but false is returned.
                if (!cmRecord.SetValue(GetJobIdRegistryName(contentId), jobId))
                {
                    Logger.TraceSource.Error($"SetJobId failed for content: {contentId}, JobId: {jobId}");
                    return false;
                }

                return true;
            }
            catch (COMException e)
            {
                Logger.TraceSource.Error($"QueueFileListJob2 HResult: 0x{e.HResult:X} {e}");
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        public bool CancelJob(string contentId)
        {
            if (nomadBranchService3 == null)
            {
                Logger.TraceSource.Error("Not in session.");
                return false;
            }

            try
            {
                nomadBranchService3.CancelJobsForContent(sessionId, contentId);
                Logger.TraceSource.Information($"CancelJobsForContent. SessionId:{sessionId}, ContentId:{contentId}");
                return true;
            }
            catch (COMException e)
            {
                Logger.TraceSource.Error($"CancelJobsForContent(SessionID:{sessionId}, ContentId:{contentId}) HResult: 0x{e.HResult:X} {e}");
                return false;
            }
        }

        public async Task<bool> WaitForCompletionAsync(Guid contentManifestId, IEnumerable<(string, string)> contents, IDownloadProgress downloadProgressCallback, IStateRecord? cmRecord, CancellationToken cancellationToken)
        {
            if (eventHandler == null)
            {
                return false;
            }

            try
            {
                var timeout = (int)TIMEOUT * 1000;

                using var timeoutTokenSource = new CancellationTokenSource();
                timeoutTokenSource.CancelAfter(timeout);

                // The linked token cancels when either the one-hour timer fires or the caller
                // cancels. The handler's polling loop then stops without throwing.
                using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutTokenSource.Token, cancellationToken);

                // The live session id and COM object are passed so the handler can poll
                // per-content progress. The result is true only if every content completed with no
                // error.
                if (!await eventHandler.WaitForCompletionAsync(contentManifestId, contents, downloadProgressCallback, sessionId, nomadBranchService3!, cmRecord!, linkedCts.Token).SuppressContextFlow())
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        public bool Connect()
        {
            try
            {
                if (disposed)
                {
                    Logger.TraceSource.Error("ObjectDisposed.");
                    return false;
                }

                // An existing live session is kept, so repeated calls are cheap. IsActive depends
                // on this.
                if (nomadBranchService3 != null && sessionId > 0)
                {
                    Logger.TraceSource.Information($"Already connected. SessionId: {sessionId}");
                    return true;
                }

                // Clears a leftover object from a half-open state, where the object exists but the
                // session is 0.
                ReleaseNomadServiceObject();

                nomadBranchService3 = new NomadBranchService3Class();

                // Registers the event handler as the sink, so this session's events arrive through
                // its OnEvent and OnServiceQuitting.
                nomadBranchService3.Connect(eventHandler, AllEventsMask, 0, out sessionId);

                if (sessionId <= 0)
                {
                    Logger.TraceSource.Error($"NomadBranchService Connect failed! SessionId: {sessionId}");
                    ReleaseNomadServiceObject();
                    return false;
                }

                Logger.TraceSource.Information($"Connected. SessionId: {sessionId}");
                return true;
            }
            catch (COMException e)
            {
                Logger.TraceSource.Error($"Connect HResult: 0x{e.HResult:X} {e}");
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        public bool Disconnect()
        {
            try
            {
                if (nomadBranchService3 != null && sessionId > 0)
                {
                    nomadBranchService3.Disconnect(sessionId);
                    Logger.TraceSource.Information($"Disconnected SessionId: {sessionId}");
                    return true;
                }
                else
                {
                    Logger.TraceSource.Warning($"Not in session. SessionId: {sessionId}");
                }
            }
            catch (COMException e)
            {
                Logger.TraceSource.Error($"Disconnect({sessionId}) HResult: 0x{e.HResult:X} {e}");
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"SessionId: {sessionId} {e}");
            }
            finally
            {
                // Runs whether or not Disconnect succeeded. The session is zeroed, the handler's
                // per-wait state is cleared and the COM object is released.
                sessionId = 0;
                eventHandler.Reset();
                ReleaseNomadServiceObject();
            }

            return false;
        }

        /// <summary>
        /// Reports active by connecting if needed, so it may open a new session as a side effect.
        /// </summary>
        public bool IsActive() => Connect();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Upper-casing makes ids that differ only in case share one key; for example, "abc" gives
        /// "NomadJobId(ABC)". OnEvent uses the same key to delete the entry.
        /// </summary>
        internal static string GetJobIdRegistryName(string contentId) => $"NomadJobId({contentId.ToUpper()})";

        /// <summary>
        /// The event handler is disposed only on an explicit Dispose. The COM object is released on
        /// both paths, and the disposed flag makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check if the instance has been disposed
            if (!disposed)
            {
                if (disposing)
                {
                    eventHandler?.Dispose();
                }

                ReleaseNomadServiceObject();

                disposed = true;
            }
        }

        private void ReleaseNomadServiceObject()
        {
            try
            {
                if (nomadBranchService3 != null)
                {
                    // Interlocked.Exchange takes the reference and nulls the field in one step, so
                    // the field never points at an object being released. Any exception is logged,
                    // not rethrown.
                    Marshal.FinalReleaseComObject(Interlocked.Exchange(ref nomadBranchService3, null));
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }
    }
}
