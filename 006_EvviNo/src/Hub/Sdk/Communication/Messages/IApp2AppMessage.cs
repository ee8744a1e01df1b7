using System;
using System.Buffers;

namespace EvviNo.Hub.Sdk.Communication.Messages
{
    /// <summary>
    /// This interface represents an Pipe message
    /// </summary>
    public interface IApp2AppMessage
    {
        /// <summary>
        /// Gets or sets the Content of the Message
        /// </summary>
        byte[] Content { get; set; }

        /// <summary>
        /// Gets the Content Length.
        /// </summary>
        long ContentLength { get; }

        /// <summary>
        /// Gets or sets if still loading Content.
        /// </summary>
        bool LoadingContent { get; set; }

        /// <summary>
        /// Gets or sets the MessageId
        /// </summary>
        string MessageId { get; set; }

        /// <summary>
        /// Gets the Message Type.
        /// </summary>
        string MessageType { get; }

        /// <summary>
        /// Gets or sets the TimeStamp of the message.
        /// </summary>
        DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets the Version of the message.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// Gets if finished loading all content.
        /// </summary>
        bool LoadedAllContent { get; }

        /// <summary>
        /// toString Override
        /// </summary>
        /// <returns>The message as a string</returns>
        string ToString();

        /// <summary>
        /// Parse the content to the line.
        /// </summary>
        /// <param name="line">The line data.</param>
        void ParseLine(byte[] line);

        /// <summary>
        /// Parses the line.
        /// </summary>
        /// <param name="line">The line.</param>
        void ParseLine(ReadOnlySequence<byte> line);

        /// <summary>
        /// Appends the content.
        /// </summary>
        /// <param name="newContent">Content of the new.</param>
        int AppendContent(ReadOnlySequence<byte> newContent);
    }
}
