// Stand-in for the peer-cache download service's COM interop: the interfaces, types and the service
// class the SFD agent's Nomad downloader calls. It is not the service: a job downloads its file from
// the job's URLs with plain HTTP into the cache folder and reports progress and completion as events.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace NomadReference
{
    public enum JOB_PRIORITY
    {
        JOB_PRIORITY_NORMAL = 1,
    }

    public enum SERVICE_QUIT_REASON
    {
    }

    public enum SERVICE_EVENT
    {
        AOD_EVENT_FILE_PACKAGE_COMPLETED = 1,
        AOD_EVENT_FILE_PACKAGE_ERROR = 2,
        AOD_REPORT_TYPE_GLOBAL_CONTENT_CACHE_CLEANUP_LIGHT = 3,
        AOD_REPORT_TYPE_GLOBAL_CONTENT_CACHE_CLEANUP_FULL = 4,
    }

    public struct FileInfo
    {
        public string filePath;
        public long fileSize;
        public string fileHash;
    }

    public interface INomadBranchServiceEvents
    {
        void OnServiceQuitting(SERVICE_QUIT_REASON reason);

        void OnEvent(SERVICE_EVENT @event, string ContentID, ushort wPkgVersion, string EventText);
    }

    public interface INomadBranchService3
    {
        void Connect(INomadBranchServiceEvents events, long eventMask, int flags, out uint sessionId);

        void Disconnect(uint sessionId);

        void IsJobRunning(uint sessionId, Guid jobId, out int result);

        void CancelJob(uint sessionId, ref Guid jobId);

        void CancelJobsForContent(uint sessionId, string contentId);

        void QueueFileListJob2(uint sessionId, string contentId, ushort fileType, string[] urls, int urlCount, FileInfo[] files, int filesCount,
                               string cacheFolder, ushort jobStatus, uint timeoutSeconds, JOB_PRIORITY priority, string peerOptions, string options, out Guid jobId);

        void PkgProgress(uint sessionId, string contentId, out uint prgNotif, out ulong bytesComplete, out ulong bytesTotal, out ulong bytesCdn,
                         out ulong bytesPeer, out ulong bytesSaved, out ulong bytesUpload, out uint percentComplete, out uint etaMs,
                         out ushort currentPeerNumDirect, out ushort currentPeerNumIndirect, out ushort maxPeerNumDirect, out string mesgErrDetails);
    }

    public class NomadBranchService3Class : INomadBranchService3
    {
        private static int lastSessionId;

        private readonly ConcurrentDictionary<Guid, Job> jobs = new ConcurrentDictionary<Guid, Job>();
        private INomadBranchServiceEvents events;
        private uint session;

        public void Connect(INomadBranchServiceEvents events, long eventMask, int flags, out uint sessionId)
        {
            this.events = events;
            session = sessionId = (uint)Interlocked.Increment(ref lastSessionId);
        }

        public void Disconnect(uint sessionId)
        {
            foreach (var job in jobs.Values)
            {
                job.Cancellation.Cancel();
            }

            events = null;
        }

        public void IsJobRunning(uint sessionId, Guid jobId, out int result)
        {
            result = jobs.TryGetValue(jobId, out var job) && !job.Task.IsCompleted ? 1 : 0;
        }

        public void CancelJob(uint sessionId, ref Guid jobId)
        {
            if (jobs.TryRemove(jobId, out var job))
            {
                job.Cancellation.Cancel();
            }
        }

        public void CancelJobsForContent(uint sessionId, string contentId)
        {
            foreach (var pair in jobs)
            {
                if (string.Equals(pair.Value.ContentId, contentId, StringComparison.OrdinalIgnoreCase) && jobs.TryRemove(pair.Key, out var job))
                {
                    job.Cancellation.Cancel();
                }
            }
        }

        public void QueueFileListJob2(uint sessionId, string contentId, ushort fileType, string[] urls, int urlCount, FileInfo[] files, int filesCount,
                                      string cacheFolder, ushort jobStatus, uint timeoutSeconds, JOB_PRIORITY priority, string peerOptions, string options, out Guid jobId)
        {
            if (sessionId != session || urls == null || urlCount <= 0 || files == null || filesCount <= 0)
            {
                throw new ArgumentException("No session, URL or file for the job.");
            }

            var job = new Job { ContentId = contentId };
            foreach (var file in files)
            {
                job.BytesTotal += (ulong)Math.Max(0, file.fileSize);
            }

            job.Cancellation.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            // The job is listed before it runs: a quick download's completion event asks for its progress.
            jobId = Guid.NewGuid();
            jobs[jobId] = job;
            job.Task = Task.Run(() => Download(job, urls, urlCount, files, filesCount, cacheFolder));
        }

        public void PkgProgress(uint sessionId, string contentId, out uint prgNotif, out ulong bytesComplete, out ulong bytesTotal, out ulong bytesCdn,
                                out ulong bytesPeer, out ulong bytesSaved, out ulong bytesUpload, out uint percentComplete, out uint etaMs,
                                out ushort currentPeerNumDirect, out ushort currentPeerNumIndirect, out ushort maxPeerNumDirect, out string mesgErrDetails)
        {
            prgNotif = 0; bytesComplete = 0; bytesTotal = 0; bytesSaved = 0; bytesUpload = 0; etaMs = 0;
            currentPeerNumDirect = 0; currentPeerNumIndirect = 0; maxPeerNumDirect = 0; mesgErrDetails = string.Empty;
            foreach (var job in jobs.Values)
            {
                if (string.Equals(job.ContentId, contentId, StringComparison.OrdinalIgnoreCase))
                {
                    bytesComplete += (ulong)Interlocked.Read(ref job.BytesDone);
                    bytesTotal += job.BytesTotal;
                    mesgErrDetails = job.Error ?? mesgErrDetails;
                }
            }

            // Every byte comes from the content's own URLs here: none from peers.
            bytesCdn = bytesComplete;
            bytesPeer = bytesComplete;
            percentComplete = bytesTotal == 0 ? 0 : (uint)(bytesComplete * 100 / bytesTotal);
        }

        private void Download(Job job, string[] urls, int urlCount, FileInfo[] files, int filesCount, string cacheFolder)
        {
            try
            {
                for (var i = 0; i < filesCount; i++)
                {
                    var target = Path.Combine(cacheFolder, files[i].filePath);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    var request = WebRequest.Create(urls[Math.Min(i, urlCount - 1)]);
                    using (job.Cancellation.Token.Register(request.Abort))
                    using (var response = request.GetResponse())
                    using (var input = response.GetResponseStream())
                    using (var output = File.Create(target))
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            Interlocked.Add(ref job.BytesDone, read);
                        }
                    }

                    if (files[i].fileSize > 0 && new System.IO.FileInfo(target).Length != files[i].fileSize)
                    {
                        throw new IOException($"{target}: size differs from the job's file size.");
                    }
                }

                events?.OnEvent(SERVICE_EVENT.AOD_EVENT_FILE_PACKAGE_COMPLETED, job.ContentId, 0, string.Empty);
            }
            catch (Exception e)
            {
                job.Error = e.Message;
                events?.OnEvent(SERVICE_EVENT.AOD_EVENT_FILE_PACKAGE_ERROR, job.ContentId, 0, e.Message);
            }
        }

        private class Job
        {
            public readonly CancellationTokenSource Cancellation = new CancellationTokenSource();
            public string ContentId;
            public ulong BytesTotal;
            public long BytesDone;
            public string Error;
            public Task Task;
        }
    }
}
