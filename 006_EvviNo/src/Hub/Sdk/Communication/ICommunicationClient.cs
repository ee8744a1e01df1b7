using EvviNo.Hub.Sdk.Communication.Messages;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.Communication
{
    /// <summary>
    /// This interface represents a client for communicating with the App2App Sink.
    /// </summary>
    public interface ICommunicationClient
    {
        /// <summary>
        /// This method sends message to the App2App.
        /// </summary>
        /// <param name="message">The message to send to the App2App.</param>
        Task<byte[]> SendMessage(IApp2AppMessage message);

        /// <summary>
        /// This method stops the pipe interaction with the server.
        /// </summary>
        Task StopAsync();
    }
}
