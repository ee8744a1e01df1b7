/*
 * Registers the hub app's services, settings forwarders, migration handlers and keyed view models
 * with the dependency injection container, then, once a provider exists, builds the page
 * experiences and hands them to the experience manager. RegisterAppStartupModuleTypes must run on
 * the service collection before the provider is built, and RegisterServiceBehaviors needs the
 * built provider, because it resolves the navigation service, experience manager and app settings.
 * RegisterServiceBehaviors also writes the static HubExperiences entries and
 * Experience.ExperienceManager, so later code that reads them depends on it having run. It ends by
 * starting a background task that fills in the entitlement image folder path.
 */
using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Windows.ApplicationModel;
using Windows.Storage;
using EvviNo.Hub.Sdk.Console;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.IntelligentHub.App.Logic.DI;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Migration;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.App.WinUI.ViewModels.Vidm;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Logic.DI;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Security;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Services;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Settings;
using EvviNo.Hub.Sdk.Console.Security;
using EvviNo.Hub.Sdk.Console.Apis;
using EvviNo.Hub.Sdk.Diagnostics;
using PackageInfo = EvviNo.Hub.Sdk.Diagnostics.Platforms.Standard20.PackageInfo;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Sdk.Security;
using EvviNo.Sdk.Security.Storage;
namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration
{
    /// <summary>
    /// Static extension class, so its registration method can be called fluently on an
    /// IServiceCollection during startup.
    /// </summary>
    internal static class AppStartupModule
    {
        ///<summary>
        /// Register the <see cref="IServiceCollection"/> instances to the
        /// application ioc
        /// </summary>
        /// <param name="serviceCollection">service collection</param>
        /// <param name="logger">logger</param>
        public static void RegisterAppStartupModuleTypes(this IServiceCollection serviceCollection, ILogger logger)
        {
            // Exposes the private registration routine as an extension method; registration, the
            // startup log lines and error handling all happen in RegisterTypes.
            RegisterTypes(serviceCollection, logger);
        }

        /// <summary>
        /// Adds every registration in sequence and writes the startup version lines to the logger.
        /// Any exception is logged and rethrown, so a failed registration stops startup rather than
        /// leaving a partly filled container.
        /// </summary>
        private static void RegisterTypes(IServiceCollection serviceCollection, ILogger logger)
        {
            try
            {
                // The flag ends up true. It is captured by the AwEndpoints factory below, so every
                // resolved AwEndpoints receives true.
                bool productionAutodiscovery = false;
                productionAutodiscovery = true;

                #region ..singleton services

                ///<summary>
                /// Register <see cref="IApplicationSettings"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<IApplicationSettings>(p => p.GetService<IAppSettings>());
                
                ///<summary>
                /// Register <see cref="IConsoleSettings"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<IConsoleSettings>(serviceProvider => serviceProvider.GetService<IApplicationSettings>());

                ///<summary>
                /// Register <see cref="IGreenBoxSettings"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<IGreenBoxSettings>(serviceProvider => serviceProvider.GetService<IApplicationSettings>());

                ///<summary>
                /// Register <see cref="IDeviceSettings"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<IDeviceSettings>(p => p.GetService<IAppSettings>());

                ///<summary>
                /// Register <see cref="IPackageInfo"/> as transient
                /// </summary>
                serviceCollection.AddTransient<IPackageInfo, PackageInfo>();

                ///<summary>
                /// Register <see cref="ISystemInfo"/> as transient
                /// </summary>
                serviceCollection.AddTransient<ISystemInfo, SystemInfo>();

                ///<summary>
                /// Register <see cref="IStorageOperations"/> as transient
                /// </summary>
                serviceCollection.AddTransient<IStorageOperations, StorageOperations>();

                serviceCollection.AddTransient<IStorageOperations, StorageOperations>();
                serviceCollection.AddTransient<ISystemInfo, SystemInfo>();

                ///<summary>
                /// Register <see cref="IGreenBoxTokenVault"/> as transient
                /// </summary>
                serviceCollection.AddTransient<IGreenBoxTokenVault, GreenBoxTokenVault>();

                ///<summary>
                /// Register <see cref="IGreenBoxEndpoints"/> as transient
                /// </summary>
                serviceCollection.AddTransient<IGreenBoxEndpoints, GreenBoxEndpoints>();

                ///<summary>
                /// Register <see cref="IVidmAuthenticationApi"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<IVidmAuthenticationApi, VidmAuthenticationApi>();

                ///<summary>
                /// Register <see cref="IHubServicesAuthenticationApi"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<IHubServicesAuthenticationApi, HubServicesAuthenticationApi>();

                ///<summary>
                /// Register <see cref="IAuthenticationApiFactory"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<IAuthenticationApiFactory, AuthenticationApiFactoryMicrosoftDependecyInjection>();

                ///<summary>
                /// Register <see cref="ITokenValidatorService"/> as singleton
                /// </summary>
                serviceCollection.AddSingleton<ITokenValidatorService, TokenValidatorService>();

                ///<summary> 
                /// Register <see cref="ITokenVault"/> as singleton
                /// </summary> 
                serviceCollection.AddSingleton<ITokenVault, SecureTokenVault>();

                ///<summary>
                /// Register <see cref="IConsoleTokenVault"/> as transient
                /// </summary>
                serviceCollection.AddTransient<IConsoleTokenVault, ConsoleTokenVault>();

                #endregion ..singleton services

                #region ..platform services

                ///<summary>
                ///Register Green Box Http Client 
                /// </summary>
                serviceCollection.AddGreenBoxHttpClient();

                ///<summary>
                ///Register Console Http Client 
                /// </summary>
                serviceCollection.AddConsoleHttpClient();

                ///<summary>
                /// Register <see cref="IAwEndpoints"/> as transient
                /// </summary>
                serviceCollection.AddTransient<IAwEndpoints, AwEndpoints>(serviceProvider => new AwEndpoints(serviceProvider.GetService<ISettingsCache>(), productionAutodiscovery));

                ///<summary>
                /// Register <see cref="ILanvaRenAuthenticationService"/> as transient
                /// </summary>
                serviceCollection.AddTransient<ILanvaRenAuthenticationService,
                    LanvaRenAuthenticationService>();

                ///<summary>
                /// Register <see cref="IDeviceService"/> as transient
                /// </summary>
                serviceCollection.AddTransient<IDeviceService, DeviceServiceApi>();

                ///<summary>
                /// Register <see cref="ISecurityInstrumentsTokenVault"/> as transient
                /// </summary>
                serviceCollection.AddTransient<ISecurityInstrumentsTokenVault, SecurityInstrumentsTokenVault>();

                #endregion ..platform service region

                // These lines are logged at warning level, so they still appear when the logger
                // only records warnings and above.
                logger.LogWarning("EvviNo Intelligent Hub Starting Up");
                // The version comes from the installed package identity through GetBuildVersion;
                // the branch, commit and build number come from constants on ThisAssembly.
                logger.LogWarning("App Version = {version}", GetBuildVersion());
                logger.LogWarning("Branch = {branch}; Timestamp = {timeStamp}; Result Key = {resultKey}; Git Commit Id = {commitId}", ThisAssembly.Git.Branch, ThisAssembly.Git.CommitDate, ThisAssembly.AzureDevOps.AzureBuildNumber, ThisAssembly.Git.Commit);

                serviceCollection.AddTransient<IAutodiscoveryApi, AutodiscoveryApi>();
                serviceCollection.AddTransient<ITenantCustomizationService, TenantCustomizationService>();
                serviceCollection.AddTransient<IFeatureCustomizationApi, FeatureCustomizationApi>();

                // Singletons, so every consumer shares one notify agent, one upgrade service and
                // one ApplicationController for the app's lifetime.
                serviceCollection.AddSingleton<INotifyAgentService, NotifyAgentService>();
                serviceCollection.AddSingleton<IAppUpgradeService, AppUpgradeService>();
                serviceCollection.AddSingleton<ApplicationController>();
                // Register Multiple MigrationHandlers with a Unique Key Registration names
                serviceCollection.AddTransient<IMigrationHandler, MigrationHandler>("BaseMigrationHandler",
                p =>
                {
                    // The factory pulls its dependencies from the provider by hand because the
                    // handler takes a null first argument and a fixed version that the container
                    // could not supply by itself.
                    var notificationSettings = p.GetService<IAppSettings>();
                    var loggerFactory = p.GetService<ILoggerFactory>();
                    var systemInfo = p.GetService<ISystemInfo>();
                    var deviceUidService = p.GetService<IDeviceUidService>();
                    // Each call to the factory builds a new MigrationHandler, as the registration
                    // is transient. The version object is created fresh per instance.
                    return new MigrationHandler(null, notificationSettings,
                        loggerFactory.CreateLogger<MigrationHandler>(), systemInfo, deviceUidService, new System.Version("1.0.0.0"));
                }, overwriteExistingMapping: true);
                // The key must be unique among the IMigrationHandler registrations;
                // overwriteExistingMapping lets a later registration under the same key take its place.
                serviceCollection.AddTransient<IMigrationHandler, PostEnrollmentOnboardingMigrationHandler>("PostEnrollmentOnboardingMigrationHandler",
                p =>
                {
                    // Gets only the logger factory and settings, since this handler's constructor
                    // takes fewer dependencies than the base handler.
                    var loggerFactory = p.GetService<ILoggerFactory>();
                    var notificationSettings = p.GetService<IAppSettings>();
                    return new PostEnrollmentOnboardingMigrationHandler(loggerFactory.CreateLogger<PostEnrollmentOnboardingMigrationHandler>(),
                         notificationSettings, new System.Version("21.4.0.0"));
                }, overwriteExistingMapping: true);
                // The factory runs once, on first resolution, because the registration is a
                // singleton. The provider is stored inside MigrationHandlerProvider instead of
                // resolved handlers.
                serviceCollection.AddSingleton<IMigrationHandlerProvider>(new Func<IServiceProvider, MigrationHandlerProvider>((provider) =>
                {
                    return new MigrationHandlerProvider(provider);
                }));

                // All three view models are registered under the VidmLoginPageViewModel service
                // type and told apart by key, which is each concrete type's name. The keys for
                // VidmAuthPageViewModel and CheckoutVidmPageViewModel match the ViewModelTypeName
                // values set in the experience metadata in RegisterServiceBehaviors.
                serviceCollection.AddTransient<VidmLoginPageViewModel, VidmAuthPageViewModel>(typeof(VidmAuthPageViewModel).Name, true);
                serviceCollection.AddTransient<VidmLoginPageViewModel, CheckoutVidmPageViewModel>(typeof(CheckoutVidmPageViewModel).Name, true);
                serviceCollection.AddTransient<VidmLoginPageViewModel, VidmLoginPageViewModel>(typeof(VidmLoginPageViewModel).Name, true);

                serviceCollection.AddTransient<IHubUiBrandingService, HubUiBrandingService>();
            }

            catch (Exception ex)
            {
                // The method name is passed as the message, so the log entry records where
                // registration failed together with the exception.
                logger.LogError(ex, nameof(RegisterTypes));
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Must be called with the built provider. It creates the static experiences, publishes the
        /// experience manager, registers each experience with its metadata, then starts the image
        /// folder setup without waiting for it.
        /// </summary>
        public static void RegisterServiceBehaviors(IServiceProvider provider, ILogger logger)
        {
            logger.LogInformation("In " + nameof(RegisterServiceBehaviors));

            // Every experience is created with this same navigation service instance.
            var navigationService = provider.GetService<IHubNavigationService>();

            // Page types are looked up by full name string. Type.GetType returns null when the
            // name does not resolve, and that null is what the Experience then receives.
            HubExperiences.HomePage = new Experience(
             Type.GetType("EvviNo.IntelligentHub.App.WinUI.Views.Pages.HomePage"), navigationService);

            HubExperiences.ExtendedSplash = new Experience(Type.GetType("EvviNo.IntelligentHub.App.WinUI.Views.Pages.ExtendedSplash"),
                navigationService);

            HubExperiences.VidmLoginPage = new Experience(Type.GetType("EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.VidmLoginPage"), navigationService);

            // VidmLoginPage, VidmAuthPage and CheckoutVidmPage all use the same VidmLoginPage view
            // type. The two later ones also pass an enrollment step name, which is what sets them
            // apart.
            HubExperiences.VidmAuthPage = new Experience(Type.GetType("EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.VidmLoginPage"),
                navigationService, Hub.HubApi.Enrollment.EnrollmentStep.VidMAuthenticationStep.ToString());

            HubExperiences.CheckoutVidmPage = new Experience(Type.GetType("EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.VidmLoginPage"),
                navigationService, Hub.HubApi.Enrollment.EnrollmentStep.CheckoutAuthenticationStep.ToString());

            // Resolved after the experiences are built, and stored on Experience before any
            // RegisterExperience call. If it is null, the first RegisterExperience call throws.
            var experienceManager = provider.GetService<IExperienceManager>();

            Experience.ExperienceManager = experienceManager;

            //Register Home experience with the experience manager   
            experienceManager.RegisterExperience(HubExperiences.HomePage.Name,
                (new ExperienceMetadataKvp
                {
                    Experience = HubExperiences.HomePage,
                    Metadata = new ExperienceMetadata
                    {
                        ShowMenu = true
                    }
                }));

            //Register Extended Slpash as an Experience 
            experienceManager.RegisterExperience(HubExperiences.ExtendedSplash.Name,
                new ExperienceMetadataKvp
                {
                    Experience = HubExperiences.ExtendedSplash
                });

            //Register VidmLogin Page as an Experience
            experienceManager.RegisterExperience(HubExperiences.VidmLoginPage.Name,
            new ExperienceMetadataKvp
            {
                Experience = HubExperiences.VidmLoginPage
            });

            //Register VidmAuth as an Experience
            experienceManager.RegisterExperience(HubExperiences.VidmAuthPage.Name,
                new ExperienceMetadataKvp
                {
                    Experience = HubExperiences.VidmAuthPage,
                    Metadata = new ExperienceMetadata
                    {
                        Kvps = new System.Collections.Generic.Dictionary<string, string>()
                        {
                            {
                                Hub.HubApi.Enrollment.EnrollmentStep
                                    .VidMAuthenticationStep.ToString(), string.Empty
                            },
                            {
                                "ENROLLMENT_STEP", string.Empty
                            }
                        },
                        ViewModelTypeName = nameof(VidmAuthPageViewModel)

                    }
                });

            //Register CheckoutVidm Page as an Experience
            experienceManager.RegisterExperience(HubExperiences.CheckoutVidmPage.Name,
                new ExperienceMetadataKvp
                {
                    Experience = HubExperiences.CheckoutVidmPage,
                    Metadata = new ExperienceMetadata
                    {
                        Kvps = new System.Collections.Generic.Dictionary<string, string>()
                        {
                            {
                                Hub.HubApi.Enrollment.EnrollmentStep
                                    .CheckoutAuthenticationStep.ToString(), string.Empty
                            },
                            {
                                "ENROLLMENT_STEP", string.Empty
                            }
                        },
                        IsDisruptive = true,
                        ViewModelTypeName = nameof(CheckoutVidmPageViewModel)
                    }
                });

            // The settings are captured by the background task below, which may still be running
            // after this method returns.
            var settings = provider.GetService<IAppSettings>();

            //Set Entitlements image directory path in background thread
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Errors are caught inside the task and logged, because nothing awaits or observes
                // it and an exception would otherwise be lost.
                try
                {
                    // Only a blank path is filled in, so a directory already stored in settings is
                    // kept. When startup is repeated, the existing folder is reused and not
                    // replaced.
                    if (string.IsNullOrWhiteSpace(settings.EntitlementImageDir))
                    {
                        // RunSync blocks this worker thread until the folder call completes, which
                        // is acceptable here because the work already runs off the calling thread.
                        // OpenIfExists returns the existing images folder when it is already
                        // there, so the path is the same on every start.
                        var localFolder =
                            Hub.Sdk.Threading.AsyncHelper.RunSync(async () => await Windows.Storage.ApplicationData.Current.LocalFolder
                                .CreateFolderAsync("images", CreationCollisionOption.OpenIfExists));

                        // Right after RegisterServiceBehaviors returns, code that reads
                        // EntitlementImageDir may still see it empty until this assignment runs.
                        settings.EntitlementImageDir = localFolder.Path;
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, nameof(RegisterServiceBehaviors));
                }
            });
        }

        private static string GetBuildVersion()
        {
            var appVersion = Package.Current.Id.Version;
            // The package version parts are unsigned, so none is negative and the Version
            // constructor accepts them without throwing.
            var buildVersion = new Version(appVersion.Major, appVersion.Minor, appVersion.Build, appVersion.Revision);
            return buildVersion.ToString();
        }
    }
}
