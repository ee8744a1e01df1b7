/*
 * Console entry point for the deploy command. It sets up logging from the arguments and builds the
 * DI container through the registration extensions. It then runs the upgrade health check, updates
 * feature flags and returns the exit code from ISfdAgentService.ExecuteAsync. Serilog is closed
 * and flushed exactly once per run. For an uninstall that cleans up logs it is closed early,
 * before the service runs; otherwise it is closed in the finally block, and a failure there is
 * written to DeployCmdExit.log. Any exception that escapes makes Main return -1.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Logging;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.DI;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Logging;

namespace EvviNo.Hub.SfdAgent.DeployCmd
{
  using Utils = EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils;

  [ExcludeFromCodeCoverage]
  public class Program
  {
    protected Program() { }

    /// <summary>
    /// Null until logging is configured, so every use goes through "?.".
    /// </summary>
    private static ILogger<Program> logger;

    public static async Task<int> Main(string[] args)
    {
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

      Utils.Name = Assembly.GetExecutingAssembly().GetName().Name;

      AppDataFolder.LogFileName = Utils.Name;


      var argsString = string.Join(" ", args);
      // Both switches are matched case-insensitively anywhere in the joined arguments.
      var get = argsString.ToLower().Contains("/get");
      var version = argsString.ToLower().Contains("/version");

      // Console output is on unless /get or /version is given. /consoleloggingalwayson turns it
      // back on even then.
      var consoleLogging = ((!(version || get)) || (argsString.ToLower().Contains("/consoleloggingalwayson")));

      try
      {
        var serviceCollection = new ServiceCollection();

        // Example: with assembly "X", /get logs to "X.get-.log". When /deploy is missing, or
        // "/deploy check" is given, logs go to "X.nondeploy-.log"; other calls use "X-.log".
        // Unlike the checks above, the /deploy checks are case-sensitive.
        var logName = Assembly.GetExecutingAssembly().GetName().Name + "-.log";

        if (get)
        {
          logName = logName.Replace("-.log", ".get-.log");
        }
        else if (!argsString.Contains("/deploy") || argsString.Contains("/deploy check"))
        {
          logName = logName.Replace("-.log", ".nondeploy-.log");
        }

        // Fallback values; the tuple returned by ConfigureLogger replaces both.
        var retentionDays = 14;
        long fileSizeLimit = 52428800L;
        var logFilePath = Configuration.AppDataFolder.GetPathStatic(SfdConstants.Folder.Log);

        (retentionDays, fileSizeLimit) = EvviNo.Hub.SfdAgent.Logging.ServiceCollectionExtensions.ConfigureLogger(serviceCollection, logFilePath,
          logName, consoleLogging, FeatureFlags.GetSeqUrl());

        LogDirectoryManager.DeleteExpiredLogs(logFilePath, TimeSpan.FromDays(retentionDays));

        logger = Log.CreateLogger<Program>();

        Log.LogAssemblyInfo(logger, args);

        logger?.LogDebug($"Configuring HubClient logger. RetentionDays = {retentionDays}, FileSizeLimiteByters = {fileSizeLimit}");

        Utils.Initialize(Logger.CreateLogger("HubClient"), new PluginResolver());

        var isUninstallWithCleanupLogs = false;

        try
        {
          serviceCollection.UseDeployCmd();
          serviceCollection.UseSfdAgent();


          serviceCollection.AddHealthCheck();

          var serviceProvider = serviceCollection.BuildServiceProvider();

          // Resolved only for its construction; the result is discarded.
          serviceProvider.GetService<IAppDataFolder>();

          var service = serviceProvider.GetService<ISfdAgentService>();
          var featureFlags = serviceProvider.GetService<FeatureFlags>();
          var stateStore = serviceProvider.GetService<StateStore>();

          // For legacy hub upgrade
          serviceProvider.GetService<HealthCheck>().CheckUpgradeHealth();

          isUninstallWithCleanupLogs = IsUninstallWithCleanupLogs(stateStore, argsString);
          // Closes the log file before the service runs, and detaches the trace logger so nothing
          // writes to the closed sink. The finally block then skips its own close.
          if (isUninstallWithCleanupLogs)
          {
            // For /uninstall with CleanupLogs, close serilog file completely
            await Task.Run(() => {
              Serilog.Log.CloseAndFlush();
              TraceSourceExtensions.Logger = null;
            }).ConfigureAwait(false);
          }
          else
          {
              TraceSourceExtensions.Logger = logger;
          }

          logger?.LogDebug("Updating feature flags.");
          featureFlags.UpdateFeatureFlags();

          return await service
            .ExecuteAsync(args)
            .ConfigureAwait(false);
        }
        catch (Exception e)
        {
          logger?.LogError(e, "Outer exception");
        }
        finally
        { 
          logger?.LogInformation(Utils.Name + " Exiting.");

          try
          {
            // Prevents a second close after the early uninstall close.
            if (!isUninstallWithCleanupLogs)
            {
              await Task.Run(() => {
                // Don't try to show progress or return a response because DeployCmd is no longer running.
                // just gracefully close the logger, so we don't leave behind lock files.
                Serilog.Log.CloseAndFlush();

                LogDirectoryManager.SetDirUserReadAccess(logFilePath);
              }).ConfigureAwait(false);
            }
          }
          catch (Exception e)
          {
            // Fallback record written to the log folder when closing the log fails.
            var path = Path.Combine(logFilePath, "DeployCmdExit.log");
            var text = $"{DateTime.UtcNow:u} - {Utils.Name} Exiting ({Process.GetCurrentProcess().Id}) - Exception {e}. {Environment.NewLine}";
            File.AppendAllText(path, text);
          }
        }
      }
      catch (Exception e)
      {
        if (consoleLogging)
        {
          Console.WriteLine(e);
        }
      }
      finally
      {
        if (consoleLogging)
        {
          Console.WriteLine($"{DateTime.UtcNow:u} - {Utils.Name} Exiting ({Process.GetCurrentProcess().Id}).");
        }
      }

      // Reached only when no return value came from ExecuteAsync, meaning an exception was caught.
      return -1;
    }


    /// <summary>
    /// Checks in order and short-circuits. Example: "/Install" stops at the first test without
    /// consulting the state store. "/UNINSTALL" is true only when evidence is not preserved and the
    /// "UninstallFlag" flag reports true. An empty argument string gives false.
    /// </summary>
    internal static bool IsUninstallWithCleanupLogs(IStateStore stateStore, string argsString)
    {
      if (string.IsNullOrEmpty(argsString)) return false;

      var uninstallFlagTime = default(DateTime);
      return (argsString.IndexOf("/uninstall", StringComparison.OrdinalIgnoreCase) >= 0) &&
             !stateStore.ShouldPreserveUninstallEvidence() &&
             stateStore.GetFlag("UninstallFlag", out uninstallFlagTime);
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      // Null when the thrown object is not an Exception; it is still logged as critical.
      var exception = e.ExceptionObject as Exception;

      logger?.LogCritical(exception, $"CurrentDomain_UnhandledException");
    }
  }
}
