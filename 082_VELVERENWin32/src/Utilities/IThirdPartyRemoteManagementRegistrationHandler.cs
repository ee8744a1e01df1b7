using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Registers the device with the third party remote management service when that service is present.
    /// </summary>
    public interface IThirdPartyRemoteManagementRegistrationHandler
    {
        Task ProcessRegistrationAsync(bool triggerSync, CancellationToken cancellation);
    }
}
