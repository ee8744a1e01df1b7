/*
 * Reads a diagnostic logging flag over HTTP and sets up the named HTTP clients used to call
 * outside services. Each configure method pulls a base URL and a millisecond timeout from injected
 * options, sets a JSON Accept header and falls back to a fixed timeout when none is set. The
 * private WithToken helpers attach one of those methods to a client builder together with a
 * handler resolved as DelegatingHandler, and Mapping ties each ClientNames constant to its helper.
 * LoadDiagnosticLoggingStatusAsync sends a relative path, so it relies on a client whose
 * BaseAddress is already set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.Configuration;
using LanvaRen.UEM.DesiredStateManagement.Exception;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Client
{
    public static class HttpClientExtensions
    {
        /// <summary>
        /// Sends a GET to a relative settings path and turns the reply into a bool. A non-success
        /// status throws UemApiErrorException carrying the numeric code and the raw body. On
        /// success the body is read as JSON with one string field, and the result is true only when
        /// that field parses as true, so a missing field, a null value or text such as "yes" all
        /// give false. Example: {"diagnostics_logging_enabled":"True"} returns true because
        /// bool.TryParse ignores case.
        /// </summary>
        public static async Task<bool> LoadDiagnosticLoggingStatusAsync(this HttpClient @this, CancellationToken cancellationToken)
        {
            // Note with the .ConfigureAwait(false), we promise not to touch any field and property
            // so that it will avoid syncronization context on calling thread.
            using HttpResponseMessage response = await @this.GetAsync("settings/logging?service_name=DESIRED_STATE_MANAGEMENT", cancellationToken).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                var statusCode = (int)response.StatusCode;
                // The error body is read before throwing so the exception can report what the
                // service returned.
                var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new UemApiErrorException(statusCode, responseString);
            }

            var responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Used only as a type template for DeserializeAnonymousType; its empty value is never
            // returned.
            var anonymousObject = new
            {
                diagnostics_logging_enabled = string.Empty
            };

            // A body of JSON null gives a null result, which the null-conditional access below
            // handles.
            var result = JsonConvert.DeserializeAnonymousType(responseBody, anonymousObject);

            // The parse result is discarded: on failure the out value is false, which becomes the
            // answer.
            _ = bool.TryParse(result?.diagnostics_logging_enabled, out var diagnosticLoggingEnabled);

            return diagnosticLoggingEnabled;
        }
    }

    public static class HttpClientRegistry
    {
        #region Custom configuration method

        /// <summary>
        /// Chooses between two UEM API base URLs using FeatureConfiguration:IncrementalHostingMode;
        /// the flag counts only when its text parses as true, so a missing key or any other text
        /// selects UemApiBaseUrl. Example: "TRUE" picks UemApiBaseUrlIncrementalHosting.
        /// </summary>
        public static void ConfigureUemApiClient(IServiceProvider services, HttpClient client)
        {
            var featureConfiguration = services.GetService<IConfiguration>();
            _ = bool.TryParse(featureConfiguration["FeatureConfiguration:IncrementalHostingMode"], out var incrementalHostingMode);

            var url = incrementalHostingMode ? services.GetService<IOptions<UrlConfiguration>>()?.Value?.UemApiBaseUrlIncrementalHosting :
                                               services.GetService<IOptions<UrlConfiguration>>()?.Value?.UemApiBaseUrl;
            var uemApiTimeout = services.GetService<IOptions<OutboundTimeoutConfiguration>>()?.Value?.UemApiTimeout;

            // A missing URL throws InvalidOperationException while the client is being set up; new
            // Uri also throws if the text is not an absolute URI.
            client.BaseAddress = new Uri(url ?? throw new InvalidOperationException("App configuration missing UEM API base URL."));
            // TryAddWithoutValidation adds the header without format checks and does not throw if
            // it cannot be added.
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            // The configured value is milliseconds; null, zero or negative falls back to 2000.
            // Example: 3500 gives a 3.5 second timeout, -1 gives 2 seconds. The lifted comparison
            // is false for null, and HasValue guards the read of Value.
            client.Timeout = TimeSpan.FromMilliseconds(uemApiTimeout.HasValue && uemApiTimeout > 0 ? uemApiTimeout.Value : 2000);
        }

        /// <summary>
        /// Configuration API client configuration done here.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="client"></param>
        public static void ConfigureConfigurationApiClient(IServiceProvider services, HttpClient client)
        {
            // Same pattern as the UEM client but with a single URL and no hosting-mode switch; the
            // timeout fallback is 2000 ms.
            var url = services.GetService<IOptions<UrlConfiguration>>()?.Value?.ConfigApiBaseUrl;
            var configurationApiTimeout = services.GetService<IOptions<OutboundTimeoutConfiguration>>()?.Value?.ConfigApiTimeout;

            client.BaseAddress = new Uri(url ?? throw new InvalidOperationException("App configuration missing remote configuration store API base URL."));
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            client.Timeout = TimeSpan.FromMilliseconds(configurationApiTimeout.HasValue && configurationApiTimeout > 0 ? configurationApiTimeout.Value : 2000);
        }

        /// <summary>
        /// Device State client configuration done here.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="client"></param>
        public static void ConfigureDeviceStateClient(IServiceProvider services, HttpClient client)
        {
            var url = services.GetService<IOptions<UrlConfiguration>>()?.Value?.DeviceStateBaseUrl;
            var deviceStateTimeout = services.GetService<IOptions<OutboundTimeoutConfiguration>>()?.Value?.DeviceStateTimeout;

            client.BaseAddress = new Uri(url ?? throw new InvalidOperationException("App configuration missing Device State API base URL."));
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            // Falls back to 5000 ms, the longest default among these clients.
            client.Timeout = TimeSpan.FromMilliseconds(deviceStateTimeout.HasValue && deviceStateTimeout > 0 ? deviceStateTimeout.Value : 5000);
        }

        /// <summary>
        /// Sampling Service Provider configuration done here.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="client"></param>
        public static void ConfigureDeviceSamplingClient(IServiceProvider services, HttpClient client)
        {
            var url = services.GetService<IOptions<UrlConfiguration>>()?.Value?.DeviceSamplingBaseUrl;
            var deviceSamplingTimeout = services.GetService<IOptions<OutboundTimeoutConfiguration>>()?.Value?.DeviceSamplingTimeout;

            client.BaseAddress = new Uri(url ?? throw new InvalidOperationException("App configuration missing Device Sampling API base URL."));
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            // Falls back to 1000 ms when no positive timeout is configured.
            client.Timeout = TimeSpan.FromMilliseconds(deviceSamplingTimeout.HasValue && deviceSamplingTimeout > 0 ? deviceSamplingTimeout.Value : 1000);
        }

        /// <summary>
        /// Entitlement service Provider configuration done here.
        /// </summary>
        /// <param name="services"></param>
        /// <param name="client"></param>
        public static void ConfigureEntitlementServiceClient(IServiceProvider services, HttpClient client)
        {
            var url = services.GetService<IOptions<UrlConfiguration>>()?.Value?.EntitlementServiceBaseUrl;
            var entitlementTimeout = services.GetService<IOptions<OutboundTimeoutConfiguration>>()?.Value?.EntitlementServiceTimeout;

            client.BaseAddress = new Uri(url ?? throw new InvalidOperationException("App configuration missing Entitlement Service API base URL."));
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            // Falls back to 1000 ms, as do the sampling and user management clients.
            client.Timeout = TimeSpan.FromMilliseconds(entitlementTimeout.HasValue && entitlementTimeout > 0 ? entitlementTimeout.Value : 1000);
        }

        /// <summary>
        /// User Management Service Provider configuration done here.
        /// </summary>
        /// <param name="services">The service provider.</param>
        /// <param name="client">The HTTP client to configure.</param>
        public static void ConfigureUserManagementServiceClient(IServiceProvider services, HttpClient client)
        {
            var url = services.GetService<IOptions<UrlConfiguration>>()?.Value?.UserManagementServiceApiBaseUrl;
            var userManagementTimeout = services.GetService<IOptions<OutboundTimeoutConfiguration>>()?.Value?.UserManagementServiceApiTimeout;

            client.BaseAddress = new Uri(url ?? throw new InvalidOperationException("App configuration missing User Management Service API base URL."));
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            client.Timeout = TimeSpan.FromMilliseconds(userManagementTimeout.HasValue && userManagementTimeout > 0 ? userManagementTimeout.Value : 1000);
        }

        #endregion Custom configuration method

        #region HttpMessageBuilder method which has custom configuration

        /// <summary>
        /// Registers ConfigureUemApiClient to run when the named client is created, then adds a
        /// handler resolved from the container as DelegatingHandler to its pipeline; the helpers
        /// below repeat this with their own configure method.
        /// </summary>
        private static void ConfigureUemApiClientWithToken(IHttpClientBuilder builder)
        {
            builder.ConfigureHttpClient(ConfigureUemApiClient);
            builder.AddHttpMessageHandler<DelegatingHandler>();
        }
        private static void ConfigureConfigurationApiClientWithToken(IHttpClientBuilder builder)
        {
            builder.ConfigureHttpClient(ConfigureConfigurationApiClient);
            builder.AddHttpMessageHandler<DelegatingHandler>();
        }
        private static void ConfigureDeviceStateApiClientWithToken(IHttpClientBuilder builder)
        {
            builder.ConfigureHttpClient(ConfigureDeviceStateClient);
            builder.AddHttpMessageHandler<DelegatingHandler>();
        }
        private static void ConfigureEntitlementServiceApiClientWithToken(IHttpClientBuilder builder)
        {
            builder.ConfigureHttpClient(ConfigureEntitlementServiceClient);
            builder.AddHttpMessageHandler<DelegatingHandler>();
        }
        private static void ConfigureDeviceSamplingApiClientWithToken(IHttpClientBuilder builder)
        {
            builder.ConfigureHttpClient(ConfigureDeviceSamplingClient);
            builder.AddHttpMessageHandler<DelegatingHandler>();
        }

        /// <summary>
        /// Configure user management service api client with token
        /// </summary>
        ///<param name="builder">The HttpClientBuilder instance.</param>
        private static void ConfigureUserManagementServiceApiClientWithToken(IHttpClientBuilder builder)
        {
            builder.ConfigureHttpClient(ConfigureUserManagementServiceClient);
            builder.AddHttpMessageHandler<DelegatingHandler>();
        }
        #endregion HttpMessageBuilder method which has custom configuration

        /// <summary>
        /// nameof makes each constant's value equal to its identifier, so renaming a member also
        /// changes the client name string used as a Mapping key.
        /// </summary>
        public struct ClientNames
        {
            /// <summary>
            /// The UemApi clientName
            /// </summary>
            public const string UemApi = nameof(UemApi);

            /// <summary>
            /// The ConfigurationV1Api clientName
            /// </summary>
            public const string ConfigurationV1Api = nameof(ConfigurationV1Api);

            /// <summary>
            /// The DeviceStateApi clientName
            /// </summary>
            public const string DeviceStateApi = nameof(DeviceStateApi);

            /// <summary>
            /// The EntitlementService clientName
            /// </summary>
            public const string EntitlementServiceApi = nameof(EntitlementServiceApi);

            /// <summary>
            /// The DeviceSampling clientName
            /// </summary>
            public const string DeviceSamplingApi = nameof(DeviceSamplingApi);

            /// <summary>
            /// The User management service clientName
            /// </summary>
            public const string UserManagementServiceApi = nameof(UserManagementServiceApi);
        }

        /// <summary>
        /// Looked up by client name to get the action that configures that client's builder; the
        /// immutable copy cannot be altered by callers, and indexing with a name not listed throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, Action<IHttpClientBuilder>> Mapping = new Dictionary<string, Action<IHttpClientBuilder>>
        {
            { ClientNames.UemApi, ConfigureUemApiClientWithToken },
            { ClientNames.ConfigurationV1Api, ConfigureConfigurationApiClientWithToken },
            { ClientNames.DeviceStateApi, ConfigureDeviceStateApiClientWithToken },
            { ClientNames.EntitlementServiceApi, ConfigureEntitlementServiceApiClientWithToken },
            { ClientNames.DeviceSamplingApi, ConfigureDeviceSamplingApiClientWithToken },
            { ClientNames.UserManagementServiceApi, ConfigureUserManagementServiceApiClientWithToken },
        }.ToImmutableDictionary();
    }
}
