/*
 * Launches a native app for an app id and falls back to the app detail page when it cannot.
 * Control runs from LaunchEntitlementAsync into the id-based TryLaunchAppAsync, which takes the
 * launch data from the entitlement's MDM additional info or, when no entitlement exists, from
 * fetched app details. TryLaunchFromAdditionalInfoAsync reads the command and type out of that
 * dictionary and hands them to the command-based TryLaunchAppAsync, which opens a URI or starts an
 * executable through the launcher service. The launch steps log and swallow their exceptions and
 * report failure as false, so the caller only decides whether to navigate.
 */
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;

namespace EvviNo.IntelligentHub.App.Logic.Services;

public class NativeAppLaunchService : ILaunchService
{
    private readonly ILogger<NativeAppLaunchService> logger;
    private readonly IEntitlementService entitlementService;
    private readonly ILauncherService launcherService;
    private readonly IExperienceManager experienceManager;
    private readonly IAppDetailsService appDetailsService;
    private readonly IFileSystemWrapper fileSystemWrapper;

    public NativeAppLaunchService(ILogger<NativeAppLaunchService> logger, IEntitlementService entitlementService, ILauncherService launcherService, IExperienceManager experienceManager, IAppDetailsService appDetailsService, IFileSystemWrapper fileSystemWrapper)
    {
        this.logger = logger;
        this.entitlementService = entitlementService;
        this.launcherService = launcherService;
        this.experienceManager = experienceManager;
        this.appDetailsService = appDetailsService;
        this.fileSystemWrapper = fileSystemWrapper;
    }

    public async Task LaunchEntitlementAsync(string appId)
    {
        var entitlement = await entitlementService.GetEntitlementAsync(appId).ConfigureAwait(false);

        // A missing entitlement is only logged; the launch is still tried through the app details
        // lookup.
        if (entitlement is null)
        {
            this.logger.LogWarning("No entitlement found for AppId: {AppId}", appId);
        }

        // Building the detail tile needs an entitlement, so an unknown app id that fails to launch
        // ends with no navigation at all.
        if (!await TryLaunchAppAsync(appId, entitlement).ConfigureAwait(false))
        {
            // fallback to App Details
            if (entitlement is not null)
            {
                EntitlementTile entitlementTile = await EntitlementTileMapper.MapFromAsync(entitlement).ConfigureAwait(false);
                GoToAppDetail(entitlementTile);
            }
        }
    }

    private async Task<bool> TryLaunchAppAsync(string appId, Entitlement? entitlement)
    {
        this.logger.LogInformation("Attempting to launch app with AppId: {AppId}", appId);

        try
        {
            // Check if Entitlement has valid MdmAdditionalInfo with LaunchCommand and LaunchType
            if (entitlement?.MdmAdditionalInfo != null && entitlement.IsLaunchable)
            {
                this.logger.LogInformation("Entitlement is launchable for AppId: {AppId}", appId);
                return await TryLaunchFromAdditionalInfoAsync(entitlement.MdmAdditionalInfo).ConfigureAwait(false);
            }

            // If Entitlement is null, fetch App Details
            if (entitlement is null)
            {
                // Reached only when the entitlement is null; an entitlement that exists but is not
                // launchable skips this lookup, and the method returns false.
                this.logger.LogInformation("Fetching app details for AppId: {AppId}", appId);
                var appDetails = await appDetailsService.GetAppDetailsAsync(appId).ConfigureAwait(false);
                // Both comparisons are ordinal, so case must match exactly: a type of "native"
                // fails. A null appDetails fails the first comparison, so the details are non-null
                // when the line below runs.
                if (string.Equals(appDetails?.Type, "NATIVE", StringComparison.Ordinal) &&
                    string.Equals(appDetails?.InstallStatus, "ACTIVATED", StringComparison.Ordinal))
                {
                    this.logger.LogInformation("App details indicate the app is native and activated for AppId: {AppId}", appId);
                    // MdmAdditionalInfo may still be null here; GetLaunchCommand returns an empty
                    // command for a null dictionary, so the launch then returns false.
                    return await TryLaunchFromAdditionalInfoAsync(appDetails.MdmAdditionalInfo!).ConfigureAwait(false);
                }
            }
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Error while launching app with ID: {AppId}", appId);
        }

        return false;
    }

