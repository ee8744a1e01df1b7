/*
 * Registers the app's key-management, cryptography and LiteDB storage services in the
 * dependency-injection container. The local app-data folder path is read once during registration
 * and captured by the factory lambdas, which pass it to both key managers and to the LiteDB
 * configuration. Only exceptions raised while registering are logged and rethrown here; exceptions
 * thrown later, when a factory runs on first resolution, are not caught by this code.
 */
using System;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.LiteDb;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;
using Windows.Foundation;
using Windows.Storage;
using EvviNo.Sdk.Security.Cryptography;
using EvviNo.Sdk.Security.Hash;
using EvviNo.Sdk.Security.KeyDerivation;
using EvviNo.Sdk.Security.KeyManagement;
using EvviNo.Sdk.Security.Helper.Platforms.UWP;

namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration
{
    internal static class DbConfigurationModule
    {
        /// <summary>
        /// Extension entry point that delegates to RegisterDbConfiguration, passing along the
        /// logger, which is used only to report registration failures.
        /// </summary>
        public static void RegisterDBConfigurationServices(
            this IServiceCollection serviceCollection,
            ILogger logger)
        {
            RegisterDbConfiguration(serviceCollection, logger);

        }

 

        private static void RegisterDbConfiguration(IServiceCollection serviceCollection, ILogger logger)
        {
            try
            {  
                // Read here, outside the factories, so every factory uses the same path fixed at
                // registration time; any exception from reading it is handled by the catch below.
                var localApplicationDataPath = ApplicationData.Current.LocalFolder.Path;

                serviceCollection.AddTransient<ICryptographicProvider, CryptographicProvider>();
                serviceCollection.AddTransient<IKeyDerivationProvider, KeyDerivationProvider>();
                serviceCollection.AddTransient<IHashProvider, HashProvider>();
                serviceCollection.AddTransient<IFileSystemHelper, FileSystemHelper>();
                // The singleton factory resolves the transient providers once, so this KeyManager
                // keeps those provider instances for its whole lifetime.
                serviceCollection.AddSingleton<IKeyManager>(serviceProvider =>
                {
                    var loggerFactory = serviceProvider.GetService<ILoggerFactory>();
                    var cryptographicProvider = serviceProvider.GetService<ICryptographicProvider>();
                    var keyDerivationProvider = serviceProvider.GetService<IKeyDerivationProvider>();
                    var fileSystemHelper = serviceProvider.GetService<IFileSystemHelper>();
                    return new KeyManager(loggerFactory.CreateLogger<KeyManager>(), cryptographicProvider, keyDerivationProvider, fileSystemHelper, localApplicationDataPath, "KSAFJLEF");
                });
                // This factory builds its own KeyManager with the same arguments, so resolving
                // IKeyManager and IKeyManager2 yields two different objects rather than one shared
                // instance.
                serviceCollection.AddSingleton<IKeyManager2>(serviceProvider =>
                {
                    var loggerFactory = serviceProvider.GetService<ILoggerFactory>();
                    var cryptographicProvider = serviceProvider.GetService<ICryptographicProvider>();
                    var keyDerivationProvider = serviceProvider.GetService<IKeyDerivationProvider>();
                    var fileSystemHelper = serviceProvider.GetService<IFileSystemHelper>();
                    return new KeyManager(loggerFactory.CreateLogger<KeyManager>(), cryptographicProvider, keyDerivationProvider, fileSystemHelper, localApplicationDataPath, "KSAFJLEF");
                });
                serviceCollection.AddSingleton<IIntelligentHubDbContextFactory, IntelligentHubLiteDbContextFactory>();
                // Depends on IFileSystemWrapper, which is registered only further down; this works
                // because the lambda runs on first resolution, after all registrations are
                // complete.
                serviceCollection.AddSingleton<IDbConfiguration>(serviceProvider =>
                {
                    var keyManager = serviceProvider.GetService<IKeyManager>();
                    var loggerFactory = serviceProvider.GetService<ILoggerFactory>();
                    var fileSystemWrapper = serviceProvider.GetService<IFileSystemWrapper>();
                    return new LiteDbConfiguration(keyManager, loggerFactory.CreateLogger<LiteDbConfiguration>(), localApplicationDataPath, fileSystemWrapper, "IntelligentHub.litedb");
                });
                serviceCollection.AddTransient<IFileSystemWrapper, FileSystemWrapper>();
            }
            catch (Exception ex)
            {
                // The method name serves as the log message, and the bare throw rethrows with the
                // original stack trace so the caller still sees the failure.
                logger.LogError(ex, nameof(RegisterDbConfiguration));
                throw;
            }
        }
 


    }
}
