using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Utilities.WindowsServicesManagement;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Sample for collecting Windows Services state data.
    /// </summary>
    public class WindowsServicesSample : ISample
    {
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IInterrogatorCollectionSender sender;
        private readonly IWindowsServicesManagementUtility windowsServicesManagementUtility;
        private readonly ILogger<WindowsServicesSample> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsServicesSample"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="deviceManagementProvider">The interface object containing implementation to get services.</param>
        /// <param name="sender">Interface object containing implementation to send data.</param>
        /// <param name="windowsServicesManagementUtility">Interface object to manage Windows Services Management via the Agent.</param>
        public WindowsServicesSample(
            ILogger<WindowsServicesSample> logger,
            IDeviceManagementProvider deviceManagementProvider,
            IInterrogatorCollectionSender sender,
            IWindowsServicesManagementUtility windowsServicesManagementUtility)
        {
            this.logger = logger;
            this.deviceManagementProvider = deviceManagementProvider;
            this.sender = sender;
            this.windowsServicesManagementUtility = windowsServicesManagementUtility;
        }

        /// <summary>
        /// Method to collect and send Windows Services state samples.
        /// </summary>
        /// <returns>If send sample was successful.</returns>
        public async Task<bool> SendSampleAsync()
        {
            // This check runs outside the try, so an exception thrown here reaches the caller
            // instead of being turned into false.
            bool isWindowsServicesManagementEnabled = await this.windowsServicesManagementUtility.IsWindowsServicesManagementEnabledAsync().ConfigureAwait(false);
            if (!isWindowsServicesManagementEnabled)
            {
                this.logger.LogWarning("Windows Services Management is disabled. Skipping Windows Services sample.");
                return false;
            }

            try
            {
                WindowsServiceListSample sample = this.GetSampleData();

                // A provider that returns null or only null services produces an empty list, and
                // nothing is sent in that case.
                if (sample.WindowsServiceEntries.Count <= 0)
                {
                    this.logger.LogDebug("No Windows Services sample data to report.");
                    return false;
                }

                // The device type and the false argument are the same as in the server features
                // sample.
                InterrogatorCollection interrogatorCollection = new InterrogatorCollection { DeviceType = "WIN_RT" };
                interrogatorCollection.Add(sample);
                return await this.sender.SendSampleAsync(interrogatorCollection, false).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Exceptions from collecting or sending are logged and reported as false.
                this.logger.LogError(exception, "Exception during sending Windows Services sample.");
            }

            return false;
        }

        /// <summary>
        /// Parses the service state string into <see cref="WindowsServiceState"/>.
        /// </summary>
        /// <param name="state">The state string from the agent.</param>
        /// <returns>The parsed <see cref="WindowsServiceState"/> value.</returns>
        private static WindowsServiceState ParseServiceState(string state)
        {
            // Null, empty or whitespace state text maps to UNKNOWN, so the parse below never
            // receives null.
            if (string.IsNullOrWhiteSpace(state))
            {
                return WindowsServiceState.UNKNOWN;
            }

            // Spaces become underscores and the text is upper-cased, so "Stop Pending" becomes
            // "STOP_PENDING"; text that matches no member falls back to UNKNOWN instead of failing
            // the whole sample.
            return Enum.TryParse(
                state.Replace(" ", "_").ToUpperInvariant(),
                ignoreCase: true,
                out WindowsServiceState parsedState)
                ? parsedState
                : WindowsServiceState.UNKNOWN;
        }

        /// <summary>
        /// Gets Windows Services data as a <see cref="WindowsServiceListSample"/>.
        /// </summary>
        /// <returns>The sample containing all collected Windows Services entries.</returns>
        private WindowsServiceListSample GetSampleData()
        {
            var serviceSamples = new List<WindowsServiceSample>();

            ICollection<IService> services = this.deviceManagementProvider.GetServices();
            if (services != null)
            {
                foreach (IService service in services)
                {
                    // Null entries are skipped one at a time so that the rest of the services are
                    // still reported.
                    if (service == null)
                    {
                        continue;
                    }

                    // Apart from State, each field is copied as given; a null text stays null here
                    // rather than becoming an empty string as it does in the features sample.
                    serviceSamples.Add(new WindowsServiceSample
                    {
                        Name = service.Name,
                        DisplayName = service.DisplayName,
                        Description = service.Description,
                        State = ParseServiceState(service.State),
                        StartMode = service.StartMode,
                        StartName = service.StartName,
                        CanPauseAndContinue = service.AcceptPause,
                        CanStop = service.AcceptStop,
                        Path = service.PathName,
                    });
                }
            }

            return new WindowsServiceListSample
            {
                WindowsServiceEntries = serviceSamples,
            };
        }
    }
}
