/*
 * Builds the DISM part of the Windows update sample by running PowerShell's Get-WindowsPackage
 * against the running system. GetAllWindowsUpdatesAsync first lists every package, then keeps only
 * names that GetKbArticleIdentifier can find a KB number in. For each of those it runs a second
 * per-package query and maps the first returned object onto a SystemUpdateEntry. FormatUpdateTitle
 * supplies a title when the package has none.
 */
using System.Text.RegularExpressions;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.Powershell;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Extensions;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources;

public class DismUpdateSource : IWindowsUpdateSource
{
    private readonly IPowershellExecutionHelper powershellExecutionHelper;
    private readonly ILogger<DismUpdateSource> logger;

    public DismUpdateSource(IPowershellExecutionHelper powershellExecutionHelper, ILogger<DismUpdateSource> logger)
    {
        this.powershellExecutionHelper = powershellExecutionHelper;
        this.logger = logger;
    }

    /// <summary>
    /// Tags this source so callers can key its results, for example under WindowsUpdateSource.DISM
    /// in the sanitizer's dictionary.
    /// </summary>
    public WindowsUpdateSource UpdateSource
    {
        get
        {
            return WindowsUpdateSource.DISM;
        }
    }

    /// <summary>
    /// Any exception ends collection early but still returns the entries gathered so far. A failed
    /// first command yields an empty list.
    /// </summary>
    public async Task<IList<SystemUpdateEntry>> GetAllWindowsUpdatesAsync()
    {
        IList<SystemUpdateEntry> systemUpdateSample = new List<SystemUpdateEntry>();
        try
        {
            const string getPackageCommand = "Get-WindowsPackage -Online";
            var getPackageOutput = await powershellExecutionHelper
                .ExecutePowershellAsync(getPackageCommand)
                .ConfigureAwait(false);

            if (getPackageOutput.ExecutionStatus == ExecutionStatus.Success)
            {
                // A null object or missing PackageName gives a null name, which
                // GetKbArticleIdentifier turns into an empty id, so the package is skipped.
                foreach (var packageName in getPackageOutput.PsObjects.Select(packageInfo =>
                             packageInfo?.Members["PackageName"]?.Value.ToString()))
                {
                    string kbArticleIdentifier = GetKbArticleIdentifier(packageName);
                    if (string.IsNullOrEmpty(kbArticleIdentifier))
                    {
                        continue;
                    }

                    // Single quotes are doubled so that a name containing ' stays inside the
                    // PowerShell single-quoted literal.
                    string getPackageInformationCommand =
                        $"Get-WindowsPackage -Online -PackageName '{packageName.Replace("'", "''")}'";
                    var windowsPackage = await powershellExecutionHelper
                        .ExecutePowershellAsync(getPackageInformationCommand)
                        .ConfigureAwait(false);

                    // Only the first returned object is read. A failed or empty result drops the
                    // package without an error.
                    if (windowsPackage?.ExecutionStatus == ExecutionStatus.Success &&
                        windowsPackage.PsObjects?.Count > 0)
                    {
                        var psObject = windowsPackage.PsObjects[0];

                        string? category = psObject.Members["ReleaseType"]?.Value?.ToString();
                        string? updateTitle = psObject.Members["DisplayName"]?.Value?.ToString();

                        // Status falls back to NotApplicable when PackageState is absent. The
                        // reboot flag is true when the converted RestartRequired value is above
                        // zero, with NoRestart passed as the default. An InstallTime that is
                        // missing or cannot be parsed by DateTime.TryParse under the current
                        // culture leaves InstalledAt null.
                        systemUpdateSample.Add(new SystemUpdateEntry
                        {
                            Platform = "WIN_RT",
                            Source = WindowsUpdateSource.DISM.ToString(),
                            ArticleId = kbArticleIdentifier,
                            Status = psObject.Members["PackageState"]?.Value?.ToString() ??
                                     UpdateStatus.NotApplicable.ToString(),
                            Title = FormatUpdateTitle(updateTitle, category),
                            Description = psObject.Members["Description"]?.Value?.ToString(),
                            Category = category,
                            IsRebootNeeded =
                                psObject.Members["RestartRequired"]?.Value?.ToString()
                                    .ToEnum(DismRestartType.NoRestart) > 0,
                            InstalledAt =
                                DateTime.TryParse(psObject.Members["InstallTime"]?.Value?.ToString(),
                                        out DateTime parsedDateTime)
                                    ? parsedDateTime
                                    : null,
                        });
                    }
                }
            }
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Error while collecting DISM data");
        }

        return systemUpdateSample;
    }

    /// <summary>
    /// Returns the first case-sensitive "KB" plus digits, for example "Package_for_KB123~x" gives
    /// "KB123". No match gives an empty string. A null name makes Regex.Match throw, which is
    /// logged, and the result is still empty.
    /// </summary>
    private string GetKbArticleIdentifier(string updateName)
    {
        var kbArticleId = string.Empty;

        try
        {
            Match match = Regex.Match(updateName, @"KB\d+");
            kbArticleId = match.Value;
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Exception while extracting KB identifier");
        }

        return kbArticleId;
    }

    /// <summary>
    /// The check for "default" is case-sensitive. For example, title "default" with category
    /// "Security Update" gives "Security Update for Microsoft Windows", and with no category it
    /// gives "Update for Microsoft Windows".
    /// </summary>
    private string FormatUpdateTitle(string updateTitle, string updateCategory)
    {
        return string.IsNullOrEmpty(updateTitle) || updateTitle.Equals("default")
            ? (string.IsNullOrEmpty(updateCategory) ? "Update for Microsoft Windows" : updateCategory + " for Microsoft Windows")
            : updateTitle;
    }
}
