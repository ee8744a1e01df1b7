/*
 * Reads the cellular modem's device ID (the IMEI) through the Mobile Broadband COM API, and turns
 * failures into an empty result rather than an exception. GetMbnInterfaces first asks the service
 * control manager whether the wwansvc service is running, and creates the COM interface manager
 * only then. GetImei takes the first interface from that list.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using MbnApi;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.Cellular
{
    public class MbnManager : IManageMbn
    {
        private readonly ILogger<MbnManager> logger;

        /// <summary>
        /// Gets its logger from the shared Log factory, for callers that build the class without
        /// dependency injection.
        /// </summary>
        public MbnManager()
            : this(Log.CreateLogger<MbnManager>())
        {
        }

        public MbnManager(ILogger<MbnManager> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Return the IMEI or empty string
        /// </summary>
        /// <returns></returns>
        public string GetImei()
        {
            string imei = string.Empty;
            try
            {
                IMbnInterface[] interfaces = GetMbnInterfaces();
                // Null is checked as well as empty because the array can come straight from the
                // COM manager. With several modems, only the first one's device ID is used.
                if (interfaces != null && interfaces.Length != 0)
                {
                    imei = interfaces[0].GetInterfaceCapability().deviceID;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a COM error from the capability query, is logged and
                // leaves the empty string as the result.
                logger.LogWarning(ex, "Failed to fetch IMEI from MBN interface.");
            }

            return imei;
        }

        public IMbnInterface[] GetMbnInterfaces()
        {
            bool wwansvcRunning = false;
            try
            {
                using (ServiceController sc = new ServiceController("wwansvc"))
                {
                    try
                    {
                        // A missing service raises InvalidOperationException and an access failure
                        // raises Win32Exception. Both leave the flag false, so no COM call is
                        // attempted.
                        wwansvcRunning = sc.Status == ServiceControllerStatus.Running;
                    }
                    catch (InvalidOperationException exc)
                    {
                        logger.LogInformation(
                            "Service wwansvc not found and status not able to be determined: {Message}.",
                            exc.Message);
                    }
                    catch (Win32Exception exc)
                    {
                        logger.LogError(exc, "An error occurred when accessing system API ServiceController.Status.");
                    }
                }
            }
            catch (ArgumentException exc)
            {
                logger.LogError(exc, "Exception encountered when creating ServiceController for wwansvc.");
            }

            if (wwansvcRunning)
            {
                IMbnInterfaceManager manager = new MbnInterfaceManager();
                try
                {
                    return manager.GetInterfaces();
                }
                catch (COMException exc)
                {
                    logger.LogCritical(exc, "COM Exception occurred.");
                }
            }

            // Reached when the service isn't running, its status can't be read or the COM call
            // fails, so in these cases callers get an empty array rather than null.
            return Array.Empty<IMbnInterface>();
        }
    }
}
