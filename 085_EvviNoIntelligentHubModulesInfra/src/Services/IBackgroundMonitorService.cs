using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Service that provides background monitoring functionality under an authenticated application.
    /// </summary>
    /// <remarks>
    /// The following situations must be understood before performing a login.
    /// You need to call Start after successfully logging in (Greenbacking the Token into TokenVault)
    /// You need to call Stop before logging off (deleting the token vault and tokens)
    /// </remarks>
    public interface IBackgroundMonitorService : IDisposable
    {
        /// <summary>
        /// Starts the monitoring service if needed calls any associated monitoring.
        /// Only call this assuming the user is logged in either through fallback or non fallback mode.
        /// </summary>
        /// <returns></returns>
        void Start();
        /// <summary>
        /// Stops the monitoring service and stops all background processing.
        /// </summary>
        /// <returns></returns>
        void Stop();
    }
}
