/*
 * Registers the SFD agent's services with a Microsoft.Extensions.DependencyInjection container in
 * one fluent chain. Many types are added twice, once under an interface and once as their concrete
 * class. Each singleton registration owns its own instance, so resolving IStateStore and resolving
 * StateStore give two different objects. DeploymentManager works differently: one singleton is
 * passed through factory lambdas to IDeploymentManager, IExecutionPlanCallback and OperationQueue,
 * and through OperationQueue to IOperationQueue, so all four share its state. Execution items,
 * BITS helpers and the downloaders are transient, so each resolution builds a fresh object.
 */
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Downloader.BITS;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Interop.Wrappers;
using EvviNo.Hub.SfdAgent.Deployment.AppArchive;
using EvviNo.Hub.SfdAgent.Downloader.Adaptiva;
using EvviNo.Hub.SfdAgent.Downloader.Nomad;
using EvviNo.Hub.SfdAgent.Downloader.RSFtp;
using EvviNo.Hub.SfdAgent.Deployment.Reboots;
using EvviNo.Hub.SfdAgent.Deployment.Utils;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Tasks;
using EvviNo.Hub.SfdAgent.LORDADEX;
using EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.Client.NamedPipes;

namespace EvviNo.Hub.SfdAgent.DI {
  /// <summary>
  /// Static class so that UseSfdAgent can be called as an extension method on any
  /// IServiceCollection.
  /// </summary>
  public static class ServiceCollectionExtension {
    /// <summary>
    /// Adds the registrations to the given collection and hands the same collection back. Nothing
    /// is resolved here, because constructors and factories run only when the built provider asks
    /// for a service. Plain Add calls are used, so calling this method twice adds duplicate
    /// descriptors, and when one service is resolved the last descriptor wins.
    /// </summary>
    public static IServiceCollection UseSfdAgent(this IServiceCollection serviceCollection) {
      // Order inside the chain does not matter for the forwarding factories. IDeploymentManager is
      // listed before DeploymentManager itself, but its lambda calls GetRequiredService only at
      // resolve time, when every descriptor exists. The container does not build IClient; its
      // factory returns the existing HubClient<ISfdHubClientPlugin>.Instance. The Downloader
      // classes are written with partial namespaces such as Downloader.BITS and Downloader.Nomad
      // because they share one class name.
      serviceCollection
        //SFD AGENT
        .AddSingleton<IStateStore, StateStore>()
        .AddSingleton<StateStore>()
        .AddTransient<ExecutionPlan, DeploymentPlan>()
        .AddTransient<DeploymentPlan>()
        .AddTransient<ExecutionRecord>()
        .AddTransient<IBitsJob, BitsJob>()
        .AddTransient<BitsJob>()
        .AddTransient<IBitsJobUtils, BitsJobUtils>()
        .AddTransient<BitsJobUtils>()
        .AddTransient<IBitsManager, BitsManager>()
        .AddTransient<BitsManager>()
        .AddTransient<IBranchCache, BranchCache>()
        .AddTransient<BranchCache>()
        .AddTransient<OperationContext>()
        .AddSingleton<ISfdFlags, SfdFlags>()
        .AddSingleton<SfdFlags>()
        .AddSingleton<ISys, Sys>()
        .AddSingleton<Sys>()
        .AddSingleton<IDeploymentManager>(sp => sp.GetRequiredService<DeploymentManager>())
        .AddSingleton<IExecutionPlanCallback>(sp => sp.GetRequiredService<DeploymentManager>())
        .AddSingleton<OperationQueue>(sp => sp.GetRequiredService<DeploymentManager>())
        .AddSingleton<IOperationQueue>(sp => sp.GetRequiredService<OperationQueue>())
        .AddSingleton<DeploymentManager>()
        .AddSingleton<OperationQueueProcessor>()
        .AddSingleton<IDeploymentManagerEvents, DeploymentEventSink>()
        .AddSingleton<DeploymentEventSink>()
        .AddSingleton<IDeploymentUtils, DeploymentUtils>()
        .AddSingleton<DeploymentUtils>()
        .AddSingleton<StateUtils>()
        .AddSingleton<HubUtility>()
        .AddSingleton<WS1NotificationCenter>()
        .AddSingleton<RequiredAppCheck>()
        .AddTransient<CacheConsistencyExecItem>()
        .AddTransient<ConditionEvalExecItem>()
        .AddTransient<DeployExecItem>()
        .AddTransient<DetectionExecItem>()
        .AddTransient<DownloadExecItem>()
        .AddTransient<RefCountEvalExecItem>()
        .AddTransient<SanitizeCacheExecItem>()
        .AddTransient<TransformCacheExecItem>()
        .AddSingleton<IExecutionFactory, ExecutionFactory>()
        .AddSingleton<ICacheUtility, CacheUtility>()
        .AddSingleton<Sids>()
        .AddSingleton<ISettings, Settings>()
        .AddSingleton<Settings>()
        .AddSingleton<FeatureFlags>()
        .AddSingleton<DataCache>()
        .AddSingleton<SfdPolicies>()
        .AddTransient<IAppArchive, AppArchive>()
        .AddSingleton<IClient>(_ => HubClient<ISfdHubClientPlugin>.Instance)
        .AddSingleton<InstallAgent>()
        .AddSingleton<Uninstall>()
        .AddSingleton<SfdHubClient>()
        .AddSingleton<TaskSchedulerService>()

        .AddTransient<Downloader.BITS.Downloader>()
        .AddSingleton<IAdaptivaClient, AdaptivaClient>()
        .AddTransient<Downloader.Adaptiva.Downloader>()
        .AddTransient<INomadClient, NomadClient>()
        .AddTransient<NomadServiceEventHandler>()
        .AddTransient<Downloader.Nomad.Downloader>()
        .AddTransient<Downloader.RSFtp.Downloader>()
        .AddTransient<Downloader.DownloaderResolver>()
        //Reboot
        .AddSingleton<Reboot>()
        .AddSingleton<SystemReboot>()
        .AddSingleton<ILanvaRenMdmApi, LanvaRenMdmApi>()
        .AddSingleton<LanvaRenMdmApi>()
        .AddSingleton<IDeploymentObjectCache, DeploymentObjectCache>()
        .AddSingleton<DeploymentObjectCache>()
        .AddSingleton<IDetectionSlotHelper, DetectionSlotHelper>()
        //SECURITY
        .AddSingleton<IAccessControl, AccessControl>()
        .AddSingleton<AccessControl>()
        .AddSingleton<ITreeSecurityInfoUtil, TreeSecurityInfoUtil>()
        .AddSingleton<IAppDataFolder, AppDataFolder>()
        .AddSingleton<AppDataFolder>()
        .AddSingleton<IRuleEvaluator, RuleEvaluator>()
        .AddSingleton<RuleEvaluator>()
        .AddSingleton<IWindowsIdentity, WindowsIdentity>()
        .AddSingleton<WindowsIdentity>()
        //INTEROP
        .AddSingleton<IAdvApi32, AdvApi32Wrapper>()
        .AddSingleton<INTDll, NTDllWrapper>()
        //SFD AGENT
        .AddSingleton<IWebRequestFactory, WebRequestFactory>()
        .AddSingleton<IFileStreamFactory, FileStreamFactory>()
        .AddSingleton<ISftpClientFactory, SftpClientFactory>()
        .AddSingleton<IFileSystem, FileSystemWrapper>()
        .AddSingleton<IContentManifestUtils, ContentManifestUtils>()
        .AddSingleton<IKernel32, Kernel32Wrapper>()
        .AddSingleton<IUpdateSessionWrapper, UpdateSessionWrapper>()
        .AddSingleton<IWmiQueryWrapper, WmiQueryWrapper>()
        .AddSingleton<IDismQueryWrapper, DismQueryWrapper>()
        .AddSingleton<WuaUpdateSource>()
        .AddSingleton<DismUpdateSource>()
        .AddSingleton<WmiUpdateSource>()
        .AddSingleton<IWindowsUpdateQuery, WindowsUpdateQuery>();

      // Returning the argument, not a new object, keeps the fluent style of the framework's own
      // Add methods.
      return serviceCollection;
    }
  }
}
