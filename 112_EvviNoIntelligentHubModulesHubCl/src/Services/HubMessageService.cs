using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services
{
    /// <summary>
    /// This is hub message service
    /// </summary>
    public class HubMessageService : IHubMessageService, IDisposable
    {
        // Tracks whether Dispose has been called.
        private bool disposedValue;

        /// <summary>
        /// This is background task
        /// </summary> 
        internal Task HubMessageTask;

        /// <summary>
        /// This is hub message service constructor
        /// </summary>
        /// <param name="logger">This is logger</param>
        /// <param name="hubMessageQueue">This is hub message queue</param>
        /// <param name="hubMessageHandlerFactory">This is hub message handler factory</param>
        /// <param name="messenger">This is messenger</param>
        public HubMessageService(ILogger<HubMessageService> logger, IHubMessageQueue hubMessageQueue, IHubMessageHandlerFactory hubMessageHandlerFactory, IMessenger messenger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubMessageQueue, nameof(hubMessageQueue));
            Validator.ValidateObject(hubMessageHandlerFactory, nameof(hubMessageHandlerFactory));
            Validator.ValidateObject(messenger, nameof(messenger));

            Logger = logger;
            HubMessageQueue = hubMessageQueue;
            HubMessageHandlerFactory = hubMessageHandlerFactory;
            Messenger = messenger;

            // The background loop starts during construction, so a queued request can be handled
            // as soon as the instance exists; the dependencies must be assigned before this call.
            Start();
        }

        /// <summary>
        /// This is cancel token source
        /// </summary>
        internal CancellationTokenSource CancelTokenSource { get; set; }

        /// <summary>
        /// This is hub message queue interface
        /// </summary>
        private IHubMessageQueue HubMessageQueue { get; }

        /// <summary>
        /// This is hub message handler factory
        /// </summary>
        private IHubMessageHandlerFactory HubMessageHandlerFactory { get; }

        /// <summary>
        /// This is messenger
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// This is logger
        /// </summary>
        private ILogger<HubMessageService> Logger { get; }

        /// <summary>
        /// This method is used to start the background task
        /// </summary>
        private void Start()
        {
            // The token source is created before the task starts because the loop reads
            // CancelTokenSource.Token on its first wait.
            CancelTokenSource = new CancellationTokenSource();
            HubMessageTask = RetrieveHubMessageQueueTask();
        }

        /// <summary>
        /// This method is used to stop background task
        /// </summary>
        internal async Task StopAsync()
        {
            // Cancel first, then await the loop so it sees the token and leaves
            // WaitForNextRequest; only after that are the task and the token source disposed.
            using (CancelTokenSource)
            {
                CancelTokenSource.Cancel();
                using (HubMessageTask)
                {
                    await HubMessageTask.ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// This method is used to handle hub message queue
        /// </summary>
        internal void HandleHubMessageQueue()
        {
            try
            {
                // The loop ends when WaitForNextRequest returns false or throws
                // OperationCanceledException after StopAsync cancels the token.
                while (HubMessageQueue.WaitForNextRequest(CancelTokenSource.Token, out string requestId))
                {
                    // An id whose request can no longer be fetched is skipped without any response
                    // being sent.
                    if (HubMessageQueue.TryGetRequest(requestId, out HubMessage hubMessage))
                    {
                        try
                        {
                            // Any exception from looking up or running the handler is logged with
                            // its details and answered with a ClientError response carrying the
                            // request id, so the caller waiting in HandleHubMessage does not wait
                            // on it indefinitely.
                            var hubMessageHandler = HubMessageHandlerFactory.GetHandler(hubMessage.Name);
                            hubMessageHandler.HandleMessage(hubMessage);
                        }
                        catch (Exception ex) 
                        {
                            Logger.LogError(ex, "{name} - Handler not defined or failed", hubMessage.Name);
                            HubMessageQueue.SendResponse(requestId, new HubResponse() { Id = requestId, Status = MessageStatus.ClientError });

                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Logger.LogInformation("HubMessage Task is now cancelled");
            }
        }

        #region Handle Hub Message IPC

        /// <summary>
        /// This method is used to handle hub message
        /// </summary>
        /// <param name="hubMessage">This is hub message object</param>
        public async Task<HubResponse> HandleHubMessage(HubMessage hubMessage)
        {
            try
            {
                // StopNotifyEvent is sent before validation, so even a malformed request triggers
                // it.
                Messenger.Send(new StopNotifyEvent());

                if (hubMessage == null || string.IsNullOrEmpty(hubMessage.Name))
                {
                    // A null message or empty name is rejected before anything is queued, so there
                    // is no entry to delete.
                    return new HubResponse() { Status = MessageStatus.MalformedRequest };
                }

                Logger.LogCritical(" Received Request {id}, {name}", hubMessage.Id, hubMessage.Name);
                Logger.LogInformation("Received Request {id}, {message}", hubMessage.Id, hubMessage.ToString());

                RequestRecord<HubMessage> hubRequest = new RequestRecord<HubMessage>(hubMessage.Id, hubMessage.Name, hubMessage);
                ResponseRecord<HubResponse> responseRecord = new ResponseRecord<HubResponse>(hubMessage.Id);
                // The request is answered by the background loop; this call only waits for the
                // response the handler stores under the same id.
                if (HubMessageQueue.TryAddToQueue(hubMessage.Id, hubMessage.Name, hubRequest, responseRecord))
                {
                    // If WaitForResponse reports no response, or the response cannot be read,
                    // control falls through to the ClientError path below.
                    bool IsResponseAvailable = await HubMessageQueue.WaitForResponse(hubMessage.Id).ConfigureAwait(false);

                    if (IsResponseAvailable && HubMessageQueue.TryGetResponse(hubMessage.Id, out HubResponse hubResponse))
                    {
                        // The entry is removed once the response has been read, so the id can be
                        // reused and the queue does not grow.
                        HubMessageQueue.TryDelete(hubMessage.Id);

                        Logger.LogInformation("Send response with id: {id}", hubMessage.Id);

                        // Status is set to Success here unless the stored response reports
                        // ClientError.
                        if (hubResponse.Status != MessageStatus.ClientError)
                        {
                            hubResponse.Status = MessageStatus.Success;
                        }

                        return hubResponse;
                    }
                }

                // This also runs when TryAddToQueue fails, for example on a duplicate id; a failed
                // delete is ignored.
                HubMessageQueue.TryDelete(hubMessage.Id);
                Logger.LogWarning("Send null response with id: {id} ClientError", hubMessage.Id);

                return new HubResponse() { Status = MessageStatus.ClientError };
            }
            catch (OperationCanceledException ex)
            {
                // Every failure path returns ClientError and removes the queue entry, so the
                // caller always receives a response object.
                HubMessageQueue.TryDelete(hubMessage.Id);
                Logger.LogWarning(ex, "Send null response with id: {id}", hubMessage.Id);
                return new HubResponse() { Status = MessageStatus.ClientError };
            }
            catch (Exception ex)
            {
                HubMessageQueue.TryDelete(hubMessage.Id);
                Logger.LogError(ex, "Send null response with id: {id}", hubMessage.Id);
                return new HubResponse() { Status = MessageStatus.ClientError };
            }
        }

        /// <summary>
        /// This method is used to handle hub event
        /// </summary>
        /// <param name="hubMessage">This is hub message object</param>
        public void HandleHubEvent(HubMessage hubMessage)
        {
            // Logged before the null check, so the null-conditional operators keep this from
            // throwing on a null message.
            Logger.LogInformation("Received Request {Id}, {Message}", hubMessage?.Id, hubMessage?.ToString());

            try
            {
                Messenger.Send(new StopNotifyEvent());
                if (hubMessage == null || string.IsNullOrEmpty(hubMessage.Name))
                {
                    return;
                }

                Logger.LogCritical("Received Request {ID}, {Name}", hubMessage.Id, hubMessage.Name);

                // Events are handled inline on the caller's thread, with no queue and no response.
                var hubMessageHandler = HubMessageHandlerFactory.GetHandler(hubMessage.Name);
                hubMessageHandler.HandleMessage(hubMessage);
            }
            catch (Exception ex)
            {
                // A null message gets no error log; a missing handler is only logged and never
                // rethrown.
                if (hubMessage != null)
                {
                    Logger.LogError(ex, "{Name} Handler Undefined", hubMessage.Name);
                }
            }
        }

        #endregion

        #region Handle Hub Data Change

        /// <summary>
        /// This is a method to handle data change
        /// </summary>
        public async Task HandleHubDataChange<T>(string messageid, string cacheName, string dataName, string datahash, T data)
        {
            try
            {
                Messenger.Send(new StopNotifyEvent());
                // Null data or an empty message id is dropped silently; cacheName and dataName are
                // not checked, and datahash is not used.
                if (data == null || string.IsNullOrEmpty(messageid))
                {
                    return;
                }

                Logger.LogCritical("Received Hub Data Change {id}, {cacheName}", messageid, cacheName);
                // The handler is chosen by the data type T, not by cacheName.
                await HubMessageHandlerFactory.GetHandler<T>().HandleDataChangeAsync(messageid, cacheName, data).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "{cacheName} Handler Undefined", cacheName);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This is a method to retrieve hub message queue task
        /// </summary>
        private Task RetrieveHubMessageQueueTask()
        {
            return Task.Run(HandleHubMessageQueue);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// This is a protected method to dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Blocks until the loop task has finished; the flag makes repeated Dispose calls a
                // no-op.
                StopAsync().GetAwaiter().GetResult();
                disposedValue = true;
            }
        }


        /// <summary>
        /// This is a method to dispose which calls internal dispose protected method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
