/*
 * Relays enrollment requests and events from the agent to the Hub app through a communication
 * handler, and turns the app's replies into results or exceptions. Every send first waits up to
 * five minutes for the app to report ready. The generic SendMessageAsync returns the raw reply or
 * throws when none arrives. The enrollment overload adds checks on the reply's action, and
 * GetCheckoutUserResponseAsync wraps that overload with the shared named semaphore and a UI
 * launch. Both PublishEventAsync overloads are one-way and log failures instead of throwing.
 */
namespace EvviNo.Hub.Win32Agent.ClientCommunication
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities.UserInterface;

    using EvviNo.Hub.Common;

    using Microsoft.Extensions.Logging;

    using Client;
    using Win32Agent.Common.Error.CustomException;
    using Sdk.ClientPlatform.CommonUtilities;

    public class PostEnrollmentUiHandler : IHandlePostEnrollmentUi
    {
        #region Public Fields

        /// <summary>
        /// GDPRUiHandler opens a semaphore with this same text, so both classes share one slot
        /// within the current session.
        /// </summary>
        public const string GlobalSemaphoreName = "Local\\PostEnrollmentIntelligentHubEnrollmentMutex";
        #endregion

        #region Private Fields

        private readonly System.Threading.Semaphore postEnrollmentUiLock;
        private readonly IHandleCommunication handleCommunication;

        private readonly IProcessCancellationProvider processCancellationProvider;

        private readonly IInitializeUserInterface uiInitializationHandler;

        private readonly ILogger<PostEnrollmentUiHandler> logger;
        #endregion

        #region Constructor

        public PostEnrollmentUiHandler(
            IHandleCommunication handleCommunication,
            IProcessCancellationProvider processCancellationProvider,
            IInitializeUserInterface uiInitializationHandler,
            ILogger<PostEnrollmentUiHandler> logger)
        {
            this.handleCommunication = handleCommunication;
            this.postEnrollmentUiLock = new System.Threading.Semaphore(initialCount: 1, maximumCount: 1, GlobalSemaphoreName);

            this.processCancellationProvider = processCancellationProvider;
            this.uiInitializationHandler = uiInitializationHandler;

            this.logger = logger;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Starting communication is delegated to the communication handler, which every send below
        /// goes through.
        /// </summary>
        public Task StartAsync(CancellationToken cancellation)
        {
            return this.handleCommunication.StartAsync(cancellation);
        }

        public async Task<HubApi.Enrollment.EnrollmentResponse> GetCheckoutUserResponseAsync(
            HubApi.Enrollment.EnrollmentRequest enrollmentRequest)
        {
            var releaseNeeded = false;
            try
            {
                // Waits on the slot shared with GDPRUiHandler's consent flow; releaseNeeded
                // records whether it was taken.
                releaseNeeded = await this.postEnrollmentUiLock
                        .WaitOneAsync(this.processCancellationProvider.Cancellation).ConfigureAwait(true);

                // A failed wait returns an empty response instead of throwing, so the UI is not
                // launched and the caller gets a default-valued reply.
                if (!releaseNeeded)
                {
                    this.logger.LogError("Failed to fetch checkout information.");
                    return new HubApi.Enrollment.EnrollmentResponse();
                }

                // Wait till hub client communication server up.
                await this.uiInitializationHandler.LaunchHubUiAsync(new LaunchParameters()).ConfigureAwait(true);

                // The UserCanceled and Failure checks in the overload below apply here. Their
                // exceptions leave through the finally block, which still releases the slot.
                return await this.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentRequest).ConfigureAwait(true);
            }
            finally
            {
                if (releaseNeeded)
                {
                    this.postEnrollmentUiLock.Release();
                }
            }
        }

        public async Task PublishEventAsync(string message)
        {
            try
            {
                this.logger.LogDebug("Sending {name} Request ", message);

                // If the app is not ready within five minutes, the event is dropped without a log
                // entry. Failures while publishing are logged and swallowed, so callers never see
                // an exception from this method.
                if (await this.uiInitializationHandler.WaitHubAppReadyAsync(TimeSpan.FromMinutes(5)).ConfigureAwait(false))
                {
                    await this.handleCommunication.PublishEventAsync(message).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to send message on Hub Client Communication");
            }
        }

        public async Task PublishEventAsync<T>(string message, T request)
        {
            try
            {
                // Works like the overload above, except that it logs the request's type name
                // instead of the message.
                this.logger.LogDebug("Sending {name} Request ", typeof(T).Name);

                if (await this.uiInitializationHandler.WaitHubAppReadyAsync(TimeSpan.FromMinutes(5)).ConfigureAwait(false))
                {
                    await this.handleCommunication.PublishEventAsync(message, request).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to send message on Hub Client Communication");
            }
        }

        public async Task<HubApi.Enrollment.EnrollmentResponse> SendMessageAsync(string message, HubApi.Enrollment.EnrollmentRequest request)
        {
            var response = await this.SendMessageAsync<HubApi.Enrollment.EnrollmentRequest, HubApi.Enrollment.EnrollmentResponse>(message, request).ConfigureAwait(false);
            // Replies are checked in order: a user cancellation becomes UserCanceledException, and
            // a failure becomes UIErrorException carrying the app's error text, or a fixed text
            // when that is blank. Any other action is returned as it came.
            if (response.Action == HubApi.Enrollment.StepAction.UserCanceled)
            {
                throw new UserCanceledException("Enrollment canceled by user");
            }

            if (response.Action == HubApi.Enrollment.StepAction.Failure)
            {
                if (!String.IsNullOrWhiteSpace(response.ErrorMessage))
                {
                    throw new UIErrorException(response.ErrorMessage);
                }

                throw new UIErrorException("Unknown Error occured");
            }

            return response;
        }

        public async Task<TResponse> SendMessageAsync<TRequest, TResponse>(string message, TRequest request)
        {
            // Starts as default, so a timeout or a caught exception leaves it null for a
            // reference-type response and triggers the check below. For a value-type TResponse the
            // default is not null, so that check cannot fire.
            TResponse response = default(TResponse);
            try
            {
                this.logger.LogDebug("Sending {requestType} Request ", typeof(TRequest).Name);

                if (await this.uiInitializationHandler.WaitHubAppReadyAsync(TimeSpan.FromMinutes(5)).ConfigureAwait(false))
                {
                    response = await this.handleCommunication.PublishRequestAsync<TRequest, TResponse>(message, request)
                            .ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // An error from the wait or the request is logged here. The caller then sees
                // RequestNotHandledException from the null check below instead of the original
                // exception.
                this.logger.LogError(exception, "Failed to send message on Hub Client Communication");
            }

            if (response == null)
            {
                throw new RequestNotHandledException("Request Not Handled by any client");
            }

            return response;
        }
        #endregion
    }
}
