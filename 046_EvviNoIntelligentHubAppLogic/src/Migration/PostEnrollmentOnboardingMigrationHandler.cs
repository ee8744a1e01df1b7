/*
 * A version-gated migration step. When the stored app version is missing or older than its target,
 * it marks post-enrollment onboarding as already viewed, but only on enrolled devices. It wraps no
 * inner handler, always reports success and uses 4 as its sequence number.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Migration
{
    public class PostEnrollmentOnboardingMigrationHandler : IMigrationHandler
    {
        public int SequenceOfMigration { get; }

        protected IAppSettings AppSettings { get; }

        protected ILogger<PostEnrollmentOnboardingMigrationHandler> Logger { get; }

        private Version Version { get; }

        public PostEnrollmentOnboardingMigrationHandler(
            ILogger<PostEnrollmentOnboardingMigrationHandler> logger,
            IAppSettings appSettings,
            Version version)
        {
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(logger, nameof(logger));
            AppSettings = appSettings;
            Logger = logger;
            Version = version ?? new Version("1.0.0.0");
            SequenceOfMigration = 4;
        }

        public virtual Task<bool> Migrate()
        {
            if (AppSettings.AppVersion != null && AppSettings.AppVersion >= Version)
            {
                Logger.LogInformation("Migration to {version} skipped", Version);
            }
            else
            {
                Logger.LogInformation("Migrating to {version}", Version);

                // Devices that are not enrolled are left untouched, so their stored flag keeps
                // whatever value it already had.
                if (AppSettings.IsDeviceEnrolled)
                {
                    AppSettings.PeoAlreadyViewed = true;
                }
            }
            // Returns true on both branches; nothing in this handler can report a failed
            // migration.
            return Task.FromResult(true);
        }
    }
}
