using System.ServiceProcess;
using System.Threading;

namespace VELVEREN.Win32.Utilities.Wrapper
{
    /// <summary>
    /// Service wrapper.
    /// </summary>
    public interface IServiceWrapper
    {
        /// <summary>
        /// Gets the value specified by a Main method's return statement or see System.ServiceProcess.ServiceBase.ExitCode.
        /// </summary>
        int ExitCode { get; }

        /// <summary>
        /// Gets the cancel to cancel the service process.
        /// </summary>
        CancellationToken ServiceCancellation { get; }

        /// <summary>
        /// Notifies service to perform work when session change event occurs on service.
        /// </summary>
        /// <param name="changeDescription">Session change description object.</param>
        void OnSessionChange(SessionChangeDescription changeDescription);

        /// <summary>
        /// OnShutdown.
        /// </summary>
        void OnShutdown();

        /// <summary>
        /// Notifies service to perform work.
        /// </summary>
        /// <param name="args">Arguments.</param>
        void OnStart(string[] args);

        /// <summary>
        /// On stop.
        /// </summary>
        void OnStop();
    }
}
