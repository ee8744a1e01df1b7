/*
 * Answers "RefreshAppDetails" hub requests by refreshing the details of either an application or a
 * targeted system update, and waits a bounded time for the result. OnStartup stores the client and
 * registers the handler, so it must run before any request arrives. The handler parses the
 * request, checks the feature gate for the requested resource type and runs the matching handler
 * on the thread pool. It maps the (success, status) result to OK, to InternalServerError with the
 * status text, or to NoContent when the wait runs out.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using Extensions = EvviNo.Hub.Sdk.ClientPlatform.Api.Extensions;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Common;
using VELVEREN.Win32.Utilities.TSU;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppDetails
{
    public class AppDetailsPlugin : IWin32Agent
    {
        /// <summary>
        /// Wait used when the request's ResponseTimeout is 0.
        /// </summary>
        private const uint DefaultTimeoutSeconds = 30;

        private readonly ILogger<AppDetailsPlugin> logger;
        private readonly IAppDetailsHandler appDetailsHandler;
        private readonly ITargetedSystemUpdateDetailsHandler targetedSystemUpdateDetailsHandler;
        private readonly ITargetedSystemUpdateUtility targetedSystemUpdateUtility;

        /// <summary>
        /// Set only in OnStartup and null until then.
        /// </summary>
        public IClient Client { get; private set; }
        public string Name => "AppDetailsPlugin";

        public AppDetailsPlugin(
            ILogger<AppDetailsPlugin> logger,
            IAppDetailsHandler appDetailsHandler,
            ITargetedSystemUpdateDetailsHandler targetedSystemUpdateDetailsHandler,
            ITargetedSystemUpdateUtility targetedSystemUpdateUtility)
        {
            this.logger = logger;
            this.appDetailsHandler = appDetailsHandler;
            this.targetedSystemUpdateDetailsHandler = targetedSystemUpdateDetailsHandler;
            this.targetedSystemUpdateUtility = targetedSystemUpdateUtility;
        }

        public Task OnStartup(IClient client)
        {
            logger.LogDebug("AppDetailsPlugin OnStartup().");
            Client = client;
            return client.RegisterRequestHandlerAsync(this, "RefreshAppDetails", HandleRefreshAppDetailsAsync);
        }

        public async Task<HubResponse> HandleRefreshAppDetailsAsync(HubMessage request)
        {
            logger.LogDebug("Received request to refresh app or targeted system update details: {Request}", request.ToString());

            HubResponse response = new HubResponse();

            try
            {
                // Content that cannot be read as RefreshAppDetails gives null and a Badrequest
                // response, without calling either handler.
                RefreshAppDetails refreshAppDetails = request.Content.ExtractValue<RefreshAppDetails>(null);
                if (refreshAppDetails == null)
                {
                    logger.LogError("Fail to get the RefreshAppDetails message content.");
                    return new HubResponse { Status = MessageStatus.Badrequest };
                }

                // For example, ResponseTimeout 0 waits 30 seconds, while ResponseTimeout 5 waits 5
                // seconds.
                var timeoutSeconds = refreshAppDetails.ResponseTimeout != 0 ? refreshAppDetails.ResponseTimeout : DefaultTimeoutSeconds;

                Task<(bool, VELVEREN.Win32.Agent.Entity.AppMetadata.AppStatus)> refreshTask;
                if (refreshAppDetails.ResourceType == RefreshDetailsResourceType.App)
                {
                    if (!await appDetailsHandler.IsRefreshDetailsEnabledAsync().ConfigureAwait(false))
                    {
                        logger.LogInformation("The feature is not enabled or current server version does not support refreshing app details.");
                        return new HubResponse { Status = MessageStatus.Badrequest };
                    }
                    // Task.Run starts the refresh on the thread pool, so synchronous work before
                    // its first await does not delay the timed wait below.
                    refreshTask = Task.Run(async () => await appDetailsHandler.HandleRefreshAppDetailsAsync(refreshAppDetails).ConfigureAwait(false));
                }
                else if (refreshAppDetails.ResourceType == RefreshDetailsResourceType.TargetedSystemUpdate)
                {
                    if (!await targetedSystemUpdateUtility.IsTargetedSystemUpdateEnabledAsync().ConfigureAwait(false))
                    {
                        logger.LogInformation("The feature is not enabled or current server version does not support refreshing targeted system update details.");
                        return new HubResponse { Status = MessageStatus.Badrequest };
                    }
                    refreshTask = Task.Run(async () => await targetedSystemUpdateDetailsHandler.HandleRefreshTargetedSystemUpdateDetailsAsync(refreshAppDetails).ConfigureAwait(false));
                }
                else
                {
                    logger.LogError("Unknown ResourceType {ResourceType} in RefreshAppDetails request.", refreshAppDetails.ResourceType);
                    return new HubResponse { Status = MessageStatus.Badrequest };
                }

                // Whichever task finishes first ends the wait. Neither the delay nor the refresh
                // is cancelled.
                await Task.WhenAny(
                    refreshTask,
                    Task.Delay(TimeSpan.FromSeconds(timeoutSeconds))).ConfigureAwait(false);

                // IsCompleted is also true for a faulted task; reading Result then throws, and the
                // catch below turns that into InternalServerError.
                if (refreshTask.IsCompleted)
                {
                    if (refreshTask.Result.Item1)
                    {
                        response.Status = MessageStatus.OK;
                        logger.LogInformation("Succeeded to refresh content manifest for resource type {ResourceType} with Identifier {ProductCode}.",
                            refreshAppDetails.ResourceType.ToString(),
                            refreshAppDetails.ProductCode);
                    }
                    else
                    {
                        response.Status = MessageStatus.InternalServerError;
                        // Item2 is the AppStatus reported by the handler, sent back as text so the
                        // caller can see why the refresh failed.
                        response.Content = Helpers.ToHubData(refreshTask.Result.Item2.ToString());
                        logger.LogInformation("Failed to retrieve content manifest from server or refresh it by SFD for for resource type {ResourceType} with Identifier {ProductCode}.",
                            refreshAppDetails.ResourceType.ToString(),
                            refreshAppDetails.ProductCode);
                    }
                }
                else
                {
                    // On timeout the refresh keeps running in the background, and the caller gets
                    // NoContent instead of a final result.
                    refreshTask.Forget();
                    response.Status = MessageStatus.NoContent;
                    logger.LogDebug("Waiting to refresh content manifest {timeoutSeconds}s timed out.", timeoutSeconds);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a faulted refresh task, ends as
                // InternalServerError with no content.
                response.Status = MessageStatus.InternalServerError;
                logger.LogError(ex, "Error while refreshing content manifest details.");
            }

            return response;
        }
    }
}
