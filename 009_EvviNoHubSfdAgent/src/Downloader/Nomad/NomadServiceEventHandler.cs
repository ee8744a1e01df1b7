/*
 * Receives Nomad branch service events and tracks which contents in a set have finished. A polling
 * loop reports combined download progress until all contents are done, an error occurs or the wait
 * is cancelled. WaitForCompletionAsync stores the contents and state record in fields that OnEvent
 * reads on completion and error events, then runs the loop. Reset clears that state between
 * sessions. An error event, a COM failure while polling, or the service quitting before completion
 * sets Error, which ends the loop and makes the wait return false. Quit notifications are also
 * forwarded to ServiceQuitting subscribers.
 */
using NomadReference;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Downloader.Nomad
{
    public class NomadServiceEventHandler : INomadBranchServiceEvents, IDisposable
    {
        /// <summary>
        /// Key object that identifies the ServiceQuitting delegate inside the EventHandlerList.
        /// </summary>
        private static readonly object ServiceQuittingEvent = new object();

        private readonly EventHandlerList handlers;

        /// <summary>
        /// Holds upper-cased ids of contents that reported completion. Every access is locked,
        /// because OnEvent adds to it, Reset clears it and Completed reads it.
        /// </summary>
        private readonly List<string> completed;

        private IStateRecord? cmRecord;

        private IEnumerable<(string, string)>? contents;

        private bool disposed = false;

        public NomadServiceEventHandler()
        {
            handlers = new EventHandlerList();
            completed = new List<string>();
        }

        ~NomadServiceEventHandler()
        {
            Dispose(false);
        }

        public event ServiceQuittingEventHandler ServiceQuitting
        {
            add
            {
                handlers.AddHandler(ServiceQuittingEvent, value);
            }

            remove
            {
                handlers.RemoveHandler(ServiceQuittingEvent, value);
            }
        }

        public bool Error { get; private set; }

        /// <summary>
        /// True only when contents is set and each content id, upper-cased, has a completion entry.
        /// Null contents give false and an empty list gives true. For example, contents
        /// ("a",…),("B",…) with completed {"A"} stay false until "B" is added.
        /// </summary>
        public bool Completed { get { lock (completed) { return contents?.All(i => completed.Contains(i.Item1.ToUpper())) == true; } } }

        public void Reset()
        {
            contents = null;
            cmRecord = null;
            Error = false;
            lock (completed) { completed.Clear(); }
        }

        public async Task<bool> WaitForCompletionAsync(Guid contentManifestId, IEnumerable<(string, string)> contents, IDownloadProgress progressCallback, uint sessionId, INomadBranchService3 nomadBranchService, IStateRecord cmRecord, CancellationToken cancellationToken)
        {
            this.contents = contents;
            this.cmRecord = cmRecord;

            await RunProgressLoopAsync(nomadBranchService, sessionId, contentManifestId, progressCallback, cancellationToken).SuppressContextFlow();

            // The result reflects the state the loop left: no error and every content completed. A
            // cancelled or timed-out wait returns false unless all contents had already completed.
            return !Error && Completed;
        }

        public void OnServiceQuitting(SERVICE_QUIT_REASON reason)
        {
            Logger.TraceSource.Verbose($"Service Quitting: {reason}.");

            // Quitting after all contents completed does not count as an error.
            if (!Completed)
            {
                Error = true;
            }

            try
            {
                (handlers[ServiceQuittingEvent] as ServiceQuittingEventHandler)?.Invoke(reason);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        public void OnEvent(SERVICE_EVENT @event, string ContentID, ushort wPkgVersion, string EventText)
        {
            Logger.TraceSource.Verbose($"{@event}, ContentID:{ContentID}, wPkgVersion:{wPkgVersion}, EventText:{EventText}");

            switch (@event)
            {
                case SERVICE_EVENT.AOD_REPORT_TYPE_GLOBAL_CONTENT_CACHE_CLEANUP_LIGHT:
                case SERVICE_EVENT.AOD_REPORT_TYPE_GLOBAL_CONTENT_CACHE_CLEANUP_FULL:
                    return;

                case SERVICE_EVENT.AOD_EVENT_FILE_PACKAGE_COMPLETED:
                    // Deleting the stored job id makes a later QueueJob for this content queue a
                    // fresh job instead of checking the old one.
                    cmRecord?.DeleteValue(NomadClient.GetJobIdRegistryName(ContentID));
                    lock (completed) { completed.Add(ContentID.ToUpper()); }
                    return;

                case SERVICE_EVENT.AOD_EVENT_FILE_PACKAGE_ERROR:
                    cmRecord?.DeleteValue(NomadClient.GetJobIdRegistryName(ContentID));
                    // Setting Error stops the polling loop within one pass and makes
                    // WaitForCompletionAsync return false.
                    Error = true;
                    return;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        protected virtual void Dispose(bool disposing)
        {
            // Check if the instance has been disposed
            if (!disposed)
            {
                if (disposing)
                {
                    // Only the managed handler list is disposed, and only on an explicit Dispose.
                    handlers.Dispose();
                }

                disposed = true;
            }
        }

        private async Task RunProgressLoopAsync(INomadBranchService3? nomadBranchService, uint sessionId, Guid cmId, IDownloadProgress progressCallback, CancellationToken cancellationToken)
        {
            // When there is no service, an earlier error, no contents or no callback, nothing is
            // polled. The caller's result then rests only on Error and Completed as they stand.
            if (nomadBranchService == null || Error || (contents?.Count() ?? 0) <= 0 || progressCallback == null)
            {
                Logger.TraceSource.Error("RunProgressLoopAsync error.");
                return;
            }

            await Task.Run(async () =>
            {
                try
                {
                    // Polls about once a second on a pool thread. The loop exits on cancellation,
                    // on Error, or when Reset nulls contents. The delay ignores the token, so
                    // cancellation can take up to one second to be seen.
                    while (!cancellationToken.IsCancellationRequested && !Error && contents != null)
                    {
                        NotifyDownloadProgress(nomadBranchService, sessionId, cmId, progressCallback, cancellationToken);

                        // Checked after reporting, so the final progress is sent before the loop
                        // returns.
                        if (Completed)
                        {
                            Logger.TraceSource.Information("Contents download completed.");
                            return;
                        }

                        await Task.Delay(1000).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    Error = true;
                    Logger.TraceSource.Error(e);
                }

            }).ConfigureAwait(false);
        }

        private void NotifyDownloadProgress(INomadBranchService3 nomadBranchService, uint sessionId, Guid cmId, IDownloadProgress progressCallback, CancellationToken cancellationToken)
        {
            if (contents == null)
            {
                Logger.TraceSource.Error("NotifyDownloadProgress error: contents is null.");
                return;
            }

            var bytes = 0UL;
            var totalBytes = 0UL;
            var contentsCount = contents.Count();
            // Collects the SHA-256 values of the visited contents, comma-separated, e.g. "h1,h2"
            // for two. A content skipped for zero total bytes still adds its hash.
            var keyValues = string.Empty;

            for (int i = 0; i < contentsCount; i++)
            {
                if (cancellationToken.IsCancellationRequested || Error)
                {
                    break;
                }

                var (contentId, sha256) = contents.ElementAtOrDefault(i);

                if (i == 0)
                {
                    keyValues += sha256;

                }
                else
                {
                    keyValues += $",{sha256}";
                }

                if (contentId.IsNullOrEmpty())
                {
                    // An empty content id ends this pass without calling the progress callback.
                    return;
                }

                try
                {
#pragma warning disable IDE0059
                    nomadBranchService.PkgProgress(sessionId, contentId, out var pPrgNotif, out var pBytesComplete, out var pBytesTotal, out var pBytesCDN, out var pBytesPeer, out var pBytesSaved, out var pBytesUpload, out var pPercentComplete, out var pETAms, out var psCurrentPeerNumDirect, out var psCurrentPeerNumIndirect, out var psMaxPeerNumDirect, out var pMesgErrDetails);
#pragma warning restore IDE0059

                    // A zero total means the service has no size for this package yet, so the
                    // package adds nothing to this round's sums.
                    if (pBytesTotal == 0)
                    {
                        Logger.TraceSource.Warning($"PkgProgress sessionId:{sessionId}, contentId:{contentId}) Package request may not be started yet.");
                        continue;
                    }

                    // Both sums run across all contents and are passed to the callback as its
                    // second and third arguments.
                    bytes += pBytesTotal;
                    totalBytes += pBytesPeer;
                }
                catch (COMException e)
                {
                    Logger.TraceSource.Error($"PkgProgress(SessionId:{sessionId}, contentId:{contentId}) HResult: 0x{e.ErrorCode:X} {e}");
                    // A COM failure stops this pass and, through Error, the loop. Progress summed
                    // so far is still reported.
                    Error = true;
                    break;
                }
            }

            progressCallback.OnDownloadProgress(cmId, totalBytes, bytes, SourceType.P2PBc, keyValues);
        }
    }
}
