using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    /// <summary>
    /// Reusable Implementation to delay the async operations 
    /// </summary>
    public interface IAsyncDelayer
    {
        /// <summary>
        /// Delay in Asynchronus operations 
        /// </summary>
        /// <param name="timeSpan">Length of the delay</param>
        Task DelayAsync(System.TimeSpan timeSpan);
    }
}
