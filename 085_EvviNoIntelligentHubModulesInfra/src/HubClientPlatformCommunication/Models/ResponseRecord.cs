using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models
{
    /// <summary>
    /// Represents an request for which we need to track execution
    /// </summary>
    /// <typeparam name="T">The serialized response object</typeparam>
    public class ResponseRecord<T> : IResponseRecord<T>
    {
        /// <summary>
        /// Starts with the default response and an unsignalled event.
        /// </summary>
        public ResponseRecord(string requestId)
        {
            // RequestId should be gauruanted to be unique
            Validator.ValidateString(requestId, nameof(requestId));

            this.RequestId = requestId;
            this.ResponseEvent = new ManualResetEvent(false);
            this.Response = default;
            this.CancellationTokenSource = new CancellationTokenSource();
        }

        public ResponseRecord(string requestId, T response)
        {
            // RequestId should be gauruanted to be unique
            Validator.ValidateString(requestId, nameof(requestId));

            this.RequestId = requestId;
            this.ResponseEvent = new ManualResetEvent(false);
            this.Response = response;
            this.CancellationTokenSource = new CancellationTokenSource();
        }

        private CancellationTokenSource CancellationTokenSource { get; }

        public ManualResetEvent ResponseEvent { get; }

        public string RequestId { get; }
        public T Response { get; set; }

        public void UpdateResponse(T response)
        {
            this.Response = response;
            this.ResponseEvent.Set();
        }

        /// <summary>
        /// Completes at once when UpdateResponse already ran; otherwise waits for it or Cancel.
        /// </summary>
        public async Task<bool> WaitForResponse()
        {
            return await this.ResponseEvent.WaitOneAsync(this.CancellationTokenSource.Token).ConfigureAwait(false);
        }

        public bool IsCancelled
        {
            get
            {
                return this.CancellationTokenSource.IsCancellationRequested;
            }
        }

        /// <summary>
        /// Cancels the wait token; returns whether cancellation is now requested.
        /// </summary>
        public bool Cancel()
        {
            this.CancellationTokenSource.Cancel();
            return this.IsCancelled;
        }
    }
}
