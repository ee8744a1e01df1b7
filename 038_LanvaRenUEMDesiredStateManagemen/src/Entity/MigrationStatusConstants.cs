/*
 * Provides one shared MigrationStatus in which every migration flag is true, so callers can treat
 * it as the fully migrated state. The property hands back the same static instance on every read,
 * and MigrationStatus has public setters, so a change made through one caller is seen by every
 * other caller.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Contains migration status constants.
    /// </summary>
    public static class MigrationStatusConstants
    {
        /// <summary>
        /// Gets AllMigrationCompleted status.
        /// </summary>
        public static MigrationStatus AllMigrationCompleted => AllMigrationCompletedValue;

        /// <summary>
        /// Each of the 19 MigrationStatus flags is set here. A flag added to MigrationStatus later
        /// must be added too, or it defaults to false in this value.
        /// </summary>
        private static readonly MigrationStatus AllMigrationCompletedValue = new MigrationStatus
            {
                IsWorkflowMigrationCompleted = true,
                IsProfilesMigrationCompleted = true,
                IsProvisioningProductMigrationCompleted = true,
                IsAppsMigrationCompleted = true,
                IsAndroidAppsMigrationCompleted = true,
                IsAndroidProfilesMigrationCompleted = true,
                IsAppleAppsMigrationCompleted = true,
                IsAppleProfilesMigrationCompleted = true,
                IsAppleBooksMigrationCompleted = true,
                IsMacOsProfilesMigrationCompleted = true,
                IsWinMoProfilesMigrationCompleted = true,
                IsLinuxProfilesMigrationCompleted = true,
                IsPrinterProfilesMigrationCompleted = true,
                IsMacOsAppsMigrationCompleted =  true,
                IsUpdatePolicyMigrationCompleted = true,
                IsTimeWindowMigrationCompleted = true,
                IsOfflineDomainJoinMigrationCompleted = true,
                IsCompliancePoliciesMigrationCompleted = true,
                IsBaselineMigrationCompleted = true
        };
    }
}
