using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Contains all the migration status counter.
    /// </summary>
    public class MigrationStatus
    {
        /// <summary>
        /// Gets or sets a value indicating whether workflow migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("workflow_migration_completed")]
        public bool IsWorkflowMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether profiles migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("profiles_migration_completed")]
        public bool IsProfilesMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether provisioning products migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("products_migration_completed")]
        public bool IsProvisioningProductMigrationCompleted { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether app and books migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("apps_migration_completed")]
        public bool IsAppsMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Android Assigned app migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("android_apps_migration_completed")]
        public bool IsAndroidAppsMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Android Profiles migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("android_profiles_migration_completed")]
        public bool IsAndroidProfilesMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Apple apps migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("apple_apps_migration_completed")]
        public bool IsAppleAppsMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Apple profiles migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("apple_profiles_migration_completed")]
        public bool IsAppleProfilesMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Apple books migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("apple_books_migration_completed")]
        public bool IsAppleBooksMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether macOS profiles migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("macos_profiles_migration_completed")]
        public bool IsMacOsProfilesMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether WinMo profiles migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("winmo_profiles_migration_completed")]
        public bool IsWinMoProfilesMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Linux profiles migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("linux_profiles_migration_completed")]
        public bool IsLinuxProfilesMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Printer profiles migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("printer_profiles_migration_completed")]
        public bool IsPrinterProfilesMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether macOS apps migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("macos_apps_migration_completed")]
        public bool IsMacOsAppsMigrationCompleted { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether Update policy migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("update_policy_migration_completed")]
        public bool IsUpdatePolicyMigrationCompleted { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether Time Window migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("time_window_migration_completed")]
        public bool IsTimeWindowMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Offline Domain Join migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("offline_domain_join_migration_completed")]
        public bool IsOfflineDomainJoinMigrationCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Compliance Policies migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("compliance_policy_migration_completed")]
        public bool IsCompliancePoliciesMigrationCompleted { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether Baseline migration is completed.
        /// </summary>
        [DataMember]
        [JsonProperty("baseline_migration_completed")]
        public bool IsBaselineMigrationCompleted { get; set; }
    }
}
