/*
 * Registers the user-process services on an IServiceCollection, mainly IPC request handlers stored
 * under a string key equal to an IpcTypes member name, plus the singletons they and the handler
 * factory depend on. Handlers are registered either as IIpcHandler or as IIpcHandlerAsync, so a
 * key is found only through the interface it was registered under. TryAdd calls leave an earlier
 * registration of the same service in place, while plain Add calls append. Some factories resolve
 * IHelper, IJalsaTro and named IManageUwpApp entries, which must be registered elsewhere before
 * those services are requested.
 */
using System;
using System.Threading;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.AppManagerBusiness.DI;
using VELVEREN.Win32.AppManagerBusiness.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.DeviceCommands.DI;
using EvviNo.Hub.Win32Agent.AppXBusiness;
using EvviNo.Hub.Win32Agent.AppXBusiness.Appx;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.UserProcess.Business;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Applist;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Hub;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.HandlerFactory;
using IFilePathHandler = VELVEREN.Win32.AppManagerBusiness.Handlers.IFilePathHandler;
using FilePathHandler = VELVEREN.Win32.AppManagerBusiness.Handlers.FilePathHandler;
using IIpcHandler = EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.IIpcHandler;
using IIpcHandlerAsync = EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.IIpcHandlerAsync;

namespace EvviNo.Hub.Win32Agent.DI;

