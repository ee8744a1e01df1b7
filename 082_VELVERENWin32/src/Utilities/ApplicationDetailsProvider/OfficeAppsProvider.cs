/*
 * Lists the subkeys of SOFTWARE\Microsoft\OfficeCSP in the 64-bit LocalMachine registry whose
 * Status parses to 0 and whose FinalStatus parses to 70. Each match is reported as an Application
 * whose identifier is the subkey name. A missing OfficeCSP key yields an empty successful result.
 * An exception is logged and returned as a failed result that still carries the matches found
 * before it.
 */
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace VELVEREN.Win32.Utilities.ApplicationDetailsProvider;

/// <inheritdoc/>
public class OfficeAppsProvider : IOfficeAppsProvider
{
    private const int StatusInstalled = 0;

    private const int FinalStatusInstalled = 70;

    private readonly IRegistryManager registryManager;

    private readonly ILogger<OfficeAppsProvider> logger;

    /// <summary>
    /// Initializes an instance of the <see cref="OfficeAppsProvider"/> class.
    /// </summary>
    public OfficeAppsProvider(IRegistryManager registryManager, ILogger<OfficeAppsProvider> logger)
    {
        this.registryManager = registryManager;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public Result<IEnumerable<Application>> GetOfficeApps()
    {
        // Declared outside the try so the catch can return what was collected.
        List<Application> officeApps = [];

        try
        {
            using RegistryKey baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            using RegistryKey officeCspKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\Microsoft\OfficeCSP");

            if (officeCspKey != null)
            {
                foreach (string subKeyName in registryManager.GetSubKeyNames(officeCspKey))
                {
                    // Blank names are skipped before any subkey is opened.
                    if (string.IsNullOrEmpty(subKeyName))
                    {
                        continue;
                    }

                    using RegistryKey installKey = registryManager.OpenSubKey(officeCspKey, subKeyName);

                    // Values are read as text and parsed, so a missing or non-numeric value
                    // excludes the subkey.
                    string statusStr = registryManager.GetValue(installKey, "Status")?.ToString();

                    string finalstatusStr = registryManager.GetValue(installKey, "FinalStatus")?.ToString();

                    // Both conditions must hold; any other Status or FinalStatus leaves the subkey
                    // out.
                    if (int.TryParse(statusStr, out int status) && status == StatusInstalled
                        && int.TryParse(finalstatusStr, out int finalStatus) && finalStatus == FinalStatusInstalled)
                    {
                        officeApps.Add(new Application
                        {
                            Identifier = subKeyName,
                        });
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error while reading the registry for OfficeApps.");
            return Result.Fail<IEnumerable<Application>>(officeApps);
        }

        return Result.Ok<IEnumerable<Application>>(officeApps);
    }
}
