using System;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.SfdAgent.Deployment.Runtime;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Downloader;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// The services an operation offers to its execution plan's items (queried through
    /// <see cref="IExecutionPlanCallback.OnQueryDeploymentServices{T}"/>): the target user and its token,
    /// download progress and the refresh of expired content URLs, both handed on to the plan's callback.
    /// </summary>
    public sealed class DeploymentServices : ITargetUser, IDownloadProgress, IRefreshAppDetails, IDisposable
    {
        private readonly Guid manifestId;
        private readonly string userSid;
        private SafeAccessTokenHandle accessToken;
        private IExecutionPlan executionPlan;

        public DeploymentServices(Guid manifestId, string userSid, SafeAccessTokenHandle accessTokenHandle)
        {
            this.manifestId = manifestId;
            this.userSid = userSid;
            accessToken = accessTokenHandle;
        }

        public void SetExecutionPlan(IExecutionPlan plan)
        {
            executionPlan = plan;
        }

        public bool GetUser(out SecurityIdentifier sid)
        {
            sid = null;
            if (string.IsNullOrEmpty(userSid))
            {
                Logger.TraceSource.Error($"{manifestId}: no user for the operation.");
                return false;
            }

            try
            {
                sid = new SecurityIdentifier(userSid);
                return true;
            }
            catch (ArgumentException e)
            {
                Logger.TraceSource.Error($"{manifestId}: invalid user sid {userSid}: {e.Message}");
                return false;
            }
        }

        public bool GetDeploymentUser(bool isDependency, out SecurityIdentifier sid) => GetUser(out sid);

        public bool SetAccessToken(SafeAccessTokenHandle tokenHandle, out SafeAccessTokenHandle oldTokenHandle)
        {
            oldTokenHandle = accessToken;
            accessToken = tokenHandle;
            return true;
        }

        public bool GetAccessToken(out SafeAccessTokenHandle accessTokenHandle)
        {
            accessTokenHandle = accessToken;
            return accessTokenHandle != null && !accessTokenHandle.IsInvalid && !accessTokenHandle.IsClosed;
        }

        public void OnDownloadProgress(Guid contentId, ulong bytesTransferred, ulong bytesTotal, SourceType sourceType, string sourceUrl)
        {
            executionPlan?.GetCallback()?.OnDownloadProgress(executionPlan, contentId, bytesTransferred, bytesTotal, sourceType, sourceUrl);
        }

        public Task<RefreshAppDetailsResult> RefreshAppDetailsAsync()
        {
            var callback = executionPlan?.GetCallback();
            if (callback == null)
            {
                Logger.TraceSource.Error($"{manifestId}: no execution plan callback to refresh the app details.");
                return Task.FromResult(RefreshAppDetailsResult.Abort);
            }

            return callback.OnUrlTokenExpiredAsync(executionPlan);
        }

        public void Dispose()
        {
            accessToken?.Dispose();
            accessToken = null;
            executionPlan = null;
        }
    }
}
