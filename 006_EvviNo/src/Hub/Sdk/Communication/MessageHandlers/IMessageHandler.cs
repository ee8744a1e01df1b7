namespace EvviNo.Hub.Sdk.Communication.MessageHandlers
{
    using System.Threading.Tasks;

    /// <summary>
    /// This interface represents a message handler.
    /// </summary>
    public interface IMessageHandler
    {
        /// <summary>
        /// Gets the message type.
        /// </summary>
        string MessageType { get; }

        /// <summary>
        /// Process the received message.
        /// </summary>
        /// <param name="message">The received message to process.</param>
        Task<byte[]> ProcessMessage(byte[] message);
    }
}
