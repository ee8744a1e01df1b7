using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models
{
    /// <summary>
    /// Represents an uniquely identifiable request where the content is serialized <typeparamref name="T"/>
    /// </summary>
    /// <typeparam name="T">The serialzied object</typeparam>
    public class RequestRecord<T>
    {
        /// <summary>
        /// requestId must be a valid string and requestContent non-null, or Validator rejects them;
        /// message is not checked.
        /// </summary>
        public RequestRecord(string requestId, string message, T requestContent)
        {
            // RequestId should be gauruanted to be unique
            Validator.ValidateString(requestId, nameof(requestId));

            // Make sure this can't be null
            Validator.ValidateObject(requestContent, nameof(requestContent));

            this.RequestId = requestId;
            this.Message = message;
            this.RequestContent = requestContent;
        }

        public string RequestId { get; }

        public string Message { get; }

        public T RequestContent { get; }
    }
}
