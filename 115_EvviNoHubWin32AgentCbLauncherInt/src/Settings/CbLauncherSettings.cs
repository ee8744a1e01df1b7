/*
 * Keeps the sensor URLs and the last install status as key/value agent settings, and decides
 * whether cblauncher should run. URLs are saved only when both are non-empty and pass the HEAD
 * check. Saving new URLs deletes any stored install status, which makes ShouldStartCbLauncherAsync
 * return true again. The install status is stored as the enum's integer under
 * "CbSensorInstallStatus" and read back through ToEnum. Each public method catches and logs its
 * own exceptions, so callers get a default result instead of an error.
 */
namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings
{
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using EvviNo.Hub.Common.Extensions;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Entities;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Utilities;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class CbLauncherSettings : ICbLauncherSettings
    {
        /// <summary>
        /// Settings store addressed by string key; readers treat a null result from
        /// GetSettingsAsync as a missing value.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ICbLauncherUtilityHelper cblauncherUtilityHelper;
        private readonly ILogger<CbLauncherSettings> logger;

        public CbLauncherSettings(IAgentSettingBusiness agentSettingBusiness, ICbLauncherUtilityHelper cblauncherUtilityHelper, ILogger<CbLauncherSettings> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(cblauncherUtilityHelper, nameof(cblauncherUtilityHelper));

            this.agentSettingBusiness = agentSettingBusiness;
            this.cblauncherUtilityHelper = cblauncherUtilityHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<(bool, string, string)> IsCbSensorURLsAvailableAsync()
        {
            // Starts empty so an exception partway through still yields a well-formed tuple whose
            // flag is false.
            string cbsensorMsiURL = string.Empty;
            string cbsensorConfigURL = string.Empty;

            try
            {
                cbsensorMsiURL = (await this.agentSettingBusiness.GetSettingsAsync("silentenrollment.cbsensorurl").ConfigureAwait(false))?.Value ?? string.Empty;
                cbsensorConfigURL = (await this.agentSettingBusiness.GetSettingsAsync("silentenrollment.cbsensorconfigurl").ConfigureAwait(false))?.Value ?? string.Empty;
                // Only the lengths are logged, never the URL text.
                logger.LogInformation("cbSensorURL Length : {cbsensorMsiURLLength} cbSensorConfigURL Length : {cbsensorConfigURLLength}", cbsensorMsiURL.Length, cbsensorConfigURL.Length);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error in fetching CbSensor URL.");
            }

            // Whitespace-only counts as missing, e.g. an MSI URL that is set with a config URL of
            // "   " gives (false, msiUrl, "   ").
            return (!string.IsNullOrWhiteSpace(cbsensorMsiURL) && !string.IsNullOrWhiteSpace(cbsensorConfigURL), cbsensorMsiURL, cbsensorConfigURL);
        }

        /// <inheritdoc/>
        public async Task SaveCbSensorURLsAsync(string cbsensorMsiURL, string cbsensorConfigURL)
        {
            try 
            {
                // Empty input returns early and leaves the stored URLs and install status
                // untouched.
                if (string.IsNullOrEmpty(cbsensorMsiURL) || string.IsNullOrEmpty(cbsensorConfigURL))
                {
                    this.logger.LogInformation("Both CbSensorMsiURL and CbSensorConfigURL are required to update");
                    return;
                }

                if (await this.cblauncherUtilityHelper.IsCbSensorURLsValidAsync(cbsensorMsiURL, cbsensorConfigURL).ConfigureAwait(false))
                {
                    List<AgentSettingModel> agentSettingsList = new List<AgentSettingModel>();
                    agentSettingsList.Add(new AgentSettingModel() { Key = "silentenrollment.cbsensorurl", Value = cbsensorMsiURL });
                    agentSettingsList.Add(new AgentSettingModel() { Key = "silentenrollment.cbsensorconfigurl", Value = cbsensorConfigURL });

                    // delete the existing CbSensorInstall Status.
                    if (await this.agentSettingBusiness.GetSettingsAsync("CbSensorInstallStatus").ConfigureAwait(false) != null)
                    {
                        // Clearing the status makes ShouldStartCbLauncherAsync return true for the
                        // new URLs, so a status recorded for the old URLs cannot block a run with
                        // the new ones.
                        await this.agentSettingBusiness.DeleteAgentSettingAsync("CbSensorInstallStatus").ConfigureAwait(false);
                    }

                    // Both URLs are written in one call after the status delete; if this save
                    // throws, the status is already gone while the old URLs remain.
                    await this.agentSettingBusiness.SaveAgentSettingAsync(agentSettingsList).ConfigureAwait(false);
                    this.logger.LogInformation("CbSensor URLs are saved in DB.");
                }
                else
                {
                    this.logger.LogError("CbSensor URLs not saved to Agent DB, URL Validation failed.");
                }
            }
            catch (Exception exception) 
            {
                this.logger.LogError(exception, "Failed to Save CbSensor URLs to Agent DB.");
            }
        }

        /// <inheritdoc/>
        public async Task SaveCbSensorInstallStatusAsync(CbSensorInstallStatusType cbsensorInstallStatus)
        {
            try
            {
                this.logger.LogInformation("Saving CbSensor InstallStatus {cbsensorInstallStatus} in DB.", cbsensorInstallStatus);
                // Stored as the enum's integer text, e.g. a member with value 3 is saved as "3",
                // which ShouldStartCbLauncherAsync parses back.
                var agentSettingModel = new AgentSettingModel
                {
                    Key = "CbSensorInstallStatus",
                    Value = Convert.ToString((int)cbsensorInstallStatus),
                };

                await this.agentSettingBusiness.SaveAgentSettingAsync(agentSettingModel).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to Save CbSensor InstallStatus to Agent DB.");
            }
        }

        /// <inheritdoc/>
        public async Task<bool> ShouldStartCbLauncherAsync()
        {
            try
            {
                // Null when the key is missing or its value is null; otherwise the stored string
                // is converted by the ToEnum extension.
                var cbsensorInstallStatusDB = (await this.agentSettingBusiness.GetSettingsAsync("CbSensorInstallStatus").ConfigureAwait(false))?.Value?.ToEnum<CbSensorInstallStatusType>();
                // Launches when no status is known or the last attempt failed to download the
                // package or the config; any other status blocks the launch, including success and
                // other errors.
                if (!cbsensorInstallStatusDB.HasValue || cbsensorInstallStatusDB.Value == CbSensorInstallStatusType.SensorDownloadPackageFailedError || cbsensorInstallStatusDB.Value == CbSensorInstallStatusType.SensorDownloadConfigFailedError)
                {
                    logger.LogInformation("CbSensor InstallStatus is {cbsensorInstallStatus}, Start cblauncher.exe", cbsensorInstallStatusDB);
                    return true;
                }
                else 
                {
                    logger.LogInformation("CbSensor InstallStatus is {cbsensorInstallStatus}, Not starting cblauncher.exe", cbsensorInstallStatusDB);
                    return false;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error in fetching CbSensor InstallStatus.");
            }

            // Reached only through the catch: when the status cannot be read, the launch is
            // allowed.
            return true;
        }
    }
}
