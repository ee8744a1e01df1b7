using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public class DcuCmdInstallerFactory : IDcuCmdInstallerFactory
    {
        private readonly IProcessWrapper processWrapper;
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;
        private readonly ILogger<DcuCmdInstallerFactory> logger;
        private readonly ILoggerFactory loggerFactory;

        public DcuCmdInstallerFactory(IProcessWrapper processWrapper, ICreateProcessAsUserWrapper createProcessAsUserWrapper, ILogger<DcuCmdInstallerFactory> logger, ILoggerFactory loggerFactory)
        {
            this.processWrapper = processWrapper;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.logger = logger;
            this.loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Create concrete object of IDcuCmdInstaller interface, Since CMD structure of DCU is varied as version changes.
        /// </summary>
        /// <param name="dcuVersion">Version of the installed DCU, used to pick the installer</param>
        /// <param name="dcuHelper">Pass instance of DcuHelper to make use of "GetInstallPathOfDcu" method to get install path</param>
        /// <returns>Returns concrete object of IDcuCmdInstaller if DCU version is 2.4 or lower, or 3.1 or higher; otherwise null.</returns>
        public IDcuCmdInstaller CreateObject(Version dcuVersion, IDcuHelper dcuHelper)
        {
            if (dcuHelper == null)
            {
                logger.LogError("dcuHelper is null");
                return null;
            }

            if (dcuVersion == null)
            {
                logger.LogError("dcuVersion is null");
                return null;
            }

            if (dcuVersion.CompareTo(new Version("2.4.0")) <= 0)
            {
                return new DcuV24CmdInstaller(dcuHelper, createProcessAsUserWrapper, loggerFactory.CreateLogger<DcuV24CmdInstaller>());
            }
            else if (dcuVersion.CompareTo(new Version("3.1.0")) >= 0)
            {
                return new DcuV31CmdInstaller(dcuHelper, processWrapper, loggerFactory.CreateLogger<DcuV31CmdInstaller>());
            }

            logger.LogDebug("DcuCmdInstaller not implemented for dcuVersion {dcuVersion}", dcuVersion);
            return null;
        }
    }
}
