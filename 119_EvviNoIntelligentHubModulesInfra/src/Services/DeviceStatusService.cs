/*
 * Works out how the device should be configured from a status reply sent over the hub client
 * platform channel, copies that status into app settings and endpoints, and passes configuration
 * to an access service chosen by authentication source. ConfigureDevice reuses stored settings
 * when the device is already marked enrolled, and otherwise runs GetDeviceStatus. GetDeviceStatus
 * also clears tokens when the tenant URL changes, checks the SFD version and reads the per-user
 * PEO flag. Messenger events registered in the constructor trigger token renewal, and Dispose
 * unregisters them. Server info and hub hydra setup run only once a tenant URL is stored, and
 * server info is fetched only while no MDM host URL is known.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security.Principal;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <summary>
    /// App settings and endpoints are shared objects written in place, so the order of writes in
    /// GetDeviceStatus decides what later calls and the change check see.
    /// </summary>
    public class DeviceStatusService: IDeviceStatusService, IDisposable
    {
        #region private fields

        /// <summary>
        /// Guards Dispose(bool) so that unregistering runs at most once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Holds the background run started by SetServerInfoAndHubHydra; it is disposed when that
        /// run ends or fails, or when the service is disposed.
        /// </summary>
        private IDisposable serverInfoSubscription;

        #endregion

        #region private properties

        private IAppSettings AppSettings { get; }

        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunicationOperations { get; }

        private ILogger<DeviceStatusService> logger { get; }

        private IMessenger Messenger { get; }

        private IServiceConfigurationService ServiceConfigurationService { get; }

        private IDeviceProfileFactory DeviceProfileFactory { get; }

        private ITokenService TokenService { get; }

        private IWsEndpoints WsEndpoints { get; }

        private IHubConfigurationsService HubConfigurationsService { get; }

        #endregion

        #region public methods

        public DeviceStatusService(ILogger<DeviceStatusService> logger,
            IAppSettings appSettings,
            ITokenService tokenService,
            IMessenger messenger,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations,
            IWsEndpoints wsEndpoints,
            IServiceConfigurationService serviceConfigurationService,
            IDeviceProfileFactory deviceProfileFactory,
            IHubConfigurationsService hubConfigurationsService)
        {
            // Every dependency is validated before any is stored or the messenger handlers are
            // registered, so a bad argument throws before any handler is registered.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(tokenService, nameof(tokenService));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(hubClientPlatformCommunicationOperations, nameof(hubClientPlatformCommunicationOperations));
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
            Validator.ValidateObject(serviceConfigurationService, nameof(serviceConfigurationService));
            Validator.ValidateObject(deviceProfileFactory, nameof(deviceProfileFactory));
            Validator.ValidateObject(hubConfigurationsService, nameof(hubConfigurationsService));
            this.logger = logger;
            this.AppSettings = appSettings;
            this.TokenService = tokenService;
            this.Messenger = messenger;
            this.HubClientPlatformCommunicationOperations = hubClientPlatformCommunicationOperations;
            this.WsEndpoints = wsEndpoints;
            this.ServiceConfigurationService = serviceConfigurationService;
            this.DeviceProfileFactory = deviceProfileFactory;
            this.HubConfigurationsService = hubConfigurationsService;
            // A failed token refresh renews with forceReload false, and a reconfigure request
            // renews with forceReload true; in both cases the event value becomes isForceRefresh.
            // The handlers are async lambdas, so the messenger does not wait for renewal to
            // finish.
            Messenger.Register<DeviceStatusService, TokenRefreshFailedEvent>(this, async (_, @event) => await RenewTokens(@event.Value, false));
            Messenger.Register<DeviceStatusService, ReconfigureDeviceEvent>(this, async (_, @event) => await RenewTokens(@event.Value, true));
        }


        public async Task<bool> ConfigureDevice()
        {
            // A device not yet marked enrolled has no stored state to reuse, so the full status
            // query runs and its result is returned.
            if (!AppSettings.IsDeviceEnrolled)
            {
                return await GetDeviceStatus().ConfigureAwait(false);
            }
            // Uses the authentication source already in settings rather than one derived from a
            // fresh status.
            var accessService = DeviceProfileFactory.GetAcessService(AppSettings.AuthenticationSource);
            if (accessService is null)
            {
                logger.LogCritical("Unable to configure device");
                // Returns true even though nothing was configured; only GetDeviceStatus can return
                // false.
                return true;
            }
            // Awaited before configuring, so MdmHostUrl and GroupId can be filled when a tenant
            // URL is stored.
            await ServerInfoAndHubHydraCalls();
            // The status is built from stored values only; enrollment, UDID and hub service fields
            // keep their defaults.
            await accessService.ConfigureDevice(new DeviceStatus()
            {
                IsStagingUser = AppSettings.IsStagingUser,
                TenantUrl = WsEndpoints.GreenBoxUrl,
                CustomOnboarding = AppSettings.CustomOnboarding
            }).ConfigureAwait(false);

            return true;

        }

        /// <summary>
        /// Returns false when no status arrives or any step throws, and true otherwise, even when
        /// the device is unenrolled or no access service exists. With checkChanged true, an
        /// unchanged status only refreshes server info and skips the rest.
        /// </summary>
        public async Task<bool> GetDeviceStatus(bool checkChanged = false)
        {
            try
            {
                var deviceStatus = await HubClientPlatformCommunicationOperations.SendMessageAsync<DeviceStatus>().ConfigureAwait(false);
                if (deviceStatus == null)
                    return false;

                var currentUserSid = GetCurrentUserSid();

                logger.LogInformation("Is Device Enrolled: {IsDeviceEnrolled}", deviceStatus.IsDeviceEnrolled);
                logger.LogInformation("Vidm Configured: {IsVidmConfigured}", deviceStatus.IsVidmConfigured);
                logger.LogInformation("Fallback Gb Enabled: {IsGreenboxCatalogEnabled}", deviceStatus.IsGreenboxCatalogEnabled);
                logger.LogInformation("Device Udid: {Udid}", deviceStatus.Udid);
                logger.LogInformation("Tenant Url: {TenantUrl}", deviceStatus.TenantUrl);
                logger.LogInformation("Staging User: {IsStagingUser}", deviceStatus.IsStagingUser);
                logger.LogInformation("Custom Onboarding: {CustomOnboarding}", deviceStatus.CustomOnboarding);
                logger.LogInformation("Use Hub Services Feature: {UseHubServicesFeature}", deviceStatus.UseHubServicesFeature);
                logger.LogInformation("Hub Services: {HubServices}", deviceStatus.HubServices);
                logger.LogDebug("Current user sid: {UserSid}", currentUserSid);

                // Idp and UserSid are written before the enrollment check, so they are set even
                // for an unenrolled device.
                AppSettings.Idp = deviceStatus.IsVidmConfigured ? "workspace" : "mdm";
                // A null sid from GetCurrentUserSid is stored as an empty string.
                AppSettings.UserSid = !string.IsNullOrEmpty(currentUserSid) ? currentUserSid : string.Empty;

                // An unenrolled device stores only its flag and UDID; other settings keep their
                // old values and nothing is configured.
                if (!deviceStatus.IsDeviceEnrolled)
                {
                    AppSettings.IsDeviceEnrolled = false;
                    AppSettings.MdmUdid = deviceStatus.Udid;
                    return true;
                }

                // Set unenroll device status
                await CheckAndUnRegisterAppStatusAsync().ConfigureAwait(false);

                // Set use hub services 
                deviceStatus.UseHubServicesFeature = deviceStatus.HubServices is ToggleValueType.ForceEnabled or ToggleValueType.DefaultEnabled;
                if (!deviceStatus.UseHubServicesFeature)
                {
                    logger.LogInformation("Disable Hub Services- Reset tenant url.");
                    // With hub services off the tenant URL is blanked, which later forces the UemAccess
                    // source and, through the URL comparison, clears the tokens.
                    deviceStatus.TenantUrl = string.Empty;
                }


                // Remove any trailing trash from url
                deviceStatus.TenantUrl = deviceStatus.TenantUrl.TrimSlash();

                // Must run before the settings below are overwritten, because it compares against
                // their old values. With checkChanged false, hasChanged is false and every call
                // goes on to update settings; with checkChanged true and only the tenant URL
                // differing, hasChanged is true and configuration proceeds.
                var hasChanged = checkChanged && HasDeviceStatusParametersChanged(deviceStatus);

                // Skip config if status has not changed
                if (checkChanged && !hasChanged)
                {
                    await ServerInfoAndHubHydraCalls();
                    logger.LogInformation("Device Status has not changed. Skipping further.");
                    return true;
                }

                // Update appsettings with new values
                AppSettings.IsDeviceEnrolled = deviceStatus.IsDeviceEnrolled;
                AppSettings.MdmUdid = deviceStatus.Udid;
                AppSettings.FallbackGbEnabled = deviceStatus.IsGreenboxCatalogEnabled;
                AppSettings.IsStagingUser = deviceStatus.IsStagingUser;
                AppSettings.CustomOnboarding = deviceStatus.CustomOnboarding;
                AppSettings.UseHubServicesFeaturesInHub = deviceStatus.UseHubServicesFeature;
                // Runs after UserSid is set above, because the PEO key is built from it.
                await CheckPeoViewedFlag().ConfigureAwait(false);

                // If the gb url is changed - Invalidate tokens
                var currentGreenBoxUrl = WsEndpoints.GreenBoxUrl;
                // Compared before GreenBoxUrl is overwritten; for example, a stored URL followed
                // by an empty new one (hub services off) clears both the idm token and the catalog
                // context.
                if (currentGreenBoxUrl != deviceStatus.TenantUrl)
                {
                    logger.LogInformation("Tenant url changed from {Old} to {New} - Invalidating Tokens", currentGreenBoxUrl,
                        deviceStatus.TenantUrl);
                    await TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
                    await TokenService.SetUserCatalogContextAsync(null);

                }

                WsEndpoints.GreenBoxUrl = deviceStatus.TenantUrl;

                // Unlike HasAuthModeChanged this does not test UseHubServicesFeature, but a
                // disabled feature already emptied TenantUrl, so both yield UemAccess in that case.
                var source = !string.IsNullOrEmpty(deviceStatus.TenantUrl) && deviceStatus.IsVidmConfigured
                    ? AuthenticationSource.Ws1Access
                    : AuthenticationSource.UemAccess;

                // Started without awaiting; it reads the GreenBoxUrl just written and runs
                // alongside ConfigureDevice below.
                SetServerInfoAndHubHydra();

                var accessService = DeviceProfileFactory.GetAcessService(source);
                if (accessService is null)
                {
                    logger.LogCritical("Unable to configure device");
                    return true;
                }
                await accessService
                    .ConfigureDevice(deviceStatus)
                    .ConfigureAwait(false);

                return true;
            }
            catch (Exception e)
            {
                // Any exception, whether from the platform call, settings or the access service,
                // is logged and reported as false.
                logger.LogError(e, nameof(GetDeviceStatus));
                return false;
            }
        }

        /// <summary>
        /// Reads the per-user flag only while it is false, so a true value is never reset here; an
        /// empty sid skips the lookup.
        /// </summary>
        private async Task CheckPeoViewedFlag()
        {
            if (string.IsNullOrEmpty(AppSettings.UserSid))
            {
                logger.LogDebug("Skipping PEO screen as current user sid is empty.");
                return;
            }

            if (!AppSettings.PeoAlreadyViewed)
            {
                // The key is per user; for example, a sid of S-1-5-21-1 gives
                // PeoAlreadyViewed_S-1-5-21-1.
                var peoUserSpecificKey = "PeoAlreadyViewed_" + AppSettings.UserSid;
                AppSettings.PeoAlreadyViewed = await HubConfigurationsService.GetConfigurationData<bool>(peoUserSpecificKey).ConfigureAwait(false);
                logger.LogDebug("Setting PeoAlreadyViewed value to {PeoAlreadyViewed}.", AppSettings.PeoAlreadyViewed);
            }
        }

        /// <summary>
        /// When the stored SFD version parses and is at least SFDVersion_2506_2, only the agent's
        /// version is refreshed. Otherwise the agent's version is fetched, and if it reaches that
        /// threshold the AppOperations subscription is unregistered; an unparsable or lower version
        /// skips unregistering.
        /// </summary>
        private async Task CheckAndUnRegisterAppStatusAsync()
        {
            var sfdVersion = AppSettings.SfdVersion;
            logger.LogDebug("SFD Version currently on the device - {SFDVersion}.", sfdVersion);
            if (sfdVersion.TryParseVersion(out var sfdParsedVersion) && sfdParsedVersion >= CommunicationConstants.SFDVersion_2506_2)
            {
                GetAndUpdateSfdVersionFromAgentAsync().ConfigureAwait(false);
            }
            else
            {
                var agentSupportedSfdVersion = await GetAndUpdateSfdVersionFromAgentAsync().ConfigureAwait(false);
                if (agentSupportedSfdVersion.TryParseVersion(out sfdParsedVersion) && sfdParsedVersion >= CommunicationConstants.SFDVersion_2506_2)
                {
                    await HubClientPlatformCommunicationOperations.UnRegisterSubscriptionAsync("AppOperations").ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug("Skipping unregistering app status as SFD version is not available or invalid.");
                }
            }
        }

        /// <summary>
        /// Asks the agent for its SFD version and stores the reply in settings as received, even if
        /// it does not parse.
        /// </summary>
        private async Task<string> GetAndUpdateSfdVersionFromAgentAsync()
        {
            var sfdVersionFromAgent = await HubClientPlatformCommunicationOperations.SendMessageAsync<string, string>("RequestSfdVersion", string.Empty).ConfigureAwait(false);
            logger.LogDebug("SFD Version from agent - {SfdVersion}.", sfdVersionFromAgent);
            AppSettings.SfdVersion = sfdVersionFromAgent;
            return sfdVersionFromAgent;
        }

        #region dispose
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #endregion

        #region internal methods

        /// <summary>
        /// Does nothing without a stored tenant URL; otherwise it uses the access service for the
        /// stored authentication source.
        /// </summary>
        internal async Task RenewTokens(bool isForceRefresh, bool forceReload)
        {
            if (string.IsNullOrEmpty(WsEndpoints.GreenBoxUrl))
            {
                return;
            }
            var accessService = DeviceProfileFactory.GetAcessService(AppSettings.AuthenticationSource);
            if (accessService is null)
            {
                logger.LogCritical("Unable to renew tokens");
                return;
            }
            logger.LogDebug("Renewing tokens {ForceRefresh} {ForceReload}",
                isForceRefresh,
                forceReload);
            await accessService.RenewTokens(isForceRefresh, forceReload).ConfigureAwait(false);
        }

        /// <summary>
        /// Enables hub hydra on every call that has a tenant URL, but fetches server info only
        /// while MdmHostUrl is empty, so a set value is not refetched here.
        /// </summary>
        internal async Task ServerInfoAndHubHydraCalls()
        {
            if (!string.IsNullOrEmpty(WsEndpoints.GreenBoxUrl))
            {
                await ServiceConfigurationService.SetHubHydraEnabled().ConfigureAwait(false); ;
                if (string.IsNullOrEmpty(WsEndpoints.MdmHostUrl))
                {
                    await ServiceConfigurationService.GetAndSetAwServerInfoAsync().ConfigureAwait(false);
                    // Copies values from AppSettings.GreenBoxAdapter after the server info call; a
                    // missing adapter or Mdm section leaves both null.
                    WsEndpoints.MdmHostUrl = AppSettings.GreenBoxAdapter?.Mdm?.DeviceServicesUrl;
                    AppSettings.GroupId = AppSettings.GreenBoxAdapter?.Mdm?.OrganizationGroupId;
                }
            }
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Only a disposing call unregisters the handlers and stops the pending server-info run; in
        /// either case the flag is set, so later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Messenger.Unregister<TokenRefreshFailedEvent>(this);
                    Messenger.Unregister<ReconfigureDeviceEvent>(this);
                    serverInfoSubscription?.Dispose();
                }
                disposedValue = true;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Runs ServerInfoAndHubHydraCalls as an observable on the default scheduler. Errors are
        /// logged here instead of reaching GetDeviceStatus, and the subscription disposes itself on
        /// error or completion; a second call replaces the field with a new subscription.
        /// </summary>
        private void SetServerInfoAndHubHydra()
        {
            serverInfoSubscription = ServerInfoAndHubHydraCalls()
               .ToObservable()
               .ObserveOn(System.Reactive.Concurrency.Scheduler.Default)
               .Subscribe(
                   unit => { },
                   exception =>
                   {
                       logger.LogError(exception, nameof(SetServerInfoAndHubHydra));
                       serverInfoSubscription?.Dispose();
                   },
                   () =>
                   {
                       serverInfoSubscription?.Dispose();
                   });
        }

        /// <summary>
        /// True when any stored value differs from the fresh status. By this point the TenantUrl
        /// passed in is already trimmed, and UseHubServicesFeature is already derived from
        /// HubServices.
        /// </summary>
        private bool HasDeviceStatusParametersChanged(DeviceStatus deviceStatus)
        {
            return deviceStatus.IsDeviceEnrolled != AppSettings.IsDeviceEnrolled ||
                   deviceStatus.IsGreenboxCatalogEnabled != AppSettings.FallbackGbEnabled ||
                   deviceStatus.CustomOnboarding != AppSettings.CustomOnboarding ||
                   deviceStatus.Udid != AppSettings.Udid ||
                   deviceStatus.UseHubServicesFeature != AppSettings.UseHubServicesFeaturesInHub ||
                   deviceStatus.IsStagingUser != AppSettings.IsStagingUser ||
                   deviceStatus.TenantUrl != WsEndpoints.GreenBoxUrl ||
                   HasAuthModeChanged(deviceStatus);
        }

        private bool HasAuthModeChanged(DeviceStatus deviceStatus)
        {
            // Ws1Access needs hub services on, a non-empty tenant URL and vIDM configured; any
            // other mix gives UemAccess.
            var newAuthenticationMode = deviceStatus.UseHubServicesFeature && !string.IsNullOrEmpty(deviceStatus.TenantUrl) && deviceStatus.IsVidmConfigured
                ? AuthenticationSource.Ws1Access
                : AuthenticationSource.UemAccess;
            // Compared with the stored source, not with the source GetDeviceStatus computes later.
            return newAuthenticationMode != AppSettings.AuthenticationSource;
        }

        /// <summary>
        /// Returns an empty string off Windows or when the lookup throws; on Windows, a missing
        /// identity or user gives null.
        /// </summary>
        private string GetCurrentUserSid()
        {
            logger.LogDebug("Fetching user sid from active user session.");
            var userSid = string.Empty;
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    userSid = WindowsIdentity.GetCurrent()?.User?.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get current user sid");
            }

            return userSid;
        }

        #endregion
    }
}
