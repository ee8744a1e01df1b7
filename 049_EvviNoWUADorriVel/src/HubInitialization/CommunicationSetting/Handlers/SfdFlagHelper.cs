using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Flags;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Provider;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    /// <summary>
    /// Helper class to manage application deployment agent flags.
    /// </summary>
    public class SfdFlagHelper : FlagHelperBase, ISfdFlagHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SfdFlagHelper"/> class.
        /// </summary>
        /// <param name="registryManager">Registry manager instance.</param>
        /// <param name="logger">Logger instance.</param>
        public SfdFlagHelper(IRegistryManager registryManager, IDateTimeProvider dateTimeProvider, ILogger<FlagHelper> logger)
                : base(@"SOFTWARE\LanvaRenMDM", registryManager, dateTimeProvider, logger)
        {
        }
    }
}
