using EvviNo.Hub.Sdk.Communication.Messages;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.Communication.MessageHandlers
{
    /// <summary>
    /// This interface represents a message handler.
    /// </summary>
    public interface ICryptoMessageHandler
    {
        /// <summary>
        /// Gets the message type.
        /// </summary>
        string MessageType { get; }

        /// <summary>
        /// Process the received CryptoMessage.
        /// </summary>
        /// <param name="message">The received message from the client.</param>
        Task<IApp2AppMessage> ProcessReceivedMessage(IApp2AppMessage message);

        /// <summary>
        /// Process the CryptoMessage being sent.
        /// </summary>
        /// <param name="message">The message from the client.</param>
        Task<IApp2AppMessage> ProcessSentMessage(IApp2AppMessage message);

        /// <summary>
        /// Process the recieved CryptoMessage that contains a send message
        /// </summary>
        /// <param name="message">The received message from the client.</param>
        /// <param name="externalMessageHandler">Message handler parameter.</param>
        Task<IApp2AppMessage> ProcessReceivedSendMessage(IApp2AppMessage message, IMessageHandler externalMessageHandler);
    }
}
