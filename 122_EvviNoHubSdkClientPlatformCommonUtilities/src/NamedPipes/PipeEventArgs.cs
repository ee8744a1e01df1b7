using System;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes
{
    /// <summary>
    /// One message received on a pipe.
    /// </summary>
    public class PipeEventArgs : EventArgs
    {
        public PipeEventArgs(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// The message bytes, as the other end wrote them.
        /// </summary>
        public byte[] Data { get; }
    }
}
