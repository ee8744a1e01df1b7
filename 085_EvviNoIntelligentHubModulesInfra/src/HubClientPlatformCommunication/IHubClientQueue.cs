/*
 * Declares a string-keyed queue that pairs each message with a typed request record and response
 * record. A consumer waits for the next request id, reads the request and posts a response, and
 * registered handlers receive ids through SendMessageToView.
 */
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication
{
    public interface IHubClientQueue<_RequestType, _ResponseType>
    {
        void RegisterMessageHandler(IHubCommMessageHandler hubCommMessageHandler);

        bool SendMessageToView(string requestId);
        bool TryAddToQueue(string id, string message, RequestRecord<_RequestType> request, ResponseRecord<_ResponseType> response);
        bool SendResponse(string id, _ResponseType response);
        bool TryDelete(string id);
        bool TryGetRequest(string id, out _RequestType request);
        bool TryGetResponse(string id, out _ResponseType response);
        void UnregisterMessageHandler(IHubCommMessageHandler hubCommErrorHandler);
        /// <summary>
        /// The request id comes back through the out parameter, and the token lets the waiting
        /// caller stop waiting.
        /// </summary>
        bool WaitForNextRequest(CancellationToken cancelToken, out string requestid);
        Task<bool> WaitForResponse(string requestid);
    }
}
