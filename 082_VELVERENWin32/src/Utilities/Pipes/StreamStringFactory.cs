using System.IO;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.Pipes
{
    /// <summary>
    /// Creates the <see cref="StreamString"/> that the agent's pipe servers and clients read and
    /// write messages through.
    /// </summary>
    public class StreamStringFactory : IStreamStringFactory
    {
        private readonly IProtectedDataWrapper protectedDataWrapper;

        public StreamStringFactory(IProtectedDataWrapper protectedDataWrapper)
        {
            this.protectedDataWrapper = protectedDataWrapper;
        }

        /// <inheritdoc/>
        public IStreamString Create(Stream stream)
        {
            return new StreamString(stream, protectedDataWrapper);
        }
    }
}
