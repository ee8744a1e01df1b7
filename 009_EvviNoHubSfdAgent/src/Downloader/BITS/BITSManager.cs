using BITSReference1_5;
using BITSReference5_0;
using System;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    /// <summary>
    /// Default implementation of IBitsManager.
    /// </summary>
    public class BitsManager : IBitsManager
    {
        private readonly IBackgroundCopyManager manager;
        private readonly ICacheUtility deploymentCacheUtility;

        #region Public Methods

        /// <summary>
        /// Creates an instance of <see cref="BitsManager"></see>.
        /// </summary>
        /// <param name="deploymentCacheUtility">The utilities for caching downloadstates.</param>
        public BitsManager(ICacheUtility deploymentCacheUtility)
        {
            var obj = Activator.CreateInstance(
                Marshal.GetTypeFromCLSID(new Guid("F087771F-D74F-4C1A-BB8A-E16ACA9124EA")));
            this.manager = (IBackgroundCopyManager)obj;
            this.deploymentCacheUtility = deploymentCacheUtility;
        }

        /// <summary>
        /// Creates a new BITS Job.
        /// </summary>
        /// <param name="displayName">Job name.</param>
        /// <param name="bitsJob">Returned job.</param>
        /// <returns>Whether it succeeded or not.</returns>
        public bool CreateJob(string displayName, out IBitsJob bitsJob)
        {
            bitsJob = null;
            if (this.manager == null)
            {
                Logger.TraceSource.Error("_manager == NULL");
                return false;
            }

            try
            {
                this.manager.CreateJob(displayName, BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out var jobId, out var job);
                if (job != null)
                {
                    bitsJob = new BitsJob(BitsTraits.Traits, job, this.deploymentCacheUtility);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            Logger.TraceSource.Error("CreateJob (" + displayName + ") failed.");
            return false;
        }

        /// <summary>
        /// Gets a BITS job from the job id.
        /// </summary>
        /// <param name="bitsJobId">Job id from where the job will be retrieved from.</param>
        /// <param name="bitsJob">BITS job retrieved.</param>
        /// <returns>Flag that indicates whether the operation succeeded or failed.</returns>
        public bool GetJob(string bitsJobId, out IBitsJob bitsJob)
        {
            bitsJob = null;
            if (this.manager == null)
            {
                Logger.TraceSource.Error("_manager == NULL");
                return false;
            }

            try
            {
                var guid = GUIDConverter.FromString(bitsJobId);
                this.manager.GetJob(ref guid, out var job);
                if (job != null)
                {
                    bitsJob = new BitsJob(BitsTraits.Traits, job, this.deploymentCacheUtility);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            Logger.TraceSource.Error("GetJob (" + bitsJobId + ") failed.");
            return false;
        }

        #endregion Public Methods
    }
}
