/*
 * Starts, serves and stops the Client Platform hub host that local client processes reach over a
 * named pipe. On ProcessCommence the event handler reads the decrypted database key and Hub DB
 * path and calls StartClientPlatformHostAsync. That method points the shared CacheManager at a
 * LiteDB cache and renews the CA certificate when the stored creation time is over 150 days old or
 * the stored version is below 1. It then builds the pipe and client list, creates and starts the
 * HubHost, and fetches and stores certificates for clients with no RemoteAssemblyInfo.
 * Service_Stopping stops the host, and GetClientCertAsync polls until the host is started.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.SecurityManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;
using EvviNo.Hub.Sdk.ClientPlatform.Host;
using EvviNo.Hub.Sdk.ClientPlatform.Host.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache;
using EvviNo.Hub.Win32Agent.Common;
using Util = EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Host
{
    /// <summary>
    /// Handles Hub client communication events
    /// </summary>
    public sealed class HostCommunicationHandler : Win32AgentEventSubscriberBase, IHostCommunicationHandler, IHostSecurity
    {
        /// <summary>
        /// Cache table holding the certificate creation time and version.
        /// StartClientPlatformHostAsync marks it persistent before these values are read or
        /// written.
        /// </summary>
        private const string HostStateTableName = "$host_state";
        private const string CertificateCreationTimeName = "certificate.creation.date";
        private const string CertificateVersionName = "CertificateVersion";
        /// <summary>
        /// Startup compares the stored version with this value, so raising it forces new
        /// certificates on the next start even inside the grace period.
        /// </summary>
        private const int CertificateVersion = 1;
        /// <summary>
        /// A certificate older than this many days is replaced at startup, well inside the
        /// CertificateExpirationDays lifetime given to a newly created CA certificate.
        /// </summary>
        private const int CertificateGracePeriodDays = 150;
        private const int CertificateExpirationDays = 365;

        private readonly IPipeAccessSecurityProvider pipeAccessSecurityProvider;
        private readonly INamedPipeServerStreamFactory pipeServerWrapper;
        private readonly IFileSystemAccessController fileSystemAccessController;
        private readonly IProcessHelper processHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IHelper helper;
        private readonly IHostCommunicationPrerequisites hostCommunicationPrerequisites;
        private readonly IFeatureHelperInternal featureHelper;
        private readonly ILogger<HostCommunicationHandler> logger;


        public HostCommunicationHandler(
            IWin32TaskScheduler taskScheduler,
            IPipeAccessSecurityProvider pipeAccessSecurityProvider,
            INamedPipeServerStreamFactory pipeServerWrapper,
            IFileSystemAccessController fileSystemAccessController,
            IProcessHelper processHelper,
            IHelper helper,
            IHostCommunicationPrerequisites hostCommunicationPrerequisites,
            IFeatureHelperInternal featureHelper,
            IFileSystemWrapper fileSystemWrapper,
            ILogger<HostCommunicationHandler> logger) : base(taskScheduler)
        {
            this.pipeAccessSecurityProvider = pipeAccessSecurityProvider;
            this.pipeServerWrapper = pipeServerWrapper;
            this.fileSystemAccessController = fileSystemAccessController;
            this.processHelper = processHelper;
            this.helper = helper;
            this.hostCommunicationPrerequisites = hostCommunicationPrerequisites;
            this.featureHelper = featureHelper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the Hub host instance.
        /// </summary>
        public HubHost Host { get; private set; }


        /// <summary>
        /// Null when Host is not created or lists no gRPC protocol; the settings built in
        /// StartClientPlatformHostAsync list only a named-pipe protocol.
        /// </summary>
        public string HostPort => Host?.Settings?.Protocols?.FirstOrDefault(x => x.ProtocolType == IpcProtocol.Grpc)?.As<GrpcHostProtocolSettings>()?.HostPort;


        /// <summary>
        /// Returns true only when the host reports started after the certificate updates finish.
        /// Any exception, including a null dbPassword, is logged and yields false. With
        /// expireCertsNow the stored creation time is backdated to 151 days ago, which exceeds the
        /// grace period and forces renewal in the same call.
        /// </summary>
        public async Task<bool> StartClientPlatformHostAsync(string dbFile, string dbPassword, bool expireCertsNow = false)
        {
            try
            {
                Util.Enforce.NotNull(dbPassword, nameof(dbPassword));

                logger.LogInformation("Starting Client Platform Host.");
                var settings = new CacheManagerSettings
                {
                    DbFile = dbFile,
                    DbPassword = dbPassword,
                    KeepOpen = false
                };

                logger.LogInformation("Initializing Hub Data Cache.");
                // The database directory is created before the LiteDB provider factory is set on
                // the process-wide CacheManager.Instance, which every other user of that cache
                // shares.
                fileSystemWrapper.CreateDirectory(Path.GetDirectoryName(settings.DbFile));

                CacheManager.Instance.SetProviderFactory(new LiteDbCacheProviderFactory(settings));

                CacheManagerExtensions.SetCachePersistent(CacheManager.Instance, HostStateTableName, true);

                if (expireCertsNow)
                {
                    SetCertificateCreationTime(DateTime.UtcNow.Subtract(new TimeSpan(CertificateGracePeriodDays + 1, 0, 0, 0)));
                }

                // With no stored or parseable time, lastCreationTime is DateTime.MinValue, so the
                // elapsed span is enormous and new certificates are created.
                var (lastCreationTime, version) = GetCertificateCreationTime();
                var totalDays = DateTime.UtcNow - lastCreationTime;
                logger.LogInformation("It's been {totalDays} days since certificate creation. Version: {certVersion}", (int)totalDays.TotalDays, version);

                // Example: a time 151 days old with version 1 exceeds the 150-day grace period and
                // renews, and a time 100 days old with version 0 also renews through the version
                // check.
                if (version < CertificateVersion || totalDays > new TimeSpan(CertificateGracePeriodDays, 0, 0, 0))
                {
                    logger.LogInformation("Creating new certs.");
                    // The new time and CertificateVersion are stored before the CA certificate is
                    // created with a 365-day lifetime.
                    SetCertificateCreationTime(DateTime.UtcNow);
                    CertUtils.Instance.CreateCaCert(CertificateExpirationDays);
                }

                // Fixed pipe name that clients connect to; it is the only protocol given to the
                // host.
                var pipeSettings = new NamedPipesHostProtocolSettings { PipeName = "EvteTo.Hub.HubHostPipe" };

                // Without a security provider no OnCreatePipe handler is attached, so the pipe is
                // created with the host's default access.
                if (pipeAccessSecurityProvider != null)
                {
                    pipeSettings.OnCreatePipe += OnCreateHostPipe;
                }
                else
                {
                    logger.LogInformation("No pipe access security provider provided. Using default access.");
                }

                // The admin challenge folder sits under the agent data path and is created and
                // access-restricted before the host receives it.
                var adminChallengeFolder = System.IO.Path.Combine(helper.AgentDataPath, "HubAdmin");
                fileSystemWrapper.CreateDirectory(adminChallengeFolder);
                fileSystemAccessController.RestrictAccessPermission(adminChallengeFolder, true);

                var hostSettings = new HostSettings
                {
                    AdminChallengeFolder = adminChallengeFolder,
                    Clients = CreateHostClients(),
                    CacheSettings = settings,
                    Protocols = new List<IHostProtocol> { pipeSettings }
                };

                logger.LogInformation("Creating Host.");
                // Host is assigned before it is started, so GetClientCertAsync callers see a
                // non-null Host and keep polling until Started is true.
                Host = HubHost.Create(hostSettings);

                int retriesLeft = 20;
                while (retriesLeft-- > 0)
                {
                    logger.LogInformation("Determining port to use. Retries remaining: {attempt}", retriesLeft);
                    try
                    {
                        // setting the settings again recalculates the host port.
                        Host.Settings = hostSettings;

                        await Host.StartAsync().ConfigureAwait(false);

                        logger.LogInformation("Host started = {started}", Host.Started);

                        var tasks = new List<Task>();

                        // Clients with null security or no RemoteAssemblyInfo get their
                        // certificate fetched and stored now. From CreateHostClients these are
                        // HubBridgeClient, SfdAgent, ConnectedProvisioningAgent and TunnelClient,
                        // plus HubWinUi when its lookup yields none.
                        foreach (var keyValuePair in hostSettings.Clients)
                        {
                            if (keyValuePair.Value?.RemoteAssemblyInfo == null)
                            {
                                logger.LogInformation("Updating cert for: {location}", keyValuePair.Key);
                                tasks.Add(UpdateStaticCertificatesAsync(keyValuePair.Key));
                            }
                            else
                            {
                                logger.LogInformation("Not updating cert for: {location}", keyValuePair.Key);
                            }
                        }

                        // The started state is returned only after every certificate update has
                        // completed.
                        await Task.WhenAll(tasks).ConfigureAwait(false);

                        return Host.Started;
                    }
                    catch (IOException ex)
                    {
                        logger.LogError(ex, "Failed to start host for communication. Not retrying.");
                        break;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to start host for communication. Not retrying.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to start host for communication. Not retrying.");
            }

            return false;
        }

        /// <summary>
        /// Stop the host for hub communication
        /// </summary>
        public Task StopAsync()
        {
            // Before startup has created Host there is nothing to stop, so a completed task is
            // returned.
            if (Host == null)
            {
                logger.LogInformation("HubHost not initialized.");
                return Task.CompletedTask;
            }

            try
            {
                logger.LogInformation("Stopping HubHost.");
                // Exceptions thrown synchronously by Stop are logged here, while a faulted
                // returned task reaches the caller.
                return Host.Stop();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exceptioned stopping hub host.");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// method to get hub certificate
        /// </summary>
        /// <param name="location">location of executable</param>
        /// <returns>hub certificate</returns>
        [Obsolete("This method is obsolete. Use async instead", true)]
        public HubCertificate GetClientCert(string location)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Method to get Client Certificate.
        /// </summary>
        /// <param name="location">Location of the executable.</param>
        /// <returns>Client certificate.</returns>
        public async Task<HubCertificate> GetClientCertAsync(string location)
        {
            int attempt = 0;
            // Polls once per second for up to 30 attempts and stops early on scheduler
            // cancellation. It returns null only when Host is still unset; a created but unstarted
            // Host still receives the request.
            while (!TaskScheduler.Cancellation.IsCancellationRequested && attempt < 30 && (Host == null || !Host.Started))
            {
                logger.LogInformation("Waiting for Host to initialize. Attempt {i} of {MaxAttempts}.", attempt, 30);
                await Task.Delay(1000).ConfigureAwait(false); // wait till host is initialized.
                attempt++;
            }

            if (Host == null)
            {
                logger.LogError("HubHost not initialized.");
                return null;
            }

            return await Host.GetClientCertAsync(location).ConfigureAwait(false);
        }


        /// <summary>
        /// Host is dereferenced directly, so this needs StartClientPlatformHostAsync to have
        /// created it first.
        /// </summary>
        public Task RevokeCertificateAsync(string location, bool immediate)
        {
            return Host.RevokeCertificateAsync(location, immediate);
        }


        /// <summary>
        /// Keys are client names and values their ClientSecurity. Entries with only a Path are tied
        /// to the running executable's directory, Win32Agent also pins its file name, and null
        /// values have no RemoteAssemblyInfo, so startup fetches their certificates.
        /// </summary>
        public Dictionary<string, ClientSecurity> CreateHostClients()
        {
            // The allowed directory comes from the current process's own executable path.
            var hubExe = processHelper.GetExecuteablePath((uint)processHelper.GetCurrentProcess().Id);
            var hubCurrentDir = Path.GetDirectoryName(hubExe);
            var hubExeName = Path.GetFileName(hubExe);
            logger.LogInformation("Host Communications. Allowing connections from: {currentDir}", hubCurrentDir);

            var hostClients = new Dictionary<string, ClientSecurity>
            {
                // Hub Clients
                { "HubBridgeClient", null }, // same as Win32Agent
                {
                    "HubWinUi",
                    GetClientSecurityForHubUi()
                },
                { "SfdAgent", null },
                { "ConnectedProvisioningAgent", null },
                {
                    "Win32Agent",
                    new ClientSecurity // Unified Agent
                    {
                        RemoteAssemblyInfo = new Sdk.ClientPlatform.Api.FileInfo
                        {
                            Name = hubExeName,
                            Path = hubCurrentDir
                        }
                    }
                },
                {
                    "AWProcessCommands",
                    new ClientSecurity // NortaRia
                    {
                        RemoteAssemblyInfo = new Sdk.ClientPlatform.Api.FileInfo
                        {
                            Path = hubCurrentDir
                        }
                    }
                },
                {
                    "AWACMClient",
                    new ClientSecurity // hub.exe
                    {
                        RemoteAssemblyInfo = new Sdk.ClientPlatform.Api.FileInfo
                        {
                            Path = hubCurrentDir
                        }
                    }
                },
                {
                    "Win32AgentIPC",
                    new ClientSecurity // Win32AgentIPC.exe, started by the agent
                    {
                        RemoteAssemblyInfo = new Sdk.ClientPlatform.Api.FileInfo
                        {
                            Path = hubCurrentDir
                        }
                    }
                },
                {
                    "NativeEnrollment",
                    new ClientSecurity
                    {
                        RemoteAssemblyInfo = new Sdk.ClientPlatform.Api.FileInfo
                        {
                            Path = hubCurrentDir
                        }
                    }
                },
                {
                    "JalsaTro",
                    new ClientSecurity // hub.exe
                    {
                        DisableAdmin = true,
                        RemoteAssemblyInfo = new Sdk.ClientPlatform.Api.FileInfo
                        {
                            Path = hubCurrentDir
                        }
                    }
                },
                {
                    "PowershellExecutor",
                    new ClientSecurity //Hub.Powershell.Executor.exe
                    {
                        RemoteAssemblyInfo = new Sdk.ClientPlatform.Api.FileInfo
                        {
                            Path = hubCurrentDir
                        }
                    }
                },
                { "TunnelClient", null },
            };

            // Quick and dirty for testing.
            string path = featureHelper.GetFeatureKeyValue("HubTestClientLocation", string.Empty);
            // An empty feature value adds nothing. A path adds HubTestClient, tied to that file
            // name and directory; Dictionary.Add would throw on a duplicate key, and the list
            // above has no such key.
            if (!string.IsNullOrEmpty(path))
            {
                var testClientAssembly = new Sdk.ClientPlatform.Api.FileInfo
                {
                    Name = Path.GetFileName(path),
                    Path = Path.GetDirectoryName(path)
                };

                logger.LogInformation("HubTestClient feature enabled for location: \"{hutTestHost}\" at: {hubTestLocation}", "HubTestClient", path);

                hostClients.Add("HubTestClient", new ClientSecurity { RemoteAssemblyInfo = testClientAssembly });
            }

            return hostClients;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            var tasks = new List<Task>();

            try
            {
                // Events other than these two do nothing.
                switch (agentContext.Event)
                {
                    // Process commence event
                    case Win32AgentEvent.ProcessCommence:
                        string key = helper.GetDecryptedDatabaseKey();
                        if (string.IsNullOrEmpty(key))
                        {
                            logger.LogError("Problem getting database key. Cannot start host.");
                        }

                        string clientCacheDbFile = helper.HubDbFilePath;
                        logger.LogInformation("Setting Hub data cache location to {clientCacheDbFile}", clientCacheDbFile);

                        // Initialize the host before processing any commandline arguments (or command) that might
                        //  need the host to be up and running.
                        await StartClientPlatformHostAsync(clientCacheDbFile, key).ConfigureAwait(false);

                        break;
                    case Win32AgentEvent.Service_Stopping:
                        // Stopping is collected and awaited below, so its exceptions reach this
                        // method's catch.
                        tasks.Add(StopAsync());
                        break;
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exceptioned handling agent context event: {Event}", agentContext.Event);
            }
        }

        /// <summary>
        /// Called only after Host.StartAsync has succeeded. A null certificate is logged and
        /// nothing is stored for that location.
        /// </summary>
        private async Task UpdateStaticCertificatesAsync(string location)
        {
            logger.LogInformation("Retrieving HubCertificate from host for: {location}", location);

            // For the clients we have installed, explicity get the cert for them. The client cert should not throw 
            //  if getting a cert into the process.
            var hubCert = await Host.GetClientCertAsync(location).ConfigureAwait(false);
            if (hubCert == null)
            {
                logger.LogError("Failed to get client cert for {location}", location);
                return;
            }

            await hostCommunicationPrerequisites.UpdatStoredHubCertificateAsync(location, hubCert).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a message-mode, asynchronous pipe with 1024-byte buffers, secured for the
        /// service, system and current-process context. If building it throws, the error is logged
        /// and null is returned.
        /// </summary>
        private ServerPipe OnCreateHostPipe(string pipeName)
        {
            logger.LogDebug("Creating Host Pipe: {pipeName}", pipeName);
            try
            {
                PipeSecurity pipeSecurity = pipeAccessSecurityProvider.GetPipeSecurity(ProcessContextEnum.SERVICE_SYSTEM_AND_CURRENT_PROCESS);
                var pipeServer = pipeServerWrapper.CreatePipeServerStream(
                    pipeName,
                    -1,
                    PipeTransmissionMode.Message,
                    PipeOptions.Asynchronous,
                    1024,
                    1024,
                    pipeSecurity);

                return new ServerPipe(pipeName, pipeServer.ServerStream);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exceptioned creating host pipe.");
            }

            return null;
        }


        private T GetHostStateValue<T>(string name)
        {
            return CacheManagerExtensions.GetCacheData<T>(CacheManager.Instance, HostStateTableName, name);
        }


        private bool SetHostStateValue<T>(string name, T value)
        {
            // Any non-negative result from the cache counts as success.
            return CacheManagerExtensions.SetCacheData(CacheManager.Instance, HostStateTableName, name, value) >= 0;
        }

        private (DateTime time, int version) GetCertificateCreationTime()
        {
            var certCreationTimeString = GetHostStateValue<string>(CertificateCreationTimeName);
            var certVersion = GetHostStateValue<int>(CertificateVersionName);

            // First tries the exact UTC format that SetCertificateCreationTime writes. It then
            // falls back to culture-dependent DateTime.Parse converted to UTC, and an unparseable
            // value is logged and treated as MinValue, which forces renewal.
            if (!certCreationTimeString.IsNullOrEmpty())
            {
                if (DateTime.TryParseExact(certCreationTimeString, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var certCreationDateUtc))
                {
                    return (certCreationDateUtc, certVersion);
                }

                try
                {
                    var certCreationDate = DateTime.Parse(certCreationTimeString);
                    return (certCreationDate.ToUniversalTime(), certVersion);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Invalid certificate creation time format: {CertCreationTimeString}", certCreationTimeString);
                }
            }

            return (DateTime.MinValue, certVersion);
        }

        private void SetCertificateCreationTime(DateTime creationTime)
        {
            // Written in invariant culture with a literal Z so the exact parse in
            // GetCertificateCreationTime reads it back; both callers pass UTC-based times.
            SetHostStateValue(CertificateCreationTimeName, creationTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            SetHostStateValue(CertificateVersionName, CertificateVersion);
        }

        /// <summary>
        /// For compatibility with the winui namespace and for hub dev's who have wui and winui installed for testing.
        /// </summary>
        private ClientSecurity GetClientSecurityForHubUi()
        {
            // The result can still be null, or lack RemoteAssemblyInfo, when neither package
            // lookup supplies it.
            var security = hostCommunicationPrerequisites.GetClientSecurity("EvviNo.IntelligentHub.App.WinUI");
            if (security?.RemoteAssemblyInfo == null)
            {
                security = hostCommunicationPrerequisites.GetClientSecurity("EvteTo.IntelligentHub.App.WinUI");
            }

            return security;
        }
    }
}