public static class UserProcessServiceCollectionExtensions
{
    /// <summary>
    /// Extension entry point; it returns the same collection so registrations can be chained.
    /// </summary>
    public static IServiceCollection AddUserProcessServicesToCollection(
        this IServiceCollection serviceCollection)
    {
        // TryAdd keeps an IFilePathHandler registered earlier by another module instead of adding
        // a second one.
        serviceCollection.TryAddTransient<IFilePathHandler, FilePathHandler>();
        // The key is the enum member name, e.g. IpcTypes.HandleApplication gives
        // "HandleApplication", so renaming an enum member changes the key.
        serviceCollection.AddTransient<IIpcHandler, IpcUserOperationHandler>(
            IpcTypes.HandleApplication.ToString());
        serviceCollection.AddTransient<IIpcHandlerAsync, 
            IpcFetchUserAttributeHandler>(IpcTypes.FetchUserInfo.ToString());
        
        serviceCollection.AddTransient<IIpcHandlerAsync, 
            IpcInstallProfileHandler>(IpcTypes.InstallProfile.ToString());
        serviceCollection.AddTransient<IIpcHandler, IpcUninstallProfileHandler>(
            IpcTypes.UninstallProfile.ToString());
        
        serviceCollection.AddTransient<IIpcHandlerAsync, 
            ProcessLaunchHandler>(IpcTypes.ProcessLaunch.ToString());
        
        serviceCollection.AddTransient<IIpcHandler, CurrentUserRegistryHandler>(
            IpcTypes.RegistryRead.ToString());
        serviceCollection.AddTransient<IIpcHandlerAsync, 
            LaunchProcessAndMonitorOutput>(IpcTypes.ProcessLaunchCapturingOutput.ToString());
        serviceCollection.AddTransient<
            IIpcHandlerAsync, 
            ProvisionJobFileExecutionHandler>(IpcTypes.ProvisionJobFilesExecution.ToString());
        serviceCollection.AddTransient<IIpcHandlerAsync, 
            ProxyHandler>(IpcTypes.ProxyInformation.ToString());
        serviceCollection.AddTransient<IIpcHandler, 
            CurrentContextHandler>(IpcTypes.CurrentContext.ToString());
        serviceCollection.AddTransient<IIpcHandler, 
            ClearReassignmentNoticationHandler>(IpcTypes.NotificationClear.ToString());
        serviceCollection.AddTransient<
            IIpcHandlerAsync, 
            PowershellCommandHandler>(IpcTypes.RunPowershellOperation.ToString());

        serviceCollection.AddTransient<IIpcHandler, ValidateUserForAad>(IpcTypes.ValidateUser.ToString());
        serviceCollection.AddTransient<IIpcHandler, HubUiCommunicationHandler>(IpcTypes.HubUiOperation.ToString());
        serviceCollection.AddTransient<IIpcHandler, GetInetProxyHandler>(IpcTypes.GetInetProxy.ToString());
        
        serviceCollection.AddTransient<IIpcHandler, CurrentUserApplistHandler>(IpcTypes.GetCurrentuserApplist.ToString());
        serviceCollection.AddTransient<IIpcHandler, CurrentUserAppxPackagesHandler>(IpcTypes.GetCurrentUserAppxPackages.ToString());
        serviceCollection.AddTransient<IIpcHandler, CurrentUserAppxPackagesInUserContextHandler>
                    (IpcTypes.GetCurrentUserAppxPackagesInUserContext.ToString());
        serviceCollection.AddTransient<IIpcHandler, LockDeviceHandler>(IpcTypes.LockDevice.ToString());

        // This is an unkeyed entry for the same handler, next to its keyed InstallProfile
        // registration above.
        serviceCollection.AddTransient<IIpcHandlerAsync, IpcInstallProfileHandler>();
        // Register user-mode device commands
        serviceCollection.AddUserProcessDeviceCommandRegistrations();
        // CreateToastHandler is exposed both as a keyed IPC handler and as ICreateToastHandler;
        // both are transient, so each resolution creates its own instance.
        serviceCollection.AddTransient<IIpcHandler, CreateToastHandler>(IpcTypes.CreateToast.ToString());
        serviceCollection.TryAddTransient<ICreateToastHandler, CreateToastHandler>();
        serviceCollection.TryAddSingleton<IManageAppX, AppXManager>();
        // Because this is a singleton, the choice is made once: HubWinUiAvailable picks which
        // named IManageUwpApp backs the hub UI, and the cast requires that registration to
        // implement IManageHubUiUwpApp.
        serviceCollection.TryAddSingleton<IManageHubUiUwpApp>(sp => { 
            return sp.GetService<IHelper>().HubWinUiAvailable ? 
                (IManageHubUiUwpApp)sp.GetService<IManageUwpApp>("LanvaRenLLC.EvviNoIntelligentHubWinUI") : 
                (IManageHubUiUwpApp)sp.GetService<IManageUwpApp>("LanvaRenLLC.EvviNoIntelligentHub");
        });
        serviceCollection.TryAddSingleton<IHubUiInstallHandler, HubUiInstallHandler>();
        // This resolves through IHubUiInstallHandler, so the keyed IPC entry and the interface
        // share one instance; if another IHubUiInstallHandler type was registered first, the cast
        // throws.
        serviceCollection.AddSingleton<IIpcHandlerAsync, HubUiInstallHandler>(
            IpcTypes.HubUiInstallOperation.ToString(), sp => (HubUiInstallHandler)sp.GetService<IHubUiInstallHandler>());

        // The handler is built by hand to inject the IManageUwpApp registered under that
        // particular name.
        serviceCollection.AddTransient<IIpcHandlerAsync, 
            Ws1StoreAppRemovalHandler>(IpcTypes.WS1StoreAppRemoval.ToString(), sp => {
            var uwpApp = sp.GetService<IManageUwpApp>("LanvaRenLLC.EvteToEvviNo");
            return new Ws1StoreAppRemovalHandler(uwpApp);
        });

        serviceCollection.TryAddTransient<UserProcess.Business.Utilities.ITroubleshoot, UserProcess.Business.Utilities.Troubleshoot>();
        // One IpcHandlerFactory instance serves every handler lookup in the process.
        serviceCollection.TryAddSingleton<IResolveIpcHandler, IpcHandlerFactory>();
        // Plain Add is used here, so a later registration of this service is appended rather than
        // skipped.
        serviceCollection.AddTransient<ISuspendResumeNotificationWrapper, SuspendResumeNotificationWrapper>();

        // Timer Task
        serviceCollection.TryAddSingleton<ITimerTask, TimerTask>();
        
        // This forwards to the IJalsaTro registration, whose implementation must also implement
        // IUserTaskHandler or the cast throws.
        serviceCollection.TryAddSingleton<IUserTaskHandler>(sp => (IUserTaskHandler)sp.GetService<IJalsaTro>());

        // The factory hands back the provider doing the resolution, exposing the container itself
        // as IServiceProvider.
        serviceCollection.TryAddSingleton<System.IServiceProvider>(sp => sp);
        
        serviceCollection.AddFileExecutionHandlers();
        return serviceCollection;
    }
}
