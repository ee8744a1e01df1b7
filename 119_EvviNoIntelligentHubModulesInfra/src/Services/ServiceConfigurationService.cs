/*
 * Downloads server configuration through IServiceConfigurationApi and merges it into the shared
 * IAppSettings: adapter details, console version, authentication provider, media-type support and
 * the notification analytics URL. GetAndSetAllEndpoints checks the URL, then
 * GetAndSetEndpointsWithServerInfo fetches the endpoint list through GetAndSetAllEndpointsInternal
 * and merges server info through GetAndSetAwServerInfoAsync only if that fetch succeeds.
 * GetAndSetAdapterInfoAsync and GetAndSetAwServerInfoAsync both write Settings.GreenBoxAdapter and
 * each overwrites a different set of Mdm fields, so the stored result depends on the order they
 * run in. Most methods log and swallow exceptions, but GetAndSetAdapterInfoAsync has no catch, so
 * its exceptions reach the caller.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <summary>
    /// This class manages service configurations like downloading, updating, and applying WhitelistUrl and OriginUrl.
    /// </summary>
    public class ServiceConfigurationService : IServiceConfigurationService
    {
        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        private ILogger<ServiceConfigurationService> logger
        {
            get;
        }

        private IServiceConfigurationApi ServiceConfigApi { get; }
        private IAppSettings Settings { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConfigurationService" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="serviceConfigApi">service configuration API.</param>
        /// <param name="greenBoxEndpoints">basically url</param>
        /// <param name="settings">app settings</param>
        public ServiceConfigurationService(ILogger<ServiceConfigurationService> logger, IServiceConfigurationApi serviceConfigApi, IGreenBoxEndpoints greenBoxEndpoints, IAppSettings settings)
        {
            // The bare throw rethrows the exception from a failed check with its original stack
            // trace.
            try
            {
                Validator.ValidateObject(logger, nameof(logger));
                Validator.ValidateObject(serviceConfigApi, nameof(serviceConfigApi));
                Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
                Validator.ValidateObject(settings, nameof(settings));
                this.logger = logger;
                ServiceConfigApi = serviceConfigApi;
                GreenBoxEndpoints = greenBoxEndpoints;
                Settings = settings;
            }
            catch (Exception e)
            {
                this.logger?.LogError(e, nameof(ServiceConfigurationService));
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task GetAndSetAdapterInfoAsync()
        {
            // There is no try block here, so API, read and parse errors propagate. A null or
            // non-success response leaves the settings untouched.
            var response = await ServiceConfigApi.GetAdapterInfoAsync();
            if (response?.IsSuccessStatusCode == true)
            {
                // A missing content body becomes an empty string before it is deserialized.
                var result = await response?.Content?.ReadAsStringAsync() ?? string.Empty;
                var adapterDetails = Settings.GreenBoxAdapter;
                var deserialized = JsonConvert.DeserializeObject<AdapterDetails>(result ?? string.Empty);
                // The merge has three cases. With no stored adapter, the whole downloaded object
                // is taken. With a stored adapter but no Mdm, only the downloaded Mdm is adopted.
                // Otherwise the stored Mdm is kept and its fields are updated one by one.
                if (adapterDetails == null)
                {
                    adapterDetails = deserialized;
                }
                else if (adapterDetails.Mdm == null)
                {
                    adapterDetails.Mdm = deserialized.Mdm;
                }
                else
                {
                    _ = Version.TryParse(deserialized.Mdm.ProductVersion, out var consoleVersion);
                    Settings.ConsoleVersion = consoleVersion;
                    adapterDetails.Mdm.ApiVersion = deserialized.Mdm.ApiVersion;
                    adapterDetails.Mdm.ProductName = deserialized.Mdm.ProductName;
                    adapterDetails.Mdm.ProductVersion = deserialized.Mdm.ProductVersion;
                    adapterDetails.Mdm.UserDomain = deserialized.Mdm.UserDomain;
                    adapterDetails.Mdm.OrganizationGroups = deserialized.Mdm.OrganizationGroups;
                    // A stored ApiServerUrl wins here and is filled in only when it is blank.
                    // GetAndSetAwServerInfoAsync, by contrast, overwrites it unconditionally.
                    if (string.IsNullOrWhiteSpace(adapterDetails.Mdm.ApiServerUrl))
                    {
                        adapterDetails.Mdm.ApiServerUrl = deserialized.Mdm.ApiServerUrl;
                    }
                }

                // Writing back is needed in the first branch, where adapterDetails is the newly
                // deserialized object rather than the stored one.
                Settings.GreenBoxAdapter = adapterDetails;
                // Vidm is the default; only an exact, case-sensitive "mdm" adapter name switches to
                // Mdm.
                Settings.AuthenticationProvider = AuthenticationProvider.Vidm;
                if (deserialized.IdentityProvider.AuthenticationProviderAdapter.Equals("mdm", StringComparison.Ordinal))
                {
                    Settings.AuthenticationProvider = AuthenticationProvider.Mdm;
                }
            }
        }

        /// <inheritdoc/>
        public Task<bool> GetAndSetAllEndpoints(string url)
        => Uri.TryCreate(url, UriKind.Absolute, out var uri) ? GetAndSetEndpointsWithServerInfo(uri) : Task.FromResult(false);

        /// <inheritdoc/>
        public async Task<bool> GetAndSetTemplatedEndpoints(string url)
        {
            try
            {
                // Reports only whether the authenticated endpoints call returned a success status.
                // It reads no body and changes no settings. new Uri throws for a null or relative
                // url, and the catch turns that into false.
                return (await ServiceConfigApi.GetAllEndpointsAuth(new Uri(url)))?.IsSuccessStatusCode == true ? true : false;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(GetAndSetTemplatedEndpoints));
            }

            return false;
        }

        /// <inheritdoc/>
        public async Task GetAndSetAwServerInfoAsync()
        {
            try
            {
                // Server info replaces IdentityProvider and Workspace wholesale. Within an
                // existing Mdm it overwrites only the API server URL, organization group id and
                // device services URL, leaving the fields set by GetAndSetAdapterInfoAsync in
                // place.
                var response = await ServiceConfigApi.GetAwServerInfoAsync();
                if (response?.IsSuccessStatusCode == true)
                {
                    var result = await response?.Content?.ReadAsStringAsync() ?? string.Empty;
                    var adapterDetails = Settings.GreenBoxAdapter;
                    var deserialized = JsonConvert.DeserializeObject<AdapterDetails>(result ?? string.Empty);
                    if (adapterDetails == null)
                    {
                        adapterDetails = deserialized;
                    }
                    else
                    {
                        adapterDetails.IdentityProvider = deserialized.IdentityProvider;
                        adapterDetails.Workspace = deserialized.Workspace;
                        if (adapterDetails.Mdm == null)
                        {
                            adapterDetails.Mdm = deserialized.Mdm;
                        }
                        else
                        {
                            adapterDetails.Mdm.ApiServerUrl = deserialized.Mdm.ApiServerUrl;
                            adapterDetails.Mdm.OrganizationGroupId = deserialized.Mdm.OrganizationGroupId;
                            adapterDetails.Mdm.DeviceServicesUrl = deserialized.Mdm.DeviceServicesUrl;
                        }
                    }

                    Settings.GreenBoxAdapter = adapterDetails;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(GetAndSetAwServerInfoAsync));
            }
        }

        /// <inheritdoc/>
        public async Task SetHubHydraEnabled()
        {
            try
            {
                // Fetches endpoints from the configured GreenBoxEndpoints.ApiUrl and discards the
                // bool result. Unlike GetAndSetEndpointsWithServerInfo, it does not fetch server
                // info afterwards.
                await GetAndSetAllEndpointsInternal(new Uri(GreenBoxEndpoints.ApiUrl));
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(SetHubHydraEnabled));
            }
        }

        /// <summary>
        /// Returns true as soon as the endpoints step succeeds. GetAndSetAwServerInfoAsync catches
        /// its own exceptions, so a failed server-info merge still yields true here.
        /// </summary>
        private async Task<bool> GetAndSetEndpointsWithServerInfo(Uri uri)
        {
            try
            {
                if (await GetAndSetAllEndpointsInternal(uri))
                {
                    await GetAndSetAwServerInfoAsync();
                    return true;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(GetAndSetEndpointsWithServerInfo));
            }

            return false;
        }

        private async Task<bool> GetAndSetAllEndpointsInternal(Uri uri)
        {
            try
            {
                var response = await ServiceConfigApi.GetAllEndpoints(uri);
                if (response?.IsSuccessStatusCode == true)
                {
                    // A JSON body of "null" deserializes to null, which skips the settings update
                    // and returns false.
                    var apiEndpoints = JsonConvert.DeserializeObject<ApiEndpoints>(await response.Content.ReadAsStringAsync());
                    if (apiEndpoints != null)
                    {
                        // A missing or null flag in the response counts as false.
                        Settings.StandardMediaTypeSupported = apiEndpoints.StandardMediaTypeSupported ?? false;
                        logger.LogInformation("Server capability: StandardMediaTypeSupported = {StandardMediaTypeSupported}", Settings.StandardMediaTypeSupported);

                        // Null if any link level is absent, and that null replaces any earlier
                        // stored URL.
                        Settings.NotificationEngagementAnalyticsUrl = apiEndpoints.EndpointLinks?.NotificationEngagementAnalytics?.href;

                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(GetAndSetAllEndpointsInternal));
            }

            return false;
        }
    }
}
