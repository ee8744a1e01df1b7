using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt
{
    /// <summary>
    /// Manages the surk events
    /// </summary>
    public interface ISurkManager
    {
        /// <summary>
        /// To subscribe to surk event
        /// </summary>
        /// <param name="retryTimeSpan">Retry time span</param>
        /// <returns>A task ref</returns>
        public Task CheckAndSubscribeToSurkAsync(TimeSpan retryTimeSpan);

        /// <summary>
        /// To read the volume unlock event withdecryption key protector
        /// </summary>
        /// <returns>A task ref</returns>
        public Task VolumeUnlockEventReaderAsync();

        /// <summary>
        /// To post a pending sample
        /// </summary>
        /// <returns>A task ref</returns>
        public Task SendPendingSampleAsync();

        /// <summary>
        /// To reset the pending sample counter
        /// </summary>
        public void ResetPendingSampleCounter();
    }
}
