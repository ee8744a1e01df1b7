/*
 * Builds a ready-to-use client by constructing every dependency by hand and passing them into the
 * DefaultClient constructor. The options object is filled by the caller's callback first, then
 * shared by the logger proxy, the HTTP client factory and the module runner. The directory helper,
 * file wrapper, JSON serializer, logger proxy, storage factory and file system storage are each
 * created once and shared by every consumer that takes them. Each call to Create builds a new
 * object graph, so two clients share no state, including their semaphore.
 */
namespace Intel.Ccs.Client
{
    using System;
    using System.Runtime.InteropServices;
    using Intel.Ccs.Client.Abstractions;
    using Intel.Ccs.Client.Clients;
    using Intel.Ccs.Client.Core;
    using Intel.Ccs.Client.Modules;
    using Intel.Ccs.Client.OAuth;
    using Intel.Ccs.Client.Settings;
    using Intel.Ccs.Client.Storage;
    using Intel.Ccs.Client.Utils;
    using Intel.Ccs.Client.Wrappers;

    /// <summary>
    ///     Client factory class.
    /// </summary>
    public static class ClientFactory
    {
        /// <summary>
        ///     Create a Client instance.
        /// </summary>
        /// <param name="logger">Custom logger.</param>
        /// <returns><see cref="IClient"/>.</returns>
        public static IClient Create(ILogger logger)
        {
            // A null callback leaves the options at their defaults: log level Warning, UseProxy
            // true and no explicit proxy.
            return Create(logger, null);
        }

        /// <summary>
        ///     Create a Client instance.
        /// </summary>
        /// <param name="logger">Custom logger.</param>
        /// <param name="configure">Action to configure client.</param>
        /// <returns><see cref="IClient"/>.</returns>
        public static IClient Create(ILogger logger, Action<ClientOptions> configure)
        {
            var clientOptions = new ClientOptions();
            // The callback runs before any dependency is built, so every component that takes
            // clientOptions sees the caller's settings; the null-conditional call skips
            // configuration when no callback is given.
            configure?.Invoke(clientOptions);

            var directoryHelper = new DirectoryHelper();
            var fileWrapper = new FileWrapper();
            // Every component below that logs gets this proxy rather than the caller's raw logger,
            // with the configured options passed alongside.
            var iLogger = new LoggerProxy(logger, clientOptions);
            var jsonSerializerWrapper = new JsonSerializerWrapper();
            var accessTokenCache = new AccessTokenCache(new DateTimeWrapper());
            // The client gets this same instance both directly and through the storage factory, so
            // the DeleteAllData call during unprovisioning works on the storage the factory uses.
            var fileSystemStorage = new FileSystemStorage(directoryHelper);
            var storageFactory = GetStorageFactory(iLogger, fileSystemStorage, directoryHelper, fileWrapper);
            // Authentication and authorized calls both draw their HTTP clients from this one
            // factory, so both use the same proxy settings from clientOptions.
            var httpClientFactory = new HttpClientWrapperFactory(clientOptions, iLogger);
            var authenticationClientFactory = new AuthenticationClientFactory(httpClientFactory, jsonSerializerWrapper);
            var authorizedClientFactory = new AuthorizedClientFactory(httpClientFactory);
            var bearerTokenFactory = new BearerTokenFactory(accessTokenCache);
            var serviceFactory = new ServiceFactory(jsonSerializerWrapper);
            var clientStorage = new ClientStorage(storageFactory);
            var assemblyValidator = new AssemblyValidator();
            var settingsProviderFactory = new SettingsProviderFactory();
            var moduleResolver = GetModuleHandler(iLogger, storageFactory, directoryHelper, assemblyValidator, fileWrapper, settingsProviderFactory);
            // An initial and maximum count of 1 lets only one provision, unprovision or execute
            // operation on this client hold the semaphore at a time.
            var semaphoreSlim = new SemaphoreSlimWrapper(1, 1);
            var moduleRunner = new ModuleRunner(iLogger, clientOptions);
            var moduleControlClientFactory = new ModuleControlClientFactory(iLogger, jsonSerializerWrapper);

            return new DefaultClient(
                moduleResolver,
                clientStorage,
                authenticationClientFactory,
                authorizedClientFactory,
                bearerTokenFactory,
                serviceFactory,
                fileSystemStorage,
                semaphoreSlim,
                iLogger,
                moduleRunner,
                moduleControlClientFactory);
        }

        /// <summary>
        ///     Create a client instance.
        /// </summary>
        /// <returns><see cref="IClient"/>.</returns>
        public static IClient Create()
        {
            // Uses a NullLogger when the caller supplies no logger.
            return Create(new NullLogger());
        }

        private static IStorageFactory GetStorageFactory(ILogger logger, IFileSystemStorage fileSystemStorage, IDirectoryHelper directoryHelper, IFileWrapper fileWrapper)
        {
            // The encryption helper gets a data-protection wrapper that depends on the operating
            // system.
            var encryptionHelper = new EncryptionHelper(GetProtectData(), logger);
            var sha256Wrapper = new Sha256Wrapper();

            return new StorageFactory(fileSystemStorage, directoryHelper, encryptionHelper, sha256Wrapper, fileWrapper);
        }

        private static IModuleResolver GetModuleHandler(
            ILogger logger,
            IStorageFactory storageFactory,
            IDirectoryHelper directoryHelper,
            IAssemblyValidator assemblyValidator,
            IFileWrapper fileWrapper,
            ISettingsProviderFactory settingsProviderFactory)
        {
            var assemblyWrapper = new AssemblyWrapperProvider();
            var shaWrapper = new Sha384Wrapper();
            var fileLocker = new FileLocker();
            // The assembly reader and the signature validator share one SHA-384 wrapper instance.
            var assemblyReader = new AssemblyReader(shaWrapper, fileWrapper);

            var signatureValidator = new SignatureValidator(new CertificateWrapperProvider(), shaWrapper);

            return new ModuleResolver(
                logger,
                storageFactory,
                directoryHelper,
                assemblyWrapper,
                assemblyValidator,
                signatureValidator,
                assemblyReader,
                fileWrapper,
                fileLocker,
                settingsProviderFactory);
        }

        private static IProtectDataWrapper GetProtectData()
        {
            // The check runs on each call, so Windows gets WindowsProtectData and every other
            // platform gets NonWindowsProtectData.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return new WindowsProtectData();
            }

            return new NonWindowsProtectData();
        }
    }
}
