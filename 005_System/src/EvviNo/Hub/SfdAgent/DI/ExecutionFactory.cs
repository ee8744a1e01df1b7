/*
 * Maps an execution record's identifier to a concrete execution item and hands that item the
 * services it needs, taken from a dependency-injection container. Each service property asks the
 * container on every read, so an item gets whatever the container yields when GetExecution runs.
 * GetExecution formats the record's ExecutionId as text, matches it against fixed identifiers,
 * builds the matching item from the plan and record, and sets its dependencies through object
 * initializers. An identifier with no match yields null rather than an exception.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Downloader;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Utils;
using IServiceProvider = System.IServiceProvider;

namespace EvviNo.Hub.SfdAgent.DI
{
    public class ExecutionFactory : IExecutionFactory
    {
        /// <summary>
        /// Has a public setter, so replacing the provider after construction changes what every
        /// later property read and GetExecution call resolves.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }
        /// <summary>
        /// Resolves through GetService on each read rather than caching, so the result follows the
        /// registration lifetime and is null when the type is not registered.
        /// </summary>
        public ICacheUtility DeploymentCacheUtility => ServiceProvider.GetService<ICacheUtility>();
        public DownloaderResolver ContentDownloader => ServiceProvider.GetService<DownloaderResolver>();
        public IDeploymentObjectCache DeploymentObjectCache => ServiceProvider.GetService<IDeploymentObjectCache>();
        public IStateStore StateStore => ServiceProvider.GetService<IStateStore>();
        public DeploymentManager DeploymentManager => ServiceProvider.GetService<DeploymentManager>();
        public IAccessControl AccessControl => ServiceProvider.GetService<IAccessControl>();
        public IAppDataFolder AppDataFolder => ServiceProvider.GetService<IAppDataFolder>();
        public IRuleEvaluator RuleEvaluator => ServiceProvider.GetService<IRuleEvaluator>();
        public IWindowsIdentity WindowsIdentity => ServiceProvider.GetService<IWindowsIdentity>();
        public ISys Sys => ServiceProvider.GetService<ISys>();
        public IAdvApi32 AdvApi32Wrapper => ServiceProvider.GetService<IAdvApi32>();
        public INTDll NTDll => ServiceProvider.GetService<INTDll>();
        public IKernel32 Kernel32Wrapper => ServiceProvider.GetService<IKernel32>();
        public ExecutionFactory(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }
        /// <summary>
        /// Returns a new item on each call. Every item gets the same plan and record passed in, but
        /// only the services its own case assigns; properties an item does not receive are left at
        /// their defaults.
        /// </summary>
        public IExecutionItem GetExecution(ExecutionPlan executionPlan, ExecutionRecord executionRecord)
        {
            // Guid.ToString("D") gives lowercase hex in hyphenated groups, and ToUpper is needed
            // because the case labels are uppercase. Without it no label would match and every
            // call would fall through to null.
            switch (executionRecord.ExecutionId.ToString("D").ToUpper())
            {
                case "86F015B1-7076-4125-89BC-A7EB552F3C34":
                    return new CacheConsistencyExecItem(executionPlan, executionRecord)
                    {
                        DeploymentCacheUtility = DeploymentCacheUtility,
                        DeploymentObjectCache = DeploymentObjectCache
                    };
                case "FA5BBDDB-72E3-4668-ACCB-C83D7409EC75":
                    return new ConditionEvalExecItem(executionPlan, executionRecord)
                    {
                        DeploymentObjectCache = DeploymentObjectCache,
                        StateStore = StateStore,
                        AccessControl = AccessControl,
                        AppDataFolder = AppDataFolder,
                        Sys = Sys,
                        AdvApi32Wrapper = AdvApi32Wrapper,
                        RuleEvaluator = RuleEvaluator
                    };
                case "7FFD4465-8D86-4EB3-8C15-D2BA59CF2AB7":
                    // This item takes the cache utility as a constructor argument, whereas the
                    // other items receive it, when they need it at all, through an initializer.
                    return new DeployExecItem(executionPlan, executionRecord, DeploymentCacheUtility)
                    {
                        DeploymentObjectCache = DeploymentObjectCache,
                        StateStore = StateStore,
                        AccessControl = AccessControl,
                        AppDataFolder = AppDataFolder,
                        Sys = Sys,
                        WindowsIdentity = WindowsIdentity,
                        Kernel32 = Kernel32Wrapper
                    };
                // Gets the same services as the condition item, except that it gets the cache
                // utility in place of AdvApi32Wrapper.
                case "CAE94EF9-6FD5-40CD-8A94-1578E42D77B1":
                    return new DetectionExecItem(executionPlan, executionRecord)
                    {
                        DeploymentObjectCache = DeploymentObjectCache,
                        DeploymentCacheUtility = DeploymentCacheUtility,
                        StateStore = StateStore,
                        AccessControl = AccessControl,
                        AppDataFolder = AppDataFolder,
                        Sys = Sys,
                        RuleEvaluator = RuleEvaluator
                    };
                case "B3404BDA-E5C2-40AA-980D-DEADAE6DCD06":
                    return new DownloadExecItem(executionPlan, executionRecord)
                    {
                        DownloaderResolver = ContentDownloader,
                        DeploymentObjectCache = DeploymentObjectCache
                    };
                case "07089917-3758-4250-9E0E-C13EF38F0385":
                    // Unlike the cache-oriented items, this one gets DeploymentManager and the
                    // state store but no object cache.
                    return new RefCountEvalExecItem(executionPlan, executionRecord)
                    {
                        DeploymentManager = DeploymentManager,
                        StateStore = StateStore,
                    };
                case "9E3FC939-1517-45DD-9EEB-C09D943C183B":
                    return new SanitizeCacheExecItem(executionPlan, executionRecord)
                    {
                        DeploymentCacheUtility = DeploymentCacheUtility,
                        DeploymentObjectCache = DeploymentObjectCache,
                        StateStore = StateStore
                    };
                case "CA57AFFB-4512-49C2-A048-C7D76826364F":
                    return new TransformCacheExecItem(executionPlan, executionRecord)
                    {
                        DeploymentCacheUtility = DeploymentCacheUtility,
                        DeploymentObjectCache = DeploymentObjectCache,
                        StateStore = StateStore
                    };
                // Callers must check for null, since an unrecognised execution identifier produces
                // no item and no error here.
                default:
                    return null;
            }
        }
    }
}
