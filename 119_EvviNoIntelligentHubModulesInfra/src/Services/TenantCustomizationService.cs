/*
 * Fetches tenant feature customization from the API and compares it with the copy cached in
 * IAppSettings. When it has changed, the service stores the new response, marks customization as
 * available and broadcasts a TenantCustomizationsChangedEvent. GetTenantCustomizationInfoAsync
 * wraps GetTenantCustomizationInternalAsync and falls back to the cached response when an
 * exception reaches it. The three token exceptions make the inner method return null instead of
 * the cache, and an invalid-grant refresh error also sends a TokenRefreshFailedEvent. Disposal
 * only sets a flag.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <summary>
    /// This class will provide all necessary tenant branding loading operations.
    /// </summary>
    /// <seealso cref="IDisposable" />
    /// <seealso cref="ITenantCustomizationService" />
    public class TenantCustomizationService : ITenantCustomizationService, IDisposable
    {
        /// <summary>
        /// Read only by Dispose(bool), where it makes repeated disposal do nothing.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Initializes <see cref="TenantCustomizationService"/>
        /// </summary>
        /// <param name="logger">Logger for logging</param>
        /// <param name="tenantCustomizationApi">API for interacting with platform</param>
        /// <param name="appSettings">For saving app configurations</param>
        public TenantCustomizationService(
            ILogger<TenantCustomizationService> logger,
            IFeatureCustomizationApi tenantCustomizationApi,
            IAppSettings appSettings,
            IMessenger messenger)
        {
            // Each dependency is checked immediately before it is stored.
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;

            Validator.ValidateObject(tenantCustomizationApi, nameof(tenantCustomizationApi));
            TenantCustomizationApi = tenantCustomizationApi;

            Validator.ValidateObject(appSettings, nameof(appSettings));
            AppSettings = appSettings;

            Validator.ValidateObject(messenger, nameof(messenger));
            Messenger = messenger;
        }

        /// <inheritdoc/>
        public IMessenger Messenger { get; }

        private IAppSettings AppSettings { get; set; }

        private ILogger<TenantCustomizationService> logger { get; }

        private IFeatureCustomizationApi TenantCustomizationApi { get; }

        /// <summary>
        /// Dispose all objects owned by current instance.
        /// </summary>
        public void Dispose()
        {
            // Follows the dispose pattern: the virtual overload does the work, and
            // SuppressFinalize stops a finalizer from running for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        public async Task<FeatureCustomizationResponse> GetTenantCustomizationInfoAsync()
        {
            try
            {
                // A null result from the inner method, produced by token failures, is passed
                // through as is and is not replaced by the cached response.
                return await GetTenantCustomizationInternalAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(GetTenantCustomizationInfoAsync));
            }

            return AppSettings.TenantCustomizationResponse;
        }

        /// <inheritdoc/>
        internal async Task<FeatureCustomizationResponse> GetTenantCustomizationInternalAsync()
        {
            try
            {
                var response = await TenantCustomizationApi.CallFeatureCustomizationApiAsync().ConfigureAwait(continueOnCapturedContext: false);

                if (response.IsSuccessStatusCode)
                {
                    // A missing content body is deserialized from an empty string.
                    var featureCustomizationResponse = JsonConvert.DeserializeObject<FeatureCustomizationResponse>(await response.Content?.ReadAsStringAsync() ?? string.Empty);

                    // The change status is built from the cached response and the new one.
                    // Settings are written and the event is sent only when
                    // TenantCustomizationChanged reports true, so an unchanged response causes
                    // neither.
                    TenantCustomizationChangeStatus tenantCustomizationChangeStatus = new TenantCustomizationChangeStatus(AppSettings.TenantCustomizationResponse, featureCustomizationResponse);
                    if (tenantCustomizationChangeStatus.TenantCustomizationChanged())
                    {
                        // The settings are updated before Send, so subscribers that read
                        // AppSettings while handling the event already see the new response.
                        AppSettings.TenantCustomizationResponse = featureCustomizationResponse;
                        AppSettings.IsTenantCustomizationAvailable = true;
                        Messenger.Send(new TenantCustomizationsChangedEvent(tenantCustomizationChangeStatus));
                    }
                }
                else
                {
                    // A non-success status is logged as critical, and the method then returns the
                    // cached response unchanged.
                    logger.LogCritical("{StatusCode}", response.StatusCode.ToString());
                }
            }
            catch (RefreshTokenInvalidGrantException exception)
            {
                logger.LogError(exception, nameof(GetTenantCustomizationInternalAsync));
                Messenger.Send(new TokenRefreshFailedEvent(true));
                return null;
            }
            catch (InvalidSuiteTokenException suiteTokenException)
            {
                logger.LogError(suiteTokenException, nameof(GetTenantCustomizationInternalAsync));
                return null;
            }
            catch (InvalidUserCatalogContextTokenException userCatalogContextTokenException)
            {
                logger.LogError(userCatalogContextTokenException, nameof(GetTenantCustomizationInternalAsync));
                return null;
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(GetTenantCustomizationInternalAsync));
            }

            // After a changed response this returns the new value just cached. After an unchanged
            // response, a non-success status or a general exception, it returns whatever was
            // cached before the call.
            return AppSettings.TenantCustomizationResponse;
        }

        /// <inheritdoc cref="IDisposable"/>
        protected virtual void Dispose(bool disposing)
        {
            // Only the flag is flipped and no resources are released, so a second call does
            // nothing.
            if (!isDisposed)
            {
                isDisposed = true;
            }
        }
    }
}
