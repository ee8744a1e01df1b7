/*
 * Saves the sensor installer and configuration URLs by resolving the settings service from the
 * process-wide provider handle when the method runs. Any exception is logged and swallowed, so
 * callers never see a failure.
 */
using VELVEREN.Win32.Utilities.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;

namespace Win32AgentIPC.CarbonBlackSensor
{
    public class ProcessCbSensorUrlSettings
    {
        private readonly ILogger<ProcessCbSensorUrlSettings> logger;

        public ProcessCbSensorUrlSettings(ILogger<ProcessCbSensorUrlSettings> logger)
        {
            this.logger = logger;
        }

        public async Task SaveCbSensorURLSettingsAsync(string cbsensorURL, string cbsensorConfigURL)
        {
            try
            {
                // The provider is read at call time, so ServiceProviderHandle.ServiceProvider must
                // already be set, as Main does before dispatching.
                await ServiceProviderHandle.ServiceProvider.GetService<ICbLauncherSettings>().SaveCbSensorURLsAsync(cbsensorURL, cbsensorConfigURL).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while saving CBsensor url");
            }
        }
    }
}
