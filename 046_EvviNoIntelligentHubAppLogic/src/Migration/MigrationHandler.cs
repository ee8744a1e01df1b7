/*
 * Runs one step of a chain of version migrations and then passes control to the handler it wraps.
 * Migrate skips its own work when the stored app version is already at or above this handler's
 * target version. Otherwise it runs the UDID, settings, token and ad hoc steps in that order and
 * stops at the first step that returns false. Here only the UDID step does real work: it fills an
 * empty device UDID and an empty MDM UDID, and it restores the previous value if filling throws.
 * Derived classes can override the other steps and the MDM id lookup.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Migration
{
    public class MigrationHandler : IMigrationHandler
    {
        public int SequenceOfMigration { get; }

        private IMigrationHandler Handler { get; }

        protected IAppSettings AppSettings { get; }

        protected ILogger<MigrationHandler> Logger { get; }

        private IDeviceUidService DeviceUidService { get; }

        private ISystemInfo SystemInfo { get; }

        private Version Version { get; }

        public MigrationHandler(
            IMigrationHandler innerHandler,
            IAppSettings appSettings,
            ILogger<MigrationHandler> logger,
            ISystemInfo systemInfo,
            IDeviceUidService deviceUidService,
            Version version)
        {
            // The inner handler may be null, which marks the end of the chain, and it is not
            // validated like the other dependencies.
            Handler = innerHandler;
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(systemInfo, nameof(systemInfo));
            Validator.ValidateObject(deviceUidService, nameof(deviceUidService));
            AppSettings = appSettings;
            Logger = logger;
            SystemInfo = systemInfo;
            DeviceUidService = deviceUidService;
            Version = version ??new Version("1.0.0.0");
            SequenceOfMigration = int.MinValue;
        }

        public virtual async Task<bool> Migrate()
        {
            // A null stored version always runs the steps. For example, a stored 2.1 against a
            // target of 2.0 skips them, while a stored 1.9 runs them.
            if (AppSettings.AppVersion != null && AppSettings.AppVersion >= Version)
            {
                Logger.LogInformation("Migration to {version} skipped" , Version);
            }
            else
            {
                Logger.LogInformation("Migrating to {version}", Version);

                var status = await MigrateUdid();
                if (status)
                {
                    status = await MigrateSettings();
                }

                if (status)
                {
                    status = await MigrateTokens();
                }

                if (status)
                {
                    status = await MigrateAdhoc();
                }
                // A failed step returns false without calling the inner handler, so no later
                // handler in the chain migrates either.
                if (!status)
                {
                    return false;
                }
            }
            // Reached after a skip or after every step succeeds; the result is the inner handler's
            // result, or true at the end of the chain.
            return Handler == null || await Handler.Migrate();
        }

        /// <summary>
        /// The base returns an empty string, so a blank MDM UDID ends up as the empty string unless
        /// a derived class supplies a real id.
        /// </summary>
        internal virtual Task<string> GetMdmDeviceIdIfAvailable()
        {
            return Task.FromResult(string.Empty);
        }

        internal async Task<bool> MigrateDeviceUdid()
        {
            // The old value is captured before the try so it can be written back if the generator
            // or the setter throws.
            var existingDeviceUdid = AppSettings.DeviceUdid;
            try
            {
                if (string.IsNullOrWhiteSpace(AppSettings.DeviceUdid))
                {
                    // Only a blank UDID is generated; the device type name is upper-cased before
                    // it is passed to the generator.
                    AppSettings.DeviceUdid = DeviceUidService.GenerateDeviceUId(SystemInfo.DeviceType.ToString().ToUpper());
                }
                return await Task.FromResult(true);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception,"MigrateDeviceUdid");
                AppSettings.DeviceUdid = existingDeviceUdid;
                return await Task.FromResult(false);
            }
        }

        internal async Task<bool> MigrateMdmUdId()
        {
            var existingMdmUdid = AppSettings.MdmUdid;
            try
            {
                if (string.IsNullOrWhiteSpace(AppSettings.MdmUdid))
                {
                    // Only filled when blank; a stored MDM id is never replaced.
                    AppSettings.MdmUdid =await GetMdmDeviceIdIfAvailable();
                }
                return true;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception,"MigrateMdmUdId");
                AppSettings.MdmUdid = existingMdmUdid;
                return false;
            }
        }

        protected virtual async Task<bool> MigrateAdhoc()
        {
            return await Task.FromResult(true);
        }

        protected virtual async Task<bool> MigrateSettings()
        {
            return await Task.FromResult(true);
        }

        protected virtual async Task<bool> MigrateTokens()
        {
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Runs the device UDID first, then the MDM UDID. The identifiers are logged only when both
        /// succeed, and a failure of the first skips the second.
        /// </summary>
        protected virtual async Task<bool> MigrateUdid()
        {
            var result = await MigrateDeviceUdid();
            if (result)
            {
                result = await MigrateMdmUdId();
            }
            if (result)
            {
                Logger.LogInformation("Migration Handler : id:{id}, mdm:{mdm}, udid:{udid}", AppSettings.DeviceUdid, AppSettings.MdmUdid, AppSettings.Udid);
                return true;
            }
            return false;
        }
    }
}
