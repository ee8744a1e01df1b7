namespace EvviNo.Hub.Sdk.Communication
{
    using System.Threading;
    using System.Threading.Tasks;
    using MessageHandlers;

    /// <summary>
    /// This interface represents a server for communicating with the App2App clients.
    /// </summary>
    public interface ICommunicationServer
    {
        /// <summary>
        /// This method open the communication channel to allow for message handling.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task OpenCommunicationChannelAsync(CancellationToken cancellationToken);

        /// <summary>
        /// This method close the communication channel.
        /// </summary>
        Task StopCommunicationChannelAsync();

        /// <summary>
        /// This method register the message handler for a specific message type from the client.
        /// </summary>
        /// <param name="handler">The message handler to register.</param>
        void RegisterMessageHandler(IMessageHandler handler);
    }
}
