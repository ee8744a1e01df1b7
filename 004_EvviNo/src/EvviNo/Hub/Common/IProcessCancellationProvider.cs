using System.Threading;

namespace EvviNo.Hub.Common
{
    /// <summary>
    /// Provides access to a Task cancellation
    /// </summary>
    public interface IProcessCancellationProvider
    {
        /// <summary>
        /// Meant to verify if the process is alive or dead.
        /// </summary>
        CancellationToken Cancellation { get; }
    }
}
