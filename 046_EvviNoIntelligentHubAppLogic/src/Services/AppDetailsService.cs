/*
 * Fetches the details of one app through the details API and turns every failure into a null
 * result. A refresh-token invalid-grant failure also sends a TokenRefreshFailedEvent through the
 * messenger so subscribers can react, while any other exception is only logged. Every request uses
 * the token of one cancellation source owned by the service instance.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    ///<inheritdoc/>
    public class AppDetailsService : IAppDetailsService
    {
        private readonly IMessenger messenger;
        private readonly IAppDetailsApi appDetailsApi;
        private readonly ILogger<AppDetailsService> logger;

        /// <summary>
        /// Created once per instance, and its token is passed to every request. A
        /// CancellationTokenSource cannot be reset, so cancelling it also cancels every later call
        /// on this instance.
        /// </summary>
        internal CancellationTokenSource DownloadToken { get; } = new CancellationTokenSource();

        //Constructor
        public AppDetailsService(ILogger<AppDetailsService> logger, IMessenger messenger, IAppDetailsApi appDetailsApi)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(appDetailsApi, nameof(appDetailsApi));

            this.logger = logger;
            this.messenger = messenger;
            this.appDetailsApi = appDetailsApi;
        }

        /// <summary>
        /// Get App details
        /// </summary>
        /// <returns>AppDetails</returns>
        public async Task<AppDetails> GetAppDetailsAsync(string appId)
        {
            try
            {
                var appDetails = await appDetailsApi.GetAppDetailsAsync(appId, DownloadToken.Token)
                                                            .ConfigureAwait(false);

                return appDetails;
            }
            catch (RefreshTokenInvalidGrantException ex)
            {
                logger.LogError(ex, "Refresh Token Invalid Exception");
                // Do not catch any exception from sending message.
                // All subscribers should be handling this event on the UI thread.
                messenger.Send(new TokenRefreshFailedEvent(true));
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, nameof(GetAppDetailsAsync));
            }
            return null;
        }
    }
}
