using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using Microsoft.Extensions.Logging;
using System;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public class DcuFileHandlerFactory
    {
        private readonly ILogger<DcuFileHandlerFactory> logger;
        private readonly ILoggerFactory loggerFactory;

        public DcuFileHandlerFactory(ILogger<DcuFileHandlerFactory> logger, ILoggerFactory loggerFactory)
        {
            this.logger = logger;
            this.loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Create concrete object of IDcuFileHandler interface, Since file structure of DCU is varied as version changes.
        /// </summary>
        /// <param name="dcuVersion">Dcu version is used to create specific object. i.e DCU 2.x objects are different than 3.x </param>
        /// <param name="dcuHelper">Pass instance of DcuHelper to make use of "GetPolicyXmlPath" method to save/delete file.</param>
        public IDcuFileHandler CreateObject(Version dcuVersion, IDcuHelper dcuHelper)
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
                return new DcuV24FileHandler(dcuHelper, loggerFactory.CreateLogger<DcuV24FileHandler>());
            }
            else if (dcuVersion.CompareTo(new Version("3.1.0")) >= 0)
            {
                return new DcuV31And40FileHandler(dcuHelper, loggerFactory.CreateLogger<DcuV31And40FileHandler>());
            }

            logger.LogDebug("DcuFileHandler not implemented for dcuVersion {dcuVersion}", dcuVersion);
            return null;
        }
    }
}
