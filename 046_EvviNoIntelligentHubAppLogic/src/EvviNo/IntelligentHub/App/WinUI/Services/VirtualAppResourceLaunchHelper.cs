/*
 * Opens non-file URIs by running JalsaTro.exe from the AgentUI folder under the INSTALLDIR value
 * of the LanvaRen registry key, passing 'launchuri', the URI and an optional fallback URI.
 * TryLaunchUriOutsideJob screens the input, TryLaunchUriViaJalsaTro finds the executable and
 * builds the arguments, and TryStartProcess runs it and waits for it to exit. Each failure, from a
 * missing registry value to a non-zero exit code, is logged and returned as false, so the caller
 * can open the URI some other way.
 */
namespace EvviNo.IntelligentHub.App.WinUI.Services;

using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.RegistryHelper;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;

/// <summary>
/// Starts URIs through the agent's JalsaTro.exe, located through the LanvaRen registry install
/// directory.
/// </summary>
public class VirtualAppResourceLaunchHelper : IVirtualAppResourceLaunchHelper
{
    private const string LanvaRenRegistrySubKey = @"SOFTWARE\LANVAREN";
    private const string LanvaRenInstallDirValueName = "INSTALLDIR";
    /// <summary>
    /// Upper bound in milliseconds on how long the calling thread blocks waiting for JalsaTro.exe
    /// to exit.
    /// </summary>
    private const int JalsaTroExitTimeoutMs = 5000;

    private readonly ILogger<VirtualAppResourceLaunchHelper> logger;
    private readonly IFileSystemWrapper fileSystemWrapper;
    private readonly IRegistryManager registryManager;

    public VirtualAppResourceLaunchHelper(
        ILogger<VirtualAppResourceLaunchHelper> logger,
        IFileSystemWrapper fileSystemWrapper,
        IRegistryManager registryManager)
    {
        this.logger = logger;
        this.fileSystemWrapper = fileSystemWrapper;
        this.registryManager = registryManager;
    }

    /// <summary>
    /// Attempts to launch a non-file URI via JalsaTro.
    /// </summary>
    public bool TryLaunchUriOutsideJob(string resourcePath, string arguments, string fallbackUri)
    {
        if (!string.IsNullOrEmpty(arguments))
        {
            return false;
        }

        if (!Uri.TryCreate(resourcePath, UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.Scheme))
        {
            return false;
        }

        if (uri.Scheme.Equals(Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // The original string, not the parsed Uri, is passed on, so JalsaTro gets it exactly as
        // given.
        if (this.TryLaunchUriViaJalsaTro(resourcePath, fallbackUri))
        {
            this.logger.LogInformation("Launched URI via JalsaTro, Scheme:{Scheme}, LaunchUrlLength:{LaunchUrlLength}", uri.Scheme, resourcePath.Length);
            return true;
        }

        this.logger.LogWarning("JalsaTro launch failed for scheme {Scheme}. Falling back to explorer.", uri.Scheme);
        return false;
    }

    public bool TryLaunchUriViaJalsaTro(string uri, string fallbackUri)
    {
        // Registry, file-check and process-start exceptions all end in the catch below and become
        // false.
        try
        {
            var jalsaTroExePath = this.GetJalsaTroExePath();
            if (jalsaTroExePath == null)
            {
                this.logger.LogWarning("LanvaRen install directory not found in registry; skipping JalsaTro launch.");
                return false;
            }

            if (!this.fileSystemWrapper.IsFileExists(jalsaTroExePath))
            {
                this.logger.LogWarning("JalsaTro.exe not found at {Path}", jalsaTroExePath);
                return false;
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = jalsaTroExePath,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // Build arguments in the documented order: launchuri <uri> [<fallback-uri>]
            startInfo.ArgumentList.Add("launchuri");
            // ArgumentList quotes each entry as its own argument, so a URI containing spaces or
            // '&' reaches JalsaTro as a single argument.
            startInfo.ArgumentList.Add(uri);
            // A null or empty fallback is left out rather than passed as an empty argument.
            if (!string.IsNullOrEmpty(fallbackUri))
            {
                startInfo.ArgumentList.Add(fallbackUri);
            }

            return this.TryStartProcess(startInfo);
        }
        catch (Exception ex)
        {
            this.logger.LogWarning(ex, "Exception launching URI via JalsaTro.");
            return false;
        }
    }

    /// <summary>
    /// Virtual so the process start can be replaced; true means the process started, exited within
    /// JalsaTroExitTimeoutMs and returned exit code 0.
    /// </summary>
    protected virtual bool TryStartProcess(ProcessStartInfo processStartInfo)
    {
        // Disposing the Process object only releases its handle; it does not stop the process.
        using var process = Process.Start(processStartInfo);

        if (process == null)
        {
            this.logger.LogWarning("JalsaTro.exe process failed to start.");
            return false;
        }

        if (!process.WaitForExit(JalsaTroExitTimeoutMs))
        {
            this.logger.LogWarning("JalsaTro.exe did not exit within the expected timeout. Terminating process.");
            try
            {
                // If Kill throws, for example because the process exited in the meantime, the
                // error is only logged; a timeout returns false either way.
                process.Kill();
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Failed to terminate JalsaTro.exe after timeout.");
            }

            return false;
        }

        if (process.ExitCode != 0)
        {
            this.logger.LogWarning("JalsaTro.exe exited with non-zero exit code {ExitCode}.", process.ExitCode);
            return false;
        }

        return true;
    }

    private string? GetJalsaTroExePath()
    {
        try
        {
            using var localMachine = this.registryManager.OpenBaseKey();
            using var lanvaRenKey = this.registryManager.OpenSubKey(localMachine, LanvaRenRegistrySubKey);

            // A null or empty INSTALLDIR value, or any exception while reading it, ends in a null
            // result.
            var installDir = this.registryManager.GetValue<string?>(lanvaRenKey, LanvaRenInstallDirValueName, null);

            if (!string.IsNullOrEmpty(installDir))
            {
                // For example, an INSTALLDIR of 'C:\Program Files\LanvaRen' yields 'C:\Program
                // Files\LanvaRen\AgentUI\JalsaTro.exe'.
                return Path.Combine(installDir, "AgentUI", "JalsaTro.exe");
            }
        }
        catch (Exception ex)
        {
            this.logger.LogWarning(ex, "Failed to read LanvaRen install dir from registry.");
        }

        return null;
    }
}
