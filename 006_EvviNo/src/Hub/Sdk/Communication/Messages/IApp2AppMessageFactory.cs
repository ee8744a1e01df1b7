using System;
using System.Buffers;

namespace EvviNo.Hub.Sdk.Communication.Messages
{
    /// <summary>
    /// This interface defines a message factory.
    /// </summary>
    public interface IApp2AppMessageFactory
    {
        /// <summary>
        /// The method gets an Pipe message from the message factory.
        /// </summary>
        /// <returns>The IApp2AppMessage instance created by the factory.</returns>
        IApp2AppMessage GetApp2AppMessage(Version version);

        /// <summary>
        /// The method gets an Pipe message from the message factory.
        /// </summary>
        /// <param name="line">The data to deserialize into the Pipe message.</param>
        /// <returns>The IApp2AppMessage instance created by the factory.</returns>
        IApp2AppMessage GetApp2AppMessage(byte[] line);

        /// <summary>
        /// Gets the application2 application message.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns>The IApp2AppMessage instance created by the factory.</returns>
        IApp2AppMessage GetApp2AppMessage(ReadOnlySequence<byte> line);
    }
}
