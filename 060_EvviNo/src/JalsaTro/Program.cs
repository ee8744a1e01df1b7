/*
 * Runs a single-instance tray process that needs admin rights and drives the Hub user-task work.
 * Main takes a named mutex, builds the DI container through RegisterServices and relaunches itself
 * elevated via ElevateProcessIfNotElevated when the user is not an admin. It then reads the badge
 * count over Hub client communication, shows the tray icon and starts the user task handler on the
 * thread pool while the main thread runs a WinForms message loop. Both the handler finishing and
 * the handler faulting call Application.Exit, which ends the loop, disposes the icon and lets Main
 * observe the result.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.AppManagerBusiness.DI;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Provider.Onboarding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.UserProcess.Business;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.DeviceManagementResources.DI;
using EvviNo.Hub.DeviceState;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;
using EvviNo.Hub.Win32Agent.DI;
using System.Windows.Forms;

namespace JalsaTro
{
  public class Program
  {
    /// <summary>
    /// Every launch of this executable uses the same mutex name, which is what makes the instance
    /// check below work across processes.
    /// </summary>
    private static readonly Mutex SingleInstanceMutex = new Mutex(initiallyOwned: true, "A23b2b70-bd55-4203-84e0-723682b5eb16");
    private static readonly CancellationWrapper CancellationWrapper = new CancellationWrapper();
    private static IHelper helper;
    /// <summary>
    /// Set only by WaitOne, so the finally block releases the mutex only when this process took it.
    /// </summary>
    private static bool mutexAcquired = false;
    private static IProcessIcon processIcon;
    private static ILogger<Program> logger;

    [STAThread]
    public static async Task Main(string[] args)
    {
      try
      {
        // A zero timeout never blocks: when another process holds the mutex this returns false and
        // Main exits without building services.
        mutexAcquired = SingleInstanceMutex.WaitOne(TimeSpan.Zero);
        if (!mutexAcquired)
        {
          return;
        }

        var serviceCollection = new ServiceCollection();
        serviceCollection.ConfigureLogger();
        var pluginResolver = new PluginResolver(Assembly.GetAssembly(typeof(Program)));
        RegisterServices(serviceCollection, pluginResolver);

        // The provider is disposed asynchronously only after the message loop has ended and the
        // work task has been awaited.
        await using (var serviceProvider = serviceCollection.BuildServiceProvider<IJalsaTro>(pluginResolver))
        {
          helper = serviceProvider.GetRequiredService<IHelper>();

          // Check if the user have admin privileges
          if (!ElevateProcessIfNotElevated())
          {
            // A non-admin run has at most requested an elevated copy; this copy leaves, and the
            // finally block still releases the mutex.
            return;
          }

          processIcon = serviceProvider.GetRequiredService<IProcessIcon>();

          // Custom exception handlers.
          AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

          // The logger is set only here, so an exception thrown before this line reaches the catch
          // block with a null logger and goes unlogged.
          logger = serviceProvider.GetRequiredService<ILogger<Program>>();

          Application.ApplicationExit += OnApplicationExit;
          var handleCommunication = serviceProvider.GetRequiredService<IHandleCommunication>();
          var userTaskHandler = serviceProvider.GetRequiredService<IUserTaskHandler>();
          {
            logger.LogInformation($"JalsaTro starting Hub client communications.");
            // The async call runs on the thread pool and Main blocks until it returns; any count
            // above zero is passed to the icon as true.
            var badgeCount = Task.Run(() => handleCommunication.GetDataAsync<int>("HubConfigurations", "BadgeCount")).GetAwaiter().GetResult();
            // The icon's window is made on the thread that first shows it: Main's, which runs its message loop below.
            processIcon.DisplayIcon(badgeCount > 0);

            // StartAsync receives the same CancellationWrapper instance that RegisterServices
            // registers as IProcessCancellationProvider, so services and the handler share one
            // cancellation source.
            var work = Task.Run(async () =>
            {
              logger.LogInformation($"JalsaTro starting User Task Handler.");
              await userTaskHandler.StartAsync(CancellationWrapper.CancellationSource).ConfigureAwait(false);
              Application.Exit();
            });
            // A fault in the work ends the loop too, and is then logged below as before.
            work.ContinueWith(_ => Application.Exit(), TaskContinuationOptions.OnlyOnFaulted);
            // No form is passed, so the loop runs until one of the two Application.Exit calls
            // above.
            Application.Run();
            // Rethrows a fault from the work task so that the catch block logs it.
            work.GetAwaiter().GetResult();
          }
        }
      }
      catch (Exception e)
      {
        // A local copy is taken because the static field may still be null here.
        var log = logger;
        log?.LogError(e, "Crash in process windows agent Ipc");
      }
      finally
      {
        if (mutexAcquired)
          SingleInstanceMutex.ReleaseMutex();
      }
    }

    /// <summary>
    /// Extension registrations run in order; TryAdd calls below add a service only if nothing has
    /// registered it yet.
    /// </summary>
    public static IServiceCollection RegisterServices(IServiceCollection serviceCollection, PluginResolver pluginResolver)
    {
      // The tray is the IJalsaTro plugin: its plugin registrations go into this collection, as the service's do.
      pluginResolver.AddServiceCollection(nameof(IJalsaTro), serviceCollection);
      serviceCollection.AddProvider();
      serviceCollection.AddCommonWin32Utilities();
      serviceCollection.AddDeviceManagement();
      serviceCollection.AddInterrogatorToCollection();
      // Resolving IServiceProvider returns the provider doing the resolving.
      serviceCollection.AddTransient<IServiceProvider>((sp) => sp);
      serviceCollection.AddCommonCommandProcessorServicesToCollection();
      serviceCollection.AddUserProcessServicesToCollection();
      serviceCollection.AddDiagnosticBusiness();
      serviceCollection.AddUserCommonServiceBusinessToCollection();
      serviceCollection.AddClientCommunicationToCollection<IJalsaTro>(pluginResolver);
      serviceCollection.AddDeviceManagementResources();
      serviceCollection.AddWin32AgentPluginDependencies();
      serviceCollection.AddWin32AgentAppx();
      serviceCollection.AddAppManagerProvisionHandlers();
      serviceCollection.AddFileExecutionHandlers();
      serviceCollection.AddProvisionParsers();
      serviceCollection.AddConditionHandlers();

      serviceCollection.TryAddSingleton<IProcessIcon, ProcessIcon>();

      serviceCollection.TryAddTransient<NotifyEventManager>();
      serviceCollection.TryAddTransient<INotifyEventManager, NotifyEventManager>();
      serviceCollection.TryAddSingleton<IToastNotificationHandler, ToastNotificationHandler>();
      // Keyed by IPC type name; overwriteExistingMapping replaces any handler mapped to that name
      // by the earlier registrations.
      serviceCollection.AddTransient<IIpcHandlerAsync, LogCollectionHandler>(IpcTypes.GenerateLogs.ToString(), overwriteExistingMapping: true);
      serviceCollection.AddTransient<IIpcHandlerAsync, PushLogNotificationHandler>(nameof(IpcTypes.PushLogNotification), overwriteExistingMapping: true);

      // Registers the static instance itself, so resolving IProcessCancellationProvider gives the
      // object whose source Main passes to StartAsync.
      serviceCollection.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);
      serviceCollection.TryAddTransient<IOnboardingDetailProvider, OnboardingDetailProvider>();

      return serviceCollection;
    }

    /// <summary>
    /// Shell execution lets Windows open the URI with its registered handler; it returns false only
    /// when Process.Start throws.
    /// </summary>
    private static bool TryLaunchUri(string uri)
    {
      try
      {
        var startInfo = new ProcessStartInfo
        {
          FileName = uri,
          UseShellExecute = true
        };
        using (var process = Process.Start(startInfo))
        {
          // Process.Start can return null when the shell reuses an existing process, which still
          // counts as success here.
          logger.LogInformation("LaunchUri shell dispatch succeeded, ProcessCreated:{ProcessCreated}", process != null);
          return true;
        }
      }
      catch (Exception ex)
      {
        logger.LogError(ex, "LaunchUri failed.");
        return false;
      }
    }

    private static void OnApplicationExit(object sender, EventArgs e)
    {
      processIcon?.Dispose();
    }

    /// <summary>
    /// Returns true only for an admin user; otherwise it asks for a "runas" relaunch of this
    /// executable and returns false whether or not that launch starts.
    /// </summary>
    private static bool ElevateProcessIfNotElevated()
    {
      // Is the user an admin
      if (!helper.IsAdminUser)
      {
        ProcessStartInfo processInfo = new ProcessStartInfo()
        {
          UseShellExecute = true,
          WorkingDirectory = Environment.CurrentDirectory,
          FileName = Application.ExecutablePath,
          Verb = "runas",
        };
        try
        {
          Process.Start(processInfo);
        }
        catch (Exception)
        {
          // failed to elevate or user declined UAC prompt.
          return false;
        }

        return false;
      }

      return true;
    }

    /// <summary>
    /// Only logs the message at critical level; nothing here marks the exception as handled.
    /// </summary>
    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      var exception = e.ExceptionObject as Exception;
      var log = logger;
      log?.LogCritical("CurrentDomain_UnhandledException -- {Message}", exception?.Message);
    }
  }
}
