/*
 * Launches URIs, files and executables, and checks whether a handler is installed for a URI scheme
 * or file type. Each launch first calls the virtual-app helper's TryLaunchUriOutsideJob. Only when
 * that returns false does it fall back to the Windows launcher or to starting explorer with the
 * resource path. LaunchFileAsync, LaunchResourceWithExplorer and IsAppInstalledAsync catch
 * exceptions, log them and do not rethrow. CanLaunchUriAsync and IsAppInstalled let exceptions
 * reach the caller.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using Microsoft.VisualStudio.Threading;
using Microsoft.Windows.ApplicationModel.DynamicDependency;
using Microsoft.Windows.AppNotifications;
using Windows.ApplicationModel.AppService;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.App.Logic.Apis;
using Microsoft.UI.Xaml.Shapes;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Management.Deployment;
using Windows.System;
using Windows.Foundation;
using System.Security.Cryptography.X509Certificates;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.GDPR;
using System.Security.Cryptography;
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

[ExcludeFromCodeCoverage]
public class LauncherService : ILauncherService
{
    private readonly ILogger<LauncherService> logger;

    private readonly IVirtualAppResourceLaunchHelper virtualAppResourceLaunchHelper;

    /// <summary>
    /// Package family name passed to QueryUriSupportAsync when appType is 1, so only that package
    /// counts as a handler.
    /// </summary>
    private readonly string pFNVM = "EvteToInc.EvteToViewClient_23chmsjxv380w";

    public LauncherService
    (
        ILogger<LauncherService> logger,
        IVirtualAppResourceLaunchHelper virtualAppResourceLaunchHelper
    ) {
        this.logger = logger;
        this.virtualAppResourceLaunchHelper = virtualAppResourceLaunchHelper;
    }

    public async Task LaunchUriAsync(Uri uri, LaunchOptions launchOptions)
    {
        // With no fallback URI the helper receives an empty string. The helper call runs on the
        // thread pool.
        var fallbackUri = launchOptions.FallbackUri?.OriginalString ?? string.Empty;
        if (await Task.Run(() => virtualAppResourceLaunchHelper.TryLaunchUriOutsideJob(uri.OriginalString, string.Empty, fallbackUri)))
        {
            return;
        }

        // This is reached only when the helper did not launch the URI. It maps the app's options
        // onto the Windows launcher options.
        var launcherOptions = new Windows.System.LauncherOptions
        {
            DisplayApplicationPicker = launchOptions.DisplayApplicationPicker,
            FallbackUri = launchOptions.FallbackUri
        };

        await Windows.System.Launcher.LaunchUriAsync(uri, launcherOptions);
    }

    /// <summary>
    /// appType 1 queries a URI scheme against the pFNVM package. Any other value asks whether some
    /// handler is registered for the .ica file type.
    /// </summary>
    public async Task<bool> IsAppInstalled(int appType)
    {
        if (appType == 1)
        {
            // Workaround - We are checking Dummy URI which is not installed in Machine
            var dummyResult = await Windows.System.Launcher.QueryUriSupportAsync(new Uri("evteto-view://"), Windows.System.LaunchQuerySupportType.Uri, pFNVM);
            return dummyResult == Windows.System.LaunchQuerySupportStatus.Available;
        }
        else
        {
            // Workaround - We are checking Dummy attacment which is not installed in Machine
            var hostObject = await Windows.Storage.ApplicationData.Current.LocalFolder
                    .CreateFileAsync("sample.ica", CreationCollisionOption.OpenIfExists);
            var fileResult = await Windows.System.Launcher.QueryFileSupportAsync(hostObject);
            return fileResult == Windows.System.LaunchQuerySupportStatus.Available;
        }
    }

    public async Task<bool> IsAppInstalledAsync(string protocol)
    {
        try
        {
            // A malformed protocol string makes the Uri constructor throw. The catch below turns
            // that into false.
            var supportStatus = await Windows.System.Launcher.QueryUriSupportAsync(new Uri(protocol), Windows.System.LaunchQuerySupportType.Uri).AsTask().ConfigureAwait(false);
            logger.LogInformation("Protocol {protocol}, {supportResult}", protocol, supportStatus);

            return supportStatus == Windows.System.LaunchQuerySupportStatus.Available;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error while checking {protocol} support", protocol);
            return false;
        }
    }

    public Task LaunchUriAsync(Uri uri)
    {
        // The call runs on the thread pool. A null uri passes a null path on to
        // LaunchResourceWithExplorer.
        return Task.Run(() => LaunchResourceWithExplorer(uri?.OriginalString));
    }

    public async Task<bool> CanLaunchUriAsync(Uri launchUri)
    {
        var result = await Windows.System.Launcher.QueryUriSupportAsync(launchUri, Windows.System.LaunchQuerySupportType.Uri);
        logger.LogInformation("Support status for URI {LaunchUri}: {Result}", launchUri, result);

        return result == Windows.System.LaunchQuerySupportStatus.Available;
    }

    public void LaunchExecutable(string filePath, string arguments)
    {
        // Runs synchronously on the caller's thread, unlike the URI overload.
        LaunchResourceWithExplorer(filePath, arguments);
    }

    public async Task LaunchFileAsync(string filename)
    {
        await LaunchFileAsync(filename, string.Empty);
    }
    public async Task LaunchFileAsync(string filename, string relativeFolderPath)
    {
        try
        {
            // The path is relative to LocalFolder. An empty relativeFolderPath resolves to
            // LocalFolder itself.
            var path = System.IO.Path.Combine(ApplicationData.Current.LocalFolder.Path, relativeFolderPath);
            var folder = await StorageFolder.GetFolderFromPathAsync(path);
            StorageFile file = await folder.GetFileAsync(filename);
            await Windows.System.Launcher.LaunchFileAsync(file);
        }
        catch (Exception exception)
        {
            // A missing folder or file ends here. The caller receives no signal that the launch
            // failed.
            logger.LogError(exception, nameof(LaunchFileAsync));
        }
    }

    public void LaunchResourceWithExplorer(string resourcePath, string arguments = "")
    {
        try
        {
            // Executables and the options-less URI overload go through this helper with no
            // fallback URI.
            if (virtualAppResourceLaunchHelper.TryLaunchUriOutsideJob(resourcePath, arguments, string.Empty))
            {
                return;
            }

            logger.LogInformation("Launching resource with explorer, ResourcePath:{ResourcePath}, Arguments:{Arguments}", resourcePath, arguments);
            using var process = new Process();
            process.StartInfo = new ProcessStartInfo
            {
                FileName = InfraApplicationConstants.ExplorerExePath,
                Arguments = string.IsNullOrEmpty(arguments) ? $"\"{resourcePath}\"" : $"\"{resourcePath}\" {arguments}",
                UseShellExecute = true
            };

            // The using declaration disposes the Process object when the method returns, which
            // releases the handle without ending the started process.
            process.Start();
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Exception while launching resource: {ResourcePath}", resourcePath);
        }
    }
}
