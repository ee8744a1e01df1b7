/*
 * Registers the BitLocker business services in a Microsoft dependency injection container and
 * returns the same collection so calls can be chained. AddBitLockerServicesToCollection adds
 * EncryptHelperStartup and then runs AddCommonBitLockerServicesToCollection, which registers the
 * shared set. Most registrations use TryAdd, so a service type that already has a registration
 * keeps it. The two drive encryption managers use AddSingleton, so both are always added under
 * IDriveEncryptionManager.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Utilities.CryptoHelper;
using VELVEREN.Win32.Utilities.EventTriggerHelpers;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Provider.LiteDB;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.Enforcement;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.HubBitlockerInput;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.SuspendResume;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.AuthProtector;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Policy;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Prepare;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKeyRotation;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.TPM;

namespace EvviNo.Hub.Win32Agent.DI
{
    public static class BitLockerServiceCollectionExtensions
    {
        /// <summary>
        /// Registers Bitlocker dependencies.
        /// </summary>
        /// <param name="serviceCollection">Service collection instance.</param>
        public static IServiceCollection AddCommonBitLockerServicesToCollection(this IServiceCollection serviceCollection)
        {
            // TryAddSingleton adds nothing when the service type is already registered, so a
            // caller that registers one of these interfaces first keeps its own implementation,
            // and repeating this method does not duplicate these entries.
            serviceCollection.TryAddSingleton<IPolicyManager, PolicyManager>();
            serviceCollection.TryAddSingleton<ITpmManager, TpmManager>();
            serviceCollection.TryAddSingleton<IEncryptManager, EncryptManager>();
            serviceCollection.TryAddSingleton<IAwCryptoProvider, AwCryptoProvider>();
            serviceCollection.TryAddSingleton<IEncryptHelper, EncryptHelper>();
            serviceCollection.TryAddSingleton<IEncryptionNotificationHelper, EncryptionNotificationHelper>();
            serviceCollection.TryAddSingleton<ISurkHelper, SurkHelper>();
            serviceCollection.TryAddSingleton<ISurkManager, SurkManager>();
            serviceCollection.TryAddSingleton<IEnforcementHelper, EnforcementHelper>();
            serviceCollection.TryAddSingleton<ISuspendResumeHelper, SuspendResumeHelper>();
            serviceCollection.TryAddSingleton<ITaskService, AwTaskService>();
            serviceCollection.TryAddSingleton<IEventTrigger, AwEventTrigger>();
            serviceCollection.TryAddSingleton<IExecAction, AwExecAction>();
            serviceCollection.TryAddSingleton<IHelper, Helper>();
            serviceCollection.TryAddSingleton<IHelperInternal, HelperInternal>();
            serviceCollection.TryAddSingleton<IAuthProtectorManager, AuthProtectorManager>();
            serviceCollection.TryAddSingleton<IHubUserInputHelper, HubUserInputHelper>();
            serviceCollection.TryAddSingleton<IDriveManagementObjectHelper, DriveManagementObjectHelper>();
            // This is the only transient entry, so each resolution creates a new
            // DriveDetailsProvider, but a singleton that takes it in its constructor keeps the one
            // instance it received.
            serviceCollection.TryAddTransient<IDriveDetailsProvider, DriveDetailsProvider>();
            serviceCollection.TryAddSingleton<IVolumeProvider, VolumeProvider>();
            serviceCollection.TryAddSingleton<IPrepareManager, PrepareManager>();
            serviceCollection.TryAddSingleton<IProtectorModelManager, ProtectorModelManager>();
            serviceCollection.TryAddSingleton<IRecoveryKeyRotationModelManager, RecoveryKeyRotationModelManager>();
            serviceCollection.TryAddSingleton<IRecoveryKeyManager, RecoveryKeyManager>();
            serviceCollection.TryAddSingleton<IBitlockerSampleSender, BitlockerSampleSender>();
            // AddSingleton always appends, so both managers are registered under
            // IDriveEncryptionManager: resolving IEnumerable<IDriveEncryptionManager> yields
            // OsDriveEncryptionManager then FixedDriveEncryptionManager, and resolving one
            // instance returns the last, FixedDriveEncryptionManager. Calling this method twice
            // appends both managers again.
            serviceCollection.AddSingleton<IDriveEncryptionManager, OsDriveEncryptionManager>();
            serviceCollection.AddSingleton<IDriveEncryptionManager, FixedDriveEncryptionManager>();
            // These register the concrete types separately, so resolving OsDriveEncryptionManager
            // or FixedDriveEncryptionManager directly yields its own singleton, distinct from the
            // instance in the IDriveEncryptionManager list.
            serviceCollection.TryAddSingleton<OsDriveEncryptionManager>();
            serviceCollection.TryAddSingleton<FixedDriveEncryptionManager>();
            serviceCollection.TryAddSingleton<IDriveEncryptionManagerFactory, DriveEncryptionManagerFactory>();
            serviceCollection.TryAddSingleton<ISampleManager, SampleManager>();
            serviceCollection.TryAddSingleton<IRemovableDriveManager, RemovableDriveManager>();
            serviceCollection.TryAddSingleton<IBitlockerRemovableDriveProvider, BitLockerRemovableDriveProvider>();
            serviceCollection.TryAddSingleton<IBitlockerRemovableDriveBusiness, BitlockerRemovableDriveBusiness>();
            return serviceCollection;
        }

        /// <summary>
        /// Registers Bitlocker with handle dependencies.
        /// </summary>
        /// <param name="serviceCollection">Service collection instance.</param>
        public static IServiceCollection AddBitLockerServicesToCollection(this IServiceCollection serviceCollection)
        {
            // EncryptHelperStartup is registered as its concrete type before the shared set, and
            // only by this entry point, not by AddCommonBitLockerServicesToCollection.
            serviceCollection.TryAddSingleton<EncryptHelperStartup>();
            return AddCommonBitLockerServicesToCollection(serviceCollection);
        }
    }
}
