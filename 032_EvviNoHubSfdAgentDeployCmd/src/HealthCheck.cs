/*
 * Repairs the install layout after an upgrade from an older hub by creating symbolic links from
 * legacy folder and file names to the current ones. CheckUpgradeHealth is the entry point: it
 * returns at once when the "CheckUpgradeHealth" flag reads true, and otherwise calls
 * CreateMissingSymLinks. That method gets its paths from BuildLinks and uses IsLegacyHub (which
 * reads the hub folder from the registry through GetHubInstallationDir) to choose between the two
 * branches. Each branch writes the flag only when it completes; an early failure leaves it
 * unwritten, so a later run tries again.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Common.Utils;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.DeployCmd
{
  [ExcludeFromCodeCoverage]
  public class HealthCheck
  {
    /// <summary>
    /// Old executable name; BuildLinks uses it for the link that points at the renamed executable.
    /// </summary>
    private const string LegacyDeployCmdFileName = "EvteTo.Hub.SfdAgent.DeployCmd.exe";

    private readonly ILogger logger;
    private readonly ISfdFlags sfdFlags;
    private readonly IKernel32 kernel32;

    public HealthCheck(ISfdFlags sfdFlags, IKernel32 kernel32, ILogger<HealthCheck> logger)
    {
      this.sfdFlags = sfdFlags;
      this.kernel32 = kernel32;
      this.logger = logger;
    }

    /// <summary>
    /// Called once at startup, before the agent service executes its command.
    /// </summary>
    public void CheckUpgradeHealth()
    {
      if (sfdFlags.GetFlag("CheckUpgradeHealth", out _))
      {
          return;
      }

      CreateMissingSymLinks();
    }

    /// <summary>
    /// Pure path builder: it reads only the Program Files folder, has no side effects and touches
    /// nothing on disk. The folder link goes from the old vendor folder to the new one. The exe and
    /// config links both sit inside the new folder, beside the files they point to, so the old file
    /// names resolve there.
    /// </summary>
    private static void BuildLinks(out string legacyFolder, out string targetFolder, out string legacyExe,
        out string targetExe, out string legacyConfig, out string targetConfig)
    {
      var programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

      legacyFolder = Path.Combine(programFilesFolder, "EvteTo", "SfdAgent");
      targetFolder = Path.Combine(programFilesFolder, "EvviNo", "SfdAgent");

      legacyExe = Path.Combine(programFilesFolder, "EvviNo", "SfdAgent", LegacyDeployCmdFileName);
      targetExe = Path.Combine(programFilesFolder, "EvviNo", "SfdAgent",
          "EvviNo.Hub.SfdAgent.DeployCmd.exe");
      legacyConfig = Path.Combine(programFilesFolder, "EvviNo", "SfdAgent",
          "EvteTo.Hub.SfdAgent.DeployCmd.exe.config");
      targetConfig = Path.Combine(programFilesFolder, "EvviNo", "SfdAgent",
          "EvviNo.Hub.SfdAgent.DeployCmd.exe.config");
    }

    /// <summary>
    /// Defaults to legacy when the install folder or TaskScheduler.exe cannot be found. Otherwise
    /// any version below 24.10 counts as legacy: 23.5 and 24.9 are legacy, while 24.10 and 25.0 are
    /// not.
    /// </summary>
    private bool IsLegacyHub()
    {
        var isLegacy = true;
        var hubInstallationDir = GetHubInstallationDir();
        if (!string.IsNullOrEmpty(hubInstallationDir))
        {
            var taskSchedulerPath = Path.Combine(hubInstallationDir, "AgentUI", "TaskScheduler.exe");
            if (File.Exists(taskSchedulerPath))
            {
                var taskSchedulerVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(taskSchedulerPath);
                isLegacy = (taskSchedulerVersionInfo.FileMajorPart < 24) || ((taskSchedulerVersionInfo.FileMajorPart == 24) && (taskSchedulerVersionInfo.FileMinorPart < 10));
            }
        }

        return isLegacy;
    }

    /// <summary>
    /// Returns null when the registry key or its INSTALLDIR value is missing. It also returns null
    /// when the value is not a string, because the cast then throws and the catch below absorbs it.
    /// </summary>
    private string GetHubInstallationDir()
    {
        string lanvarenInstallDir = null;
        try
        {
            using var lanvarenRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\LanvaRen");
            if (lanvarenRegistryKey != null)
            {
                var installDir = lanvarenRegistryKey.GetValue("INSTALLDIR");
                if (installDir != null)
                {
                    lanvarenInstallDir = (string) installDir;
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to read LanvaRen INSTALLDIR: {LastWin32Error} {Exception}",
                Marshal.GetLastWin32Error(), ex.Message);
        }

        return lanvarenInstallDir;
    }


    private void CreateMissingSymLinks()
    {
      BuildLinks(out var legacyFolder, out var targetFolder, out var legacyExe, out var targetExe, out var legacyConfig,
          out var targetConfig);

      if (IsLegacyHub())
      {
          logger.LogInformation("LegacyHub Detected. CreateMissingSymLinks");

        // Parent of legacyFolder; the link cannot be created unless this folder exists.
        var legacyHubFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "EvteTo");

        try
        {
          // Runs only when the folder link is absent. A real directory at the legacy path is
          // deleted recursively, because a link cannot be created over an existing path.
          if (!FileUtils.SymbolicLinkExists(legacyFolder, true))
          {
            if (!Directory.Exists(legacyHubFolder))
            {
              Directory.CreateDirectory(legacyHubFolder);
            }
            else
            {
              if (Directory.Exists(legacyFolder))
              {
                Directory.Delete(legacyFolder, true);
              }
            }

              var success =
                kernel32.CreateSymbolicLink(legacyFolder, targetFolder, SymbolicLinkFlags.Directory);
            if (!success)
            {
              logger.LogError("Failed to create symbolic link {LegacyFolder}: {LastWin32Error}",
                legacyFolder, Marshal.GetLastWin32Error());
              return;
            }
          }

          // The file links are tried in order: exe, then config. Each one is skipped if it already
          // exists, so a run that was cut short resumes at the first link still missing.
          if (!FileUtils.SymbolicLinkExists(legacyExe, false))
          {
            var success = kernel32.CreateSymbolicLink(legacyExe, targetExe, SymbolicLinkFlags.File);
            if (!success)
            {
              logger.LogError("Failed to create symbolic link {LegacyExe}: {LastWin32Error}", legacyExe,
                Marshal.GetLastWin32Error());
              return;
            }
          }

          if (!FileUtils.SymbolicLinkExists(legacyConfig, false))
          {
            var success = kernel32.CreateSymbolicLink(legacyConfig, targetConfig, SymbolicLinkFlags.File);
            if (!success)
            {
              logger.LogError("Failed to create symbolic link {LegacyConfig}: {LastWin32Error}", legacyConfig,
                Marshal.GetLastWin32Error());
              return;
            }
          }

          // Reached only after all three links exist, so any failed or throwing step leaves the
          // flag unwritten.
          sfdFlags.SetFlag("CheckUpgradeHealth", false);
        }
        catch (Exception e)
        {
          logger.LogError(e, "Failed to create symbolic links");
        }
      }
      else
      {
          // Newer hubs need no links, so the flag is written at once.
          logger.LogInformation("NewHub Detected. CreateMissingSymLinks");
          sfdFlags.SetFlag("CheckUpgradeHealth", false);
      }

    }
  }
}