    private async Task<bool> TryLaunchAppAsync(string launchCommand, NativeAppLaunchType launchType)
    {
        // Initialized only to satisfy definite assignment; it holds a usable value only when the
        // TryCreate below succeeds.
        Uri validatedUri = null!;
        try
        {
            // If launch type is LaunchUri and valid Uri, launch
            bool canLaunch = launchType == NativeAppLaunchType.LaunchUri && Uri.TryCreate(launchCommand, UriKind.RelativeOrAbsolute, out validatedUri);

            // A URI launch needs three things: the LaunchUri type, a command that TryCreate
            // accepts (relative strings included, because of RelativeOrAbsolute) and the
            // launcher's confirmation that the URI can be opened.
            if (canLaunch)
            {
                canLaunch = await this.launcherService.CanLaunchUriAsync(validatedUri).ConfigureAwait(false);
            }

            if (canLaunch)
            {
                this.logger.LogInformation("Launching via uri: {LaunchCommand}", launchCommand);
                await this.launcherService.LaunchUriAsync(validatedUri).ConfigureAwait(false);
                return true;
            }

            // If launch type is LaunchPath and valid File exists, launch the executable.
            else if (launchType == NativeAppLaunchType.LaunchPath)
            {
                // Launch the executable with the command line options
                var (fileName, arguments) = EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions.StringExtensions.ExtractFileNameAndArgumentsFromCommand(Environment.ExpandEnvironmentVariables(launchCommand));

                // Environment variables were expanded before the command was split, so a command
                // such as %ProgramFiles%\Tool\tool.exe /quiet is checked against the real path. A
                // LaunchUri command that fails its checks never reaches this branch and ends as
                // false.
                if (this.fileSystemWrapper.IsFileExists(fileName))
                {
                    this.logger.LogInformation(
                        "Launching executable - LaunchCommand: {LaunchCommand}, FileName: {FileName}, Arguments: {Arguments}",
                        launchCommand,
                        fileName,
                        arguments);
                    // Started without awaiting, so true only means the call returned without
                    // throwing.
                    this.launcherService.LaunchExecutable(fileName, arguments);
                    return true;
                }
                else
                {
                    this.logger.LogError("File path does not exist or empty: {FilePath}", fileName);
                }
            }
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "Error while launching app with command: {LaunchCommand}", launchCommand);
        }

        // Reached by every failed attempt, including after a caught exception, so a failure can
        // log both an error and this warning.
        this.logger.LogWarning("Failed to launch app with command: {LaunchCommand} and type: {LaunchType}", launchCommand, launchType);
        return false;
    }

    private async Task<bool> TryLaunchFromAdditionalInfoAsync(Dictionary<string, object> additionalInfo)
    {
        // Retrieve launch command and type from additional info
        var launchCommand = GetLaunchCommand(additionalInfo);
        // A missing LaunchCommand key gives an empty string, and a non-string value gives null;
        // either one stops the launch here.
        if (!launchCommand.IsNullOrEmpty())
        {
            var launchType = GetLaunchType(additionalInfo);
            this.logger.LogInformation("Retrieved launch command: {LaunchCommand} and type: {LaunchType}", launchCommand, launchType);
            return await TryLaunchAppAsync(launchCommand!, launchType).ConfigureAwait(false);
        }

        return false;
    }

    private string? GetLaunchCommand(Dictionary<string, object>? mdmAdditionalInfo)
    {
        return mdmAdditionalInfo is not null && mdmAdditionalInfo.TryGetValue("LaunchCommand", out var command)
            ? command as string
            : string.Empty;
    }

    private NativeAppLaunchType GetLaunchType(Dictionary<string, object>? mdmAdditionalInfo)
    {
        // A missing key or a value whose text is not an enum name falls back to LaunchPath;
        // Enum.TryParse is case-sensitive here and also accepts numeric text.
        return mdmAdditionalInfo is not null && mdmAdditionalInfo.TryGetValue("LaunchType", out var type) &&
               Enum.TryParse<NativeAppLaunchType>(type.ToString(), out var parsedType)
            ? parsedType
            : NativeAppLaunchType.LaunchPath;
    }

    private void GoToAppDetail(EntitlementTile entitlement)
    {
        var navigationParameters = new NavigationParameters();
        // The tile is passed to the detail page under the DetailApp key.
        navigationParameters.Add("DetailApp", entitlement);
        logger.LogInformation("Go to app Detail {entitlement} ", entitlement);
        this.experienceManager.Navigate(HubExperiences.AppDetailPage.Name, navigationParameters, false);
    }
}
