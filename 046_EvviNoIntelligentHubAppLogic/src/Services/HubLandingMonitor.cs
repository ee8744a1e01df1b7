namespace EvviNo.IntelligentHub.App.Logic.Services
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using EvviNo.IntelligentHub.App.Logic.Apis;
    using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
    using EvviNo.IntelligentHub.App.Logic.Interfaces;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
    using System.Threading;

    /// <summary>
    /// Monitors hub landing data.
    /// </summary>
    public class HubLandingMonitor : IHubLandingMonitor
    {
        private readonly IMessenger messenger;
        private readonly ILogger<HubLandingMonitor> logger;
        private readonly IHubLandingApi hubLandingApi;
        private readonly IAppSettings appSettings;
        private HubLandingV4 hubLandingData;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubLandingMonitor" /> class.
        /// </summary>
        /// <param name="logger">Logger instance instance.</param>
        /// <param name="hubLandingApi">Hub Landing API instance.</param>
        /// <param name="messenger">Messenger instance.</param>
        /// <param name="appSettings">APP Settings instance.</param>
        public HubLandingMonitor(ILogger<HubLandingMonitor> logger, IHubLandingApi hubLandingApi, IMessenger messenger, IAppSettings appSettings)
        {
            this.logger = logger;
            this.hubLandingApi = hubLandingApi;
            this.messenger = messenger;
            this.appSettings = appSettings;
        }

        private SemaphoreSlim RefreshSemaphore { get; } = new SemaphoreSlim(1, 1);

        /// <inheritdoc/>
        public async Task RefreshHubLandingDataAsync(bool force = false, bool raiseEvents = true)
        {
            // When there is no blocking thread proceed with acquiring the semaphore and refresh the hub landing data. Else, return immediately.
            if (await RefreshSemaphore.WaitAsync(0).ConfigureAwait(false))
            {
                var hasException = false;
                try
                {
                    bool isAppVolumesEnabled = appSettings.IsAppVolumesEnabled;
                    hubLandingData = await hubLandingApi.GetHubLandingAsync(CancellationToken.None, force, includeEntitlements: false, includeCatalogCustomizationConfigs: true, webClipInstallationSupported: true, includeTitanEntitlements: true, includeAVEntitlements: isAppVolumesEnabled).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, nameof(RefreshHubLandingDataAsync));
                    hasException = true;
                }
                finally
                {
                    RefreshSemaphore.Release();

                    //Only raise the event when it has completed refreshing the hub landing data and there is not exception
                    if (raiseEvents && !hasException)
                    {
                        this.logger.LogDebug($"Raised HubLandingDataRefreshedEvent.");
                        this.messenger.Send(new HubLandingDataRefreshedEvent());
                    }
                }
            }
        }

        /// <inheritdoc/>
        public HubLandingV4 FetchHubLandingData() => this.hubLandingData;
    }
}
