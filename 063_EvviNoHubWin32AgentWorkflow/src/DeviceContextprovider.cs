using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace EvviNo.Hub.Win32Agent.Workflow
{
    using LanvaRen.UEM.WorkflowEngine.Enums;

    /// <summary>
    /// Device Context Provider for Win32
    /// </summary>
    public class DeviceContextProvider : IDeviceContextProvider
    {
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceContextProvider"/> class.
        /// </summary>
        /// <param name="helper"> helper </param>
        public DeviceContextProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <inheritdoc/>
        public async Task<DeviceContext> GetCurrentExecutionContextAsync()
        {
            if (!this.helper.IsLoggedOn() || !await this.helper.IsValidUserSessionAsync().ConfigureAwait(false))
            {
                return DeviceContext.DeviceOnly;
            }

            return DeviceContext.DeviceAndUser;
        }
    }
}
