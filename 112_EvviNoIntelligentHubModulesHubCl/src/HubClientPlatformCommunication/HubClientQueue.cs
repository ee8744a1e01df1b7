/*
 * An in-memory request/response exchange keyed by string id. TryAddToQueue records a request and
 * its response record in two maps and enqueues the id in a blocking FIFO. A consumer takes ids
 * with WaitForNextRequest, reads the request with TryGetRequest and posts the result through
 * SendResponse, which updates the shared ResponseRecord that the requester awaits via
 * WaitForResponse. TryDelete drops both map entries once the exchange is done. A separate list of
 * message handlers is notified per request id by SendMessageToView.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication
{
    public class HubClientQueue<_RequestType, _ResponseType> : IHubClientQueue<_RequestType, _ResponseType>
    {
        #region Public methods

        /// <summary>
        /// The blocking collection is created without a bound and backed by its default FIFO queue,
        /// so ids are taken in the order they were added.
        /// </summary>
        public HubClientQueue()
        {
            _RequestQueue = new BlockingCollection<string>();
            _RequestMap = new ConcurrentDictionary<string, RequestRecord<_RequestType>>();
            _ResponseMap = new ConcurrentDictionary<string, ResponseRecord<_ResponseType>>();
            HubCommMessageHandlers = new List<IHubCommMessageHandler>();
        }

        #region RegisterAndUnRegisterErrorHandler

        /// <summary>
        /// Duplicates are rejected by Contains, so one handler instance is notified at most once
        /// per SendMessageToView.
        /// </summary>
        public void RegisterMessageHandler(IHubCommMessageHandler hubCommMessageHandler)
        {
            Validator.ValidateObject(hubCommMessageHandler, nameof(hubCommMessageHandler));

            if (!HubCommMessageHandlers.Contains(hubCommMessageHandler))
            {
                HubCommMessageHandlers.Add(hubCommMessageHandler);
            }
        }

        /// <summary>
        /// Notifies every handler in registration order and returns true if at least one is
        /// registered; with none, nothing is sent and false is returned.
        /// </summary>
        public bool SendMessageToView(string requestId)
        {
            foreach (var handler in HubCommMessageHandlers)
            {
                handler.SendMessageToView(requestId);
            }
            return HubCommMessageHandlers.Any();
        }

        /// <summary>
        /// Removing a handler that was never registered does nothing.
        /// </summary>
        public void UnregisterMessageHandler(IHubCommMessageHandler hubCommErrorHandler)
        {
            if (HubCommMessageHandlers.Contains(hubCommErrorHandler))
            {
                HubCommMessageHandlers.Remove(hubCommErrorHandler);
            }
        }

        #endregion RegisterAndUnRegisterErrorHandler

        #region AddRequestToQueue

        /// <summary>
        /// Try to add to a queue with id, message, request to server and response from server
        /// </summary>
        public virtual bool TryAddToQueue(string id, string message, RequestRecord<_RequestType> request, ResponseRecord<_ResponseType> response)
        {
           // The three adds happen in order and && short-circuits. A duplicate id fails the first
           // TryAdd, so nothing is added and false is returned. With an unbounded queue, the -1
           // timeout never has to wait.
           return _RequestMap.TryAdd(id, request) && _ResponseMap.TryAdd(id, response) && _RequestQueue.TryAdd(id, -1);
        }

        #endregion AddRequestToQueue

        #region TakeFromQueue

        /// <summary>
        /// Return false if the queue is completed.
        ///  Otherwise wait for the next request and pass its id
        /// </summary>
        public bool WaitForNextRequest(CancellationToken cancelToken, out string requestid)
        {
            // Gives the out parameter a value on the completed path, where TryTake is not called.
            requestid = string.Empty;
            // A timeout of -1 blocks until an id is available, and cancelling the token throws
            // OperationCanceledException instead of returning false.
            return _RequestQueue.IsCompleted
                ? false
                : _RequestQueue.TryTake(out requestid, -1, cancelToken);
        }
        #endregion TakeFromQueue

        #region TryDelete

        /// <summary>
        /// Remove the message from _RequestMap and _ResponseMap
        /// </summary>
        public bool TryDelete(string id)
        {
            // The request entry is removed first, and the response entry only if that succeeds.
            // The id is not in the queue anymore because the consumer already took it.
            return _RequestMap.TryRemove(id, out var _) && _ResponseMap.TryRemove(id, out var _);
        }
        #endregion TryDelete

        #region SendResponse
        /// <summary>
        /// Based on id, signal the results of the sending of the message
        ///  for ResponseHandler to process
        /// Public because needed by HubClientPlatformCommunicationOperations for its HubClient andler
        /// </summary>
        public bool SendResponse(string id, _ResponseType response)
        {
            // For an unknown or already deleted id the response is dropped and false is returned.
            if (TryGetResponseRecord(id, out var responseRecord))
            {
                responseRecord.UpdateResponse(response);
                return true;
            }

            return false;
        }
        #endregion SendResponse

        #region TryGet

        /// <summary>
        /// Given id, return record.
        /// </summary>
        public bool TryGetRequest(string id, out _RequestType request)
        {
            // Hands back only the record's RequestContent.
            if (_RequestMap.TryGetValue(id, out RequestRecord<_RequestType> record))
            {
                request = record.RequestContent;
                return true;
            }
            request = default(_RequestType);
            return false;
        }

        public bool TryGetResponse(string id, out _ResponseType response)
        {
            if (TryGetResponseRecord(id, out ResponseRecord<_ResponseType> responseRecord))
            {
                response = responseRecord.Response;
                return true;
            }
            response = default(_ResponseType);
            return false;
        }

        private bool TryGetResponseRecord(string id, out ResponseRecord<_ResponseType> responseRecord)
            => _ResponseMap.TryGetValue(id, out responseRecord);
        #endregion TryGet

        #region WaitForResponse

        /// <summary>
        /// User thread to wait for response
        /// </summary>
        public async Task<bool> WaitForResponse(string requestid)
        {

            // An unknown id returns false at once without waiting.
            if (!TryGetResponseRecord(requestid, out var record))
                return false;

            return await record.WaitForResponse();
        }
        #endregion WaitForResponse

        #endregion Public methods

        #region private properties

        internal IList<IHubCommMessageHandler> HubCommMessageHandlers { get; }
        private ConcurrentDictionary<string, RequestRecord<_RequestType>> _RequestMap { get; }

        private BlockingCollection<string> _RequestQueue { get; }

        /// <summary>
        /// Protected so that subclasses overriding the virtual TryAddToQueue can reach the response
        /// records.
        /// </summary>
        protected ConcurrentDictionary<string, ResponseRecord<_ResponseType>> _ResponseMap { get; }
        #endregion private properties
    }
}
