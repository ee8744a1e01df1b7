/*
 * Two async checks, TPM status and pending user input, each given an ITimerTask by the caller.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.MonitorTPMStatus
{
    public interface IMonitorTPMStatus
    {
        Task CheckTPMStatusAsync(ITimerTask timerTask);

        Task CheckPendingUserInputAsync(ITimerTask timerTask);

    }
}
