using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    /// <summary>
    /// Provides access to device identity by loosely coupling to device environment details.
    /// </summary>
    public interface IDeviceIdentityProvider
    {
        /// <summary>
        /// Returns the device UUID when available; otherwise null.
        /// </summary>
        Task<Guid?> GetDeviceUuidAsync(CancellationToken cancellationToken = default);
    }
}
