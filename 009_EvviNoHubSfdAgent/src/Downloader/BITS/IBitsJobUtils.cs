using System;
using System.Collections.Generic;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    public interface IBitsJobUtils
    {
        /// <summary>
        /// Creates or retrieves a BITS background copy job for a given resource unique identifier.
        /// </summary>
        /// <param name="cmId">Content Manifest Id.</param>
        /// <param name="cmRecord">Deployment Manifest State record</param>
        /// <param name="logger">Logger object with log data storage.</param>
        /// <param name="bitsJob">Returns an instance of a background copy job, or <c>null</c> if a corresponding job cannot be found.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool GetBitsJob(Guid cmId, IStateRecord cmRecord, IDeploymentLogger logger, out IBitsJob bitsJob);

        /// <summary>
        /// Syncs the Bits Job to the DM Resources.
        /// New files are added to the BITS Job and old files are deleted
        /// </summary>
        /// <param name="cmId">The Content Manifest Id.</param>
        /// <param name="contents">List of file resources to synch.</param>
        /// <param name="bitsJob">The BITS Job.</param>
        /// <param name="logger">The logger.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool SyncJobWithContent(Guid cmId, IEnumerable<ContentManifestContent> contents, IBitsJob bitsJob, IDeploymentLogger logger);

        /// <summary>
        /// Saves the branch cache statistics for the job.
        /// </summary>
        /// <param name="job">BITS download job.</param>
        /// <param name="contentManifestId">Content Manifest Id.</param>
        /// <param name="contentManifestRecord">Content Manifest </param>
        /// <param name="logger">Logger instance to send log messages to.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool SaveBranchCacheStatisticsForJob(IBitsJob job, Guid contentManifestId, IStateRecord contentManifestRecord, IDeploymentLogger logger);
    }
}
