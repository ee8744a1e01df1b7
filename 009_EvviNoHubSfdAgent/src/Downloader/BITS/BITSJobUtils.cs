using BITSReference1_5;
using BITSReference5_0;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Common.Security;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    /// <summary>
    /// Utilities and helper functions for BITS Jobs.
    /// </summary>
    public class BitsJobUtils : IBitsJobUtils
    {
        private readonly ICacheUtility deploymentCacheUtility;
        private readonly IBranchCache branchCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitsJobUtils"/> class.
        /// </summary>
        /// <param name="deploymentCacheUtility">The utility that handles cache Utils.</param>
        /// <param name="branchCache">The BranchCache instance.</param>
        public BitsJobUtils(ICacheUtility deploymentCacheUtility, IBranchCache branchCache)
        {
            this.deploymentCacheUtility = deploymentCacheUtility;
            this.branchCache = branchCache;
        }

        /// <summary>
        /// Gets or sets the BitsManager.
        /// </summary>
        public IBitsManager BITSManager { get; set; }

        /// <summary>
        /// Creates a new BitsJob or retrieves an existing one.
        /// </summary>
        /// <param name="cmId">Content Manifest Id.</param>
        /// <param name="cmRecord">State record of the Content Manifest.</param>
        /// <param name="logger">Deployment Logger.</param>
        /// <param name="bitsJob">Output BITS job.</param>
        /// <returns>A flag to indicate whether the job creation / retrieval succeeded or not.</returns>
        public bool GetBitsJob(Guid cmId, IStateRecord cmRecord, IDeploymentLogger logger, out IBitsJob bitsJob)
        {
            if (cmRecord == null || logger == null)
            {
                Logger.TraceSource.Error("cmRecord or logger cannot be null.");
                bitsJob = null;
                return false;
            }

            try
            {
                Logger.TraceSource.Information(" -- Entry");
                var isNewJob = false;
                var cmidString = cmId.AsString();
                var bitsManager = this.GetBITSManager();

                // Try to get an existing BITS job
                if (cmRecord.GetValue("BITSJob", out string bitsJobId))
                {
                    if (!bitsManager.GetJob(bitsJobId, out bitsJob))
                    {
                        Logger.TraceSource.Information("Pre-existing job might be gone. Create new job.");
                        if (!bitsManager.CreateJob(cmidString, out bitsJob))
                        {
                            Logger.TraceSource.Error($"CreateJob( {cmidString} ) failed.");
                            return false;
                        }

                        bitsJobId = bitsJob.JobId;
                        isNewJob = true;
                    }
                }
                else
                {
                    Logger.TraceSource.Information("Create new job.");

                    // create new job
                    if (!bitsManager.CreateJob(cmidString, out bitsJob))
                    {
                        Logger.TraceSource.Error($"CreateJob( {cmidString} ) failed.");
                        return false;
                    }

                    bitsJobId = bitsJob.JobId;
                    isNewJob = true;
                }

                logger.Log(0, $"Using BITS job {bitsJobId}.");

                if (isNewJob)
                {
                    if (!cmRecord.SetValue("BITSJob", bitsJobId))
                    {
                        Logger.TraceSource.Error($"{cmId} SetValue(BITSJob, {bitsJobId}) failed.");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Error:'{ex}'");
                bitsJob = null;
                return false;
            }
        }

        /// <summary>
        /// Syncs a BITS Job with a Content Manifest's content list.
        /// </summary>
        /// <param name="cmId">Content Manifest Id.</param>
        /// <param name="contents">The enumerable of contents from the Content Manifest.</param>
        /// <param name="bitsJob">BITS Job to update.</param>
        /// <param name="logger">Deployment Logger.</param>
        /// <returns>Whether it succeeded or not.</returns>
        public bool SyncJobWithContent(Guid cmId, IEnumerable<ContentManifestContent> contents, IBitsJob bitsJob, IDeploymentLogger logger)
        {
            var jobFileDict = new Dictionary<string, IBackgroundCopyFile>();
            if (!this.deploymentCacheUtility.GetCache(cmId, out var cacheDirectoryPath))
            {
                Logger.TraceSource.Error($"GetCache ({cmId}) failed.");
                return false;
            }

            // Grab existing files from Job.
            foreach (IBackgroundCopyFile file in bitsJob)
            {
                try
                {
                    // local file path to file mapping
                    file.GetLocalName(out var fName);
                    if (string.IsNullOrEmpty(fName))
                    {
                        Logger.TraceSource.Error($"GetLocalName failed. hr={Marshal.GetLastWin32Error()}");
                        return false;
                    }

                    if (fName.Length <= cacheDirectoryPath.Length)
                    {
                        Logger.TraceSource.Error("local path size invalid. local: " + fName + ", cache:" + cacheDirectoryPath);
                        return false;
                    }

                    jobFileDict[fName.Substring(cacheDirectoryPath.Length).Trim(Path.DirectorySeparatorChar)] = file;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    return false;
                }
            }

            var maxFileSize = 0L;
            foreach (var content in contents)
            {
                var fName = content.LocalName;

                if (!long.TryParse(content.FileSize, out var size))
                {
                    Logger.TraceSource.Error($"Parse FileSize ({content.FileSize}) failed.");
                    return false;
                }

                maxFileSize += size;

                if (jobFileDict.TryGetValue(fName, out var jobFile))
                {
                    try
                    {
                        // exist, update file remote name if needed
                        jobFile.GetRemoteName(out var remoteName);

                        // check source type
                        if (content.Source?.FirstOrDefault(s => string.Equals(s.Value, remoteName, StringComparison.OrdinalIgnoreCase)) is not ContentManifestContentSource
                            && content.Source != null && content.Source.Length > 0)
                        {
                            if (jobFile is not IBackgroundCopyFile2 jobFile2)
                            {
                                Logger.TraceSource.Error("Unable to cast to IBackgroundCopyFile2");
                                return false;
                            }

                            var src = content.Source[0];
                            bitsJob.SetContentManifestContentSource(src);
                            jobFile2.SetRemoteName(src.Value);
                            bitsJob.UpdateJobDownloadSourceTypes(src.Type);
                        }

                        continue;
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceSource.Error(ex);
                        return false;
                    }
                }

                var localPath = Path.Combine(cacheDirectoryPath, fName);
                var selectedContentManifestContentSource = this.SelectContentSource(content.Source);
                if (selectedContentManifestContentSource == null)
                {
                    Logger.TraceSource.Error($"{cmId} No content source found.");
                    return false;
                }

                Logger.TraceSource.Information("Adding download job. Local path: \"" + localPath + "\"");
                logger.Log(0, "Download Source Type: " + selectedContentManifestContentSource.Type + ", URL: " + UrlSanitizer.GetDomainName(selectedContentManifestContentSource.Value));
                bitsJob.SetContentManifestContentSource(selectedContentManifestContentSource);
                bitsJob.UpdateJobDownloadSourceTypes(selectedContentManifestContentSource.Type);
                if (!bitsJob.AddFile(selectedContentManifestContentSource.Value, localPath))
                {
                    Logger.TraceSource.Error($"{cmId} No content source found.");
                    return false;
                }
            }

            if (!bitsJob.UpdateJobPriority(maxFileSize))
            {
                Logger.TraceSource.Warning("Job priority is not updated.");
            }

            return true;
        }

        /// <summary>
        /// Saves the BranchCache statistics for the given <paramref name="job"/>.
        /// </summary>
        /// <param name="job">The BITS job.</param>
        /// <param name="contentManifestId">The ID of the content manifest.</param>
        /// <param name="contentManifestRecord">The content manifest record.</param>
        /// <param name="logger">The logger.</param>
        /// <returns>
        /// <c>true</c> if the operation succeeded; otherwise, <c>false</c>.
        /// </returns>
        public bool SaveBranchCacheStatisticsForJob(
            IBitsJob job,
            Guid contentManifestId,
            IStateRecord contentManifestRecord,
            IDeploymentLogger logger)
        {
            if (job == null || contentManifestId.IsEmpty() || contentManifestRecord == null || logger == null)
            {
                Logger.TraceSource.Error($"Invalid Args {nameof(job)}: {job}, " +
                    $"{nameof(contentManifestId)}: {contentManifestId}, {nameof(logger)}: {logger}");
                return false;
            }

            if (!job.GetBranchCacheStatisticsForJob(out long bytesFromCache, out long bytesFromServer, out bool hasP2PDownloads, out int jobFilesWithInvalidStatistics))
            {
                logger.Log(0, "BITS job: error when obtaining BranchCache statistics.");
                logger.Log(0, $"BITS job: number of files with invalid BranchCache statistics = {jobFilesWithInvalidStatistics}");
            }

            logger.Log(0, "BITS job: downloaded from peer = " + (hasP2PDownloads ? "true" : "false"));
            logger.Log(0, $"BITS job: bytes downloaded from cache = {bytesFromCache}");
            logger.Log(0, $"BITS job: bytes downloaded from server = {bytesFromServer}");

            bool isPeerCachingAvailable;
            branchCache.GetBranchCacheServiceEnableValue(out isPeerCachingAvailable);

            logger.Log(0, "BITS job: BranchCache service is " + (isPeerCachingAvailable ? "enabled" : "disabled"));

            if (branchCache.SaveBranchCacheStatistics(
                contentManifestRecord,
                bytesFromCache,
                bytesFromServer,
                hasP2PDownloads,
                isPeerCachingAvailable,
                job.GetJobDownloadSourceTypes()))
            {
                logger.Log(0, "BITS job: successfully saved BranchCache statistics for CMID " + contentManifestId.AsString());
            }
            else
            {
                logger.Log(0, "BITS job: failed to save BranchCache statistics for CMID " + contentManifestId.AsString() + ".");
            }

            return true;
        }

        /// <summary>
        /// Returns the BitsManager.
        /// </summary>
        /// <returns>The IBitsManager.</returns>
        public IBitsManager GetBITSManager()
        {
            return this.BITSManager ?? new BitsManager(this.deploymentCacheUtility);
        }

        /// <summary>
        /// Selects the content source that will be used for downloading content. FTP sources are skipped, and
        /// relay sources that request a peer redirect are skipped when peer caching is not available.
        /// BITS api will use the value selected by this method to start downloading content.
        /// </summary>
        /// <param name="sources">List of contentSources in contentManifestContent.</param>
        /// <returns>ContentManifestContentSource.</returns>
        private ContentManifestContentSource SelectContentSource(ContentManifestContentSource[] sources)
        {
            if (sources == null || sources.Length == 0)
            {
                Logger.TraceSource.Information("Empty content manifest content sources.");
                return null;
            }

            this.branchCache.GetBranchCacheServiceEnableValue(out var isPeerCachingAvailable);

            foreach (var source in sources)
            {
                // Skip FTP urls.
                if (ContentManifestUtils.IsFtpUrl(source.Value))
                {
                    continue;
                }

                // When peer caching is not available, skip relay sources that request a peer redirect.
                if (!isPeerCachingAvailable && source.Type == DownloadSourceTypesExtensions.GetName(DownloadSourceTypes.P2P_BC) && source.Value.Contains("p2predirect=true"))
                {
                    continue;
                }

                Logger.TraceSource.Information("Selecting content source: type " + source.Type + ", value " + UrlSanitizer.GetDomainName(source.Value) + ".");
                return source;
            }

            return null;
        }
    }
}
