/*
 * Lists installed hotfixes by running Get-Hotfix through the PowerShell helper and maps each
 * returned object to an entry marked Installed. The source is registered under the WSUS key, while
 * each entry's Source field says HistoryInformation. Failures are logged, and the entries built
 * before the exception are returned, possibly none.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using VELVEREN.Win32.Utilities.Powershell;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources
{
    public class WmiUpdateSource : IWindowsUpdateSource
    {
        public WmiUpdateSource(IPowershellExecutionHelper powershellExecutionHelper, ILogger<WmiUpdateSource> logger)
        {
            this.PowershellExecutionHelper = powershellExecutionHelper;
            this.Logger = logger;
        }

        public WindowsUpdateSource UpdateSource
        {
            get
            {
                return WindowsUpdateSource.WSUS;
            }
        }

        private IPowershellExecutionHelper PowershellExecutionHelper { get; }

        private ILogger<WmiUpdateSource> Logger { get; }

        public async Task<IList<SystemUpdateEntry>> GetAllWindowsUpdatesAsync()
        {
            IList<SystemUpdateEntry> systemUpdateEntries = new List<SystemUpdateEntry>();
            try
            {
                var powerShellExecutionResult = await this.PowershellExecutionHelper.ExecutePowershellAsync("Get-Hotfix").ConfigureAwait(false);
                // A non-success status returns the empty list without logging anything.
                if (powerShellExecutionResult.ExecutionStatus == ExecutionStatus.Success)
                {
                    foreach (var psObject in powerShellExecutionResult.PsObjects)
                    {
                        // Hotfix fields are read from the object's own properties; a null object is
                        // skipped without a log entry.
                        var properties = psObject?.Properties;
                        if (properties != null)
                        {
                            // Description serves as both category and title stem: "Security
                            // Update" becomes "Security Update for Microsoft Windows", and an
                            // empty description gives "Update for Microsoft Windows".
                            var category = properties["Description"]?.Value?.ToString()?.Trim();
                            // Windows PowerShell writes the date as an object whose "value" holds it.
                            var installedOn = properties["InstalledOn"]?.Value;
                            // InstalledAt is parsed with the current culture from the JObject's
                            // "value" token or from the raw value, and stays null when the date is
                            // missing or unparseable.
                            systemUpdateEntries.Add(new SystemUpdateEntry
                            {
                                Platform = "WIN_RT",
                                Source = WindowsUpdateSource.HistoryInformation.ToString(),
                                ArticleId = properties["HotFixID"]?.Value?.ToString(),
                                Status = UpdateStatus.Installed.ToString(),
                                Category = category,
                                Title = string.IsNullOrEmpty(category) ? "Update for Microsoft Windows" : category + " for Microsoft Windows",
                                InstalledAt = DateTime.TryParse(((installedOn as JObject)?["value"] ?? installedOn)?.ToString(), out var installedAt) ? new DateTimeOffset?(installedAt) : null
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, "Error while collecting WMI data");
            }

            // Returned in every case, including after an exception.
            return systemUpdateEntries;
        }
    }
}
