using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models
{
    /// <summary>
    /// One pending response on the channel. Each instance is meant to be set or cancelled once.
    /// </summary>
    public interface IResponseRecord<T>
    {
        /// <summary>
        /// True after Cancel, so a waiter can tell a cancel apart from a real response.
        /// </summary>
        bool IsCancelled { get; }

        /// <summary>
        /// Updates the response property to signal that the channel was updated and source
        /// requesting the data over the channel will be unblocked.
        /// </summary>
        /// <param name="response"></param>
        void UpdateResponse(T response);

        /// <summary>
        /// Creates and returns a Task that will be used as a long-poll for the requesting resource to wait
        /// (and therefore block the caller) until the response is set or the wait time times out.
        ///
        /// The response is expected to be set when the source this item is communicating with has sent over
        /// the data.
        /// </summary>
        Task<bool> WaitForResponse();

        /// <summary>
        /// Cancels the WaitForResponse Task, unblocking the caller but without getting any data.
        /// </summary>
        bool Cancel();
    }
}
