using System;
using System.Runtime.InteropServices;
using VELVEREN.Win32.Agent.Entity.DeviceDetails;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public class DeviceInformationHelper : IDeviceInformationHelper
    {
        private readonly ILogger<DeviceInformationHelper> logger;

        public DeviceInformationHelper(ILogger<DeviceInformationHelper> logger)
        {
            this.logger = logger;
        }

        #region User Internal Methods

        /// <summary>
        /// Method for Getting the Windows product type on the Device
        /// </summary>
        /// <param name="osMajorVersion">The desktop product version.</param>
        /// <param name="osMinorVersion">The desktop product minor version.</param>
        /// <param name="servicePackMajorVersion">The desktop service pack version.</param>
        /// <param name="servicePackMinorVersion">The desktop service pack minor version.</param>
        /// <param name="edition">The desktop product editions</param>
        [DllImport("Kernel32.dll", EntryPoint = "GetProductInfo")]
        private static extern bool GetProductInfo(int osMajorVersion, int osMinorVersion
            , int servicePackMajorVersion, int servicePackMinorVersion
            , out int edition);

        /// <summary>
        /// Method for Getting various System Power Informations from the Device
        /// </summary>
        /// <param name="sps">SYSTEM_POWER_STATUS structure with the necessary information</param>
        /// <returns>True / False</returns>
        [DllImport("Kernel32", EntryPoint = "GetSystemPowerStatus")]
        private static extern bool GetSystemPowerStatusVal(out SystemPowerStatus sps);

        #endregion User Internal Methods

        #region Public Methods

        /// <summary>
        /// Gets the Windows product type number of the running OS version.
        /// </summary>
        public int GetProductIdNumber()
        {
            int prductType;
            int result = 0;

            if (GetProductInfo(
                Environment.OSVersion.Version.Major,
                Environment.OSVersion.Version.Minor, 0, 0, out prductType))
            {
                result = prductType;
            }
            else
            {
                this.logger.LogError("Error has occured while getting windows product id");
            }

            return result;
        }

        public string GetOperatingSystemVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        public string GetMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Gets the system power status.
        /// </summary>
        public SystemPowerStatus GetSystemPowerStatus()
        {
            SystemPowerStatus powerStatus = new SystemPowerStatus();

            if (GetSystemPowerStatusVal(out powerStatus) == false)
            {
                this.logger.LogError("Error has occured while getting system power status");
                powerStatus = new SystemPowerStatus();
            }

            return powerStatus;
        }

        #endregion
    }
}
