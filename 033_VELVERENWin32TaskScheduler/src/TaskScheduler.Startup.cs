using System;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.WUA.DorriVel.HubInitialization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Unified.Profiles;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// The start-up steps AgentSetupAsync runs, in its order.
    /// </summary>
    public partial class TaskScheduler
    {
        /// <summary>
        /// Validates the server certificates of the agent's (and DSM's) HTTPS calls with the system's chain rules,
        /// logging every rejected one.
        /// </summary>
        private void SetupCertificateValidationForDsm()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
                if (errors == SslPolicyErrors.None)
                {
                    return true;
                }

                logger.LogError("Server certificate {subject} rejected: {errors}", certificate?.Subject, errors);
                return false;
            };
        }

        /// <summary>
        /// Makes the proxy read from the agent settings the process-wide default for web requests.
        /// </summary>
        private void InitializeHubWebProxy(IWebProxyAsync proxyAsync)
        {
            if (proxyAsync is null)
            {
                logger.LogInformation("No proxy configured for the hub.");
                return;
            }

            WebRequest.DefaultWebProxy = proxyAsync.WebProxy ?? proxyAsync;
        }

        private Task<bool> ExecuteMigration() => MigrateDatAsync();

        private void ExecuteReSyncTime() => Task.Run(ReSyncTimeAsync, cancellation.Token).Forget();

        /// <summary>
        /// The database is migrated: the agent is active from here on.
        /// </summary>
        private void UpdateHubAgentStatus() => hubAgentStatus.SetStatus(HubAgentStatusType.Active);

        private async Task InitializeDatabaseAsync()
        {
            try
            {
                databaseInitializationHandler.SetupAgentDatabase();
                await InitializeFeatureFlagsAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error initializing the database.");
            }
        }

        /// <summary>
        /// Cleans and protects the agent folders, creates the business services enrollment needs and
        /// raises the service start events that load the services waiting on them.
        /// </summary>
        private void ExecuteInitializationTasks()
        {
            CleanBadLoggingFolders(FileSystemWrapper);
            RestrictFileSystemPermissionsAsync(serviceProvider, serviceProvider.GetService<IPathHelper>(), fileSystemAccessController).Forget();
            InstantiateBusinessServiceObjects();
            RegisterForNetworkChanged();
            StartServiceRegistryWatcher();
            UpdateAgentContextAsync(Win32AgentEvent.Initialize_Setup).GetAwaiter().GetResult();
            UpdateAgentContextAsync(Win32AgentEvent.Initialize_SetupComplete).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Starts the BitLocker monitoring.
        /// </summary>
        private void ExecuteBusinessHandlers() => Task.Run(RunBitLockerMonitoringAsync, cancellation.Token).Forget();

        /// <summary>
        /// Retries a BIOS password reset left failed (offline) by an earlier run, which clears its status.
        /// </summary>
        private void ClearBiosPasswordStatus() =>
            serviceProvider.GetService<IBiosPasswordFacade>()?.ProcessBiosPasswordResetAsync().Forget();

        private void WaitForEnrollmentOrTimeout(int timeoutMilliseconds)
        {
            if (!AgentEnrolledEvent.WaitOne(timeoutMilliseconds))
            {
                logger.LogWarning("Agent not enrolled after {timeout} ms.", timeoutMilliseconds);
            }
        }

        /// <summary>
        /// Enrolled protection agent: sends its first samples.
        /// </summary>
        private void InitializeServices()
        {
            if (!AgentEnrolledEvent.WaitOne(0))
            {
                return;
            }

            Task.Run(() => SendSamplesAsync(), cancellation.Token).Forget();
        }
    }
}
