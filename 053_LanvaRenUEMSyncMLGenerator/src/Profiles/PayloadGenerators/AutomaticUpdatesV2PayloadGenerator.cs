/*
 * Builds SyncML command text that applies or removes update and delivery-optimization policy
 * settings on a device, using profile payload entries of the automatic-updates type. The public
 * install and remove entry points share one path. GeneratePayload picks the matching entries.
 * FilterPayloadSettings then fills the instance dictionaries with the setting keys and full
 * LocUris that the entry's flags and the device's model family allow. GetXmlFromPayload turns
 * those into Replace or Delete nodes, and rollback flags swap the normal install output for
 * rollback commands. The filtered dictionaries and the command prefix live in instance fields, so
 * each entry is filtered and rendered before the next one starts.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Implementations;
    using Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using Model;
    using LanvaRen.UEM.SyncML.Generator.Xsd;
    using static LanvaRen.UEM.SyncML.Generator.Xsd.ProfileBaseCommandProcessor;
    using Enum;
    using Interfaces;
    using LanvaRen.UEM.SyncML.Generator.SyncML;
    using Profiles.Helper;

    /// <summary>
    /// Serves both generator interfaces; the remove payload runs the same filtering as the install
    /// payload but emits Delete nodes instead of Replace nodes.
    /// </summary>
    public class AutomaticUpdatesV2PayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Every LocUri sent is built by inserting a relative path from CspMappings into this
        /// prefix; for example "Update/AllowAutoUpdate" becomes
        /// "./Device/Vendor/MSFT/Policy/Config/Update/AllowAutoUpdate".
        /// </summary>
        private const string LocUriFormat = @"./Device/Vendor/MSFT/Policy/Config/{0}";
        private const string DeliveryOptimization = "DeliveryOptimization";
        private const string Update = "Update";
        private const string System = "System";
        /// <summary>
        /// Written instead of ActiveHoursMaxRange when the requested range is below
        /// MIN_ACTIVE_RANGE; GenerateInstallXml computes the end hour from the start and the range.
        /// </summary>
        private const string ACTIVE_HOURS_END = "Update/ActiveHoursEnd";
        /// <summary>
        /// Every start time sent for pause and rollback is re-emitted in this pattern, whatever
        /// format the profile supplied, so the device receives a fixed year-month-day string.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Threshold in hours: an ActiveHoursMaxRange value under 8 is not sent as a range but
        /// converted into an ActiveHoursEnd hour.
        /// </summary>
        private const int MIN_ACTIVE_RANGE = 8;

        /// <summary>
        /// Compared ordinally and case-sensitively against DOCachingSource, unlike the boolean
        /// flags elsewhere, which use case-insensitive comparison; only the exact text "True"
        /// selects the cache-server fallback keys.
        /// </summary>
        private const string HOSTED_MODE = "True";
        /// <summary>
        /// DOCacheHostSource values that decide which cache-host keys are added: a value equal to
        /// CACHE_HOST_URL leaves out DOCacheHostSource, and one equal to DHCP_OPTION_ID_FORCE
        /// leaves out DOCacheHost.
        /// </summary>
        private const string CACHE_HOST_URL = "0";
        private const string DHCP_OPTION_ID_FORCE = "2";

        /// <summary>
        /// AllowAutoUpdate values checked by FilterDeviceSchedulingSettings: the first two select
        /// the schedule day, week and time keys, and the last one keeps the active-hours keys out.
        /// </summary>
        private const string AUTO_INSTALL_UPDATE_RESTART_SPECIFIED_TIME = "3";
        private const string AUTO_INSTALL_UPDATE_RESTART_WITHOUT_ENDUSER_CONTROL = "4";
        private const string AUTO_INSTALL_UPDATE_OPTIMAL_TIME = "6";

        /// <summary>
        /// DODownloadMode values: the private-group value adds the group id, group id source and
        /// peer restriction keys, while the LAN value adds only the peer restriction key.
        /// </summary>
        private const string DOWNLOAD_MODE_PRIVATE_GROUP = "2";
        private const string DOWNLOAD_MODE_LAN = "1";

        /// <summary>
        /// Version gates used by IsSettingSupportedForTheDevice. Each list holds CspMappings keys,
        /// not LocUri names, that are dropped when the device's model family compares lower than
        /// the family the list is checked against. A key may sit in several lists and is dropped if
        /// any one check matches.
        /// </summary>
        private static readonly List<string> UnsupportedBelowTh2 =
            new List<string>
            {
                "DODownloadMode", "DOGroupId", "DOMaxCacheAge"
            };

        private static readonly List<string> UnsupportedBelowRs1 =
            new List<string>
            {
                "PauseFeatureUpdatesStartTimeString", "PauseQualityUpdatesStartTimeString", "DOModifyCacheDrive",
                "MinimumQosForBackgroundDownloads", "MonthlyUploadDataCap", "DOAbsoluteMaxCacheSize"
            };

        private static readonly List<string> UnsupportedBelowRs2 =
            new List<string>
            {
                "PauseFeatureUpdatesStartTimeString", "PauseQualityUpdatesStartTimeString", "DOMinFileSizeToCache",
                "DOMinDiskSizeAllowedToPeer", "DOMinRAMAllowedToPeer"
            };
        private static readonly List<string> UnsupportedBelowRs3 =
            new List<string>
            {
                "WUDOAllowVpnPeerCaching", "DOMinBatteryPercentageAllowedToUpload"
            };

        private static readonly List<string> UnsupportedBelowRs4 =
            new List<string>
            {
                "TargetReleaseVersion", "DOGroupIdSource", "DODelayForegroundDownloadFromHttp",
                "DODelayBackgroundDownloadFromHttp", "DORestrictPeerSelectionBy"
            };
        private static readonly List<string> UnsupportedBelowRs5 =
            new List<string>
            {
                "DOCacheHost", "DOCacheHostSource"
            };
        /// <summary>
        /// The reverse gate: these keys are dropped for RS5 and every family that compares above
        /// it.
        /// </summary>
        private static readonly List<string> UnsupportedInRs5AndAbove =
            new List<string>
            {
                "PauseFeatureUpdates", "PauseQualityUpdates"
            };
        /// <summary>
        /// Checked against ModelFamily.H2: these keys are dropped for any family that compares
        /// lower than H2.
        /// </summary>
        private static readonly List<string> UnsupportedBelow20H1 =
            new List<string>
            {
                "TargetProductVersion", "DOMaxForegroundDownloadBandwidth", "DOMaxBackgroundDownloadBandwidth"
            };
        /// <summary>
        /// Keys whose values are sent with String metadata; every other key goes out as Integer. A
        /// new text-valued setting needs its key added here, or its value will be typed as an
        /// integer.
        /// </summary>
        private static readonly List<string> StringDataTypeLocUris =
            new List<string>
            {
                "DOModifyCacheDrive", "DOGroupId", "DOCacheHost", "UpdateServiceUrl", "TargetProductVersion", "UpdateServiceUrlAlternate", "TargetReleaseVersion", "PauseQualityUpdatesStartTimeString", "PauseFeatureUpdatesStartTimeString"
            };

        /// <summary>
        /// Keys with empty defaults that GenerateDefaultXml clears with a Delete node when the
        /// profile entry supplies a value for them.
        /// </summary>
        private static readonly List<string> DeleteSupportedLocUris = new List<string>
        {
            "TargetReleaseVersion", "TargetProductVersion", "DOCacheHost"
        };

        /// <summary>
        /// Maps each profile setting key to its LocUri, relative to LocUriFormat, and a default
        /// value. The key is not always the last segment of its LocUri: ScheduleInstallDay points
        /// to Update/ScheduledInstallDay, TargetProductVersion to Update/ProductVersion and
        /// WUDOAllowVpnPeerCaching to DeliveryOptimization/DOAllowVPNPeerCaching. Lookups must
        /// therefore use the key, never the path. An empty DefaultValue means GenerateDefaultXml
        /// writes no Replace for that key.
        /// </summary>
        private static readonly Dictionary<string,LocUriDefaultValueMap> CspMappings = new Dictionary<string, LocUriDefaultValueMap>
        {
            {
                "SetProxyBehaviorForUpdateDetection", new LocUriDefaultValueMap
            {
                LocUri = "Update/SetProxyBehaviorForUpdateDetection", DefaultValue = "0"
            }
            },
            {
                "AllowAutoWindowsUpdateDownloadOverMeteredNetwork", new LocUriDefaultValueMap
            {
                LocUri = "Update/AllowAutoWindowsUpdateDownloadOverMeteredNetwork", DefaultValue = "0"
            }
            },
            {
                "IgnoreMOAppDownloadLimit", new LocUriDefaultValueMap
            {
                LocUri = "Update/IgnoreMOAppDownloadLimit", DefaultValue = "0"
            }
            },
            {
                "IgnoreMOUpdateDownloadLimit", new LocUriDefaultValueMap
            {
                LocUri = "Update/IgnoreMOUpdateDownloadLimit", DefaultValue = "0"
            }
            },
            {
                "AllowAutoUpdate", new LocUriDefaultValueMap
            {
                LocUri = "Update/AllowAutoUpdate", DefaultValue = "2"
            }
            },
            {
                "ActiveHoursStart", new LocUriDefaultValueMap
            {
                LocUri = "Update/ActiveHoursStart", DefaultValue = "8"
            }
            },
            {
                "ActiveHoursMaxRange", new LocUriDefaultValueMap
            {
                LocUri = "Update/ActiveHoursMaxRange", DefaultValue = "18"
            }
            },
            {
                "ConfigureDeadlineNoAutoReboot", new LocUriDefaultValueMap
            {
                LocUri = "Update/ConfigureDeadlineNoAutoReboot", DefaultValue = "0"
            }
            },
            {
                "ConfigureDeadlineForFeatureUpdates", new LocUriDefaultValueMap
            {
                LocUri = "Update/ConfigureDeadlineForFeatureUpdates", DefaultValue = "7"
            }
            },
            {
                "ConfigureDeadlineForQualityUpdates", new LocUriDefaultValueMap
            {
                LocUri = "Update/ConfigureDeadlineForQualityUpdates", DefaultValue = "7"
            }
            },
            {
                "ConfigureDeadlineGracePeriod", new LocUriDefaultValueMap
            {
                LocUri = "Update/ConfigureDeadlineGracePeriod", DefaultValue = "2"
            }
            },
            {
                "AllowUpdateService", new LocUriDefaultValueMap
            {
                LocUri = "Update/AllowUpdateService", DefaultValue = "1"
            }
            },
            {
                "AllowMUUpdateService", new LocUriDefaultValueMap
            {
                LocUri = "Update/AllowMUUpdateService", DefaultValue = "0"
            }
            },
            {
                "AllowNonMicrosoftSignedUpdate", new LocUriDefaultValueMap
            {
                LocUri = "Update/AllowNonMicrosoftSignedUpdate", DefaultValue = "1"
            }
            },
            {
                "DODownloadMode", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DODownloadMode", DefaultValue = "1"
            }
            },
            {
                "DOMaxCacheAge", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMaxCacheAge", DefaultValue = "259200"
            }
            },
            {
                "DOMaxCacheSize", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMaxCacheSize", DefaultValue = "20"
            }
            },
            {
                "DOModifyCacheDrive", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOModifyCacheDrive", DefaultValue = "%SystemDrive%"
            }
            },
            {
                "DOAbsoluteMaxCacheSize", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOAbsoluteMaxCacheSize", DefaultValue = "10"
            }
            },
            {
                "WUDOAllowVpnPeerCaching", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOAllowVPNPeerCaching", DefaultValue = "0"
            }
            },
            {
                "DOMinFileSizeToCache", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMinFileSizeToCache", DefaultValue = "100"
            }
            },
            {
                "DODelayForegroundDownloadFromHttp", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DODelayForegroundDownloadFromHttp", DefaultValue = "60"
            }
            },
            {
                "DODelayBackgroundDownloadFromHttp", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DODelayBackgroundDownloadFromHttp", DefaultValue = "3600"
            }
            },
            {
                "DOMaxForegroundDownloadBandwidth", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMaxForegroundDownloadBandwidth", DefaultValue = "0"
            }
            },
            {
                "DOMaxBackgroundDownloadBandwidth", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMaxBackgroundDownloadBandwidth", DefaultValue = "0"
            }
            },
            {
                "MinimumQosForBackgroundDownloads", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMinBackgroundQos", DefaultValue = "500"
            }
            },
            {
                "MonthlyUploadDataCap", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMonthlyUploadDataCap",DefaultValue = "20"
            }
            },
            {
                "DOMinDiskSizeAllowedToPeer", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMinDiskSizeAllowedToPeer", DefaultValue = "32"
            }
            },
            {
                "DOMinRAMAllowedToPeer", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMinRAMAllowedToPeer", DefaultValue = "4"
            }
            },
            {
                "PauseFeatureUpdates", new LocUriDefaultValueMap
            {
                LocUri = "Update/PauseFeatureUpdates", DefaultValue = "0"
            }
            },
            {
                "PauseQualityUpdates", new LocUriDefaultValueMap
            {
                LocUri = "Update/PauseQualityUpdates", DefaultValue = "0"
            }
            },
            {
                "BranchReadinessLevel", new LocUriDefaultValueMap
            {
                LocUri = "Update/BranchReadinessLevel", DefaultValue = "16"
            }
            },
            {
                "DisableWUfBSafeguards", new LocUriDefaultValueMap
            {
                LocUri = "Update/DisableWUfBSafeguards", DefaultValue = "0"
            }
            },
            {
                "ConfigureFeatureUpdateUninstallPeriod", new LocUriDefaultValueMap
            {
                LocUri = "Update/ConfigureFeatureUpdateUninstallPeriod", DefaultValue = "10"
            }
            },
            {
                "ScheduleInstallDay", new LocUriDefaultValueMap
            {
                LocUri = "Update/ScheduledInstallDay", DefaultValue = "0"
            }
            },
            {
                "ScheduledInstallTime", new LocUriDefaultValueMap
            {
                LocUri = "Update/ScheduledInstallTime", DefaultValue = "3"
            }
            },
            {
                "SetDisablePauseUXAccess", new LocUriDefaultValueMap
            {
                LocUri = "Update/SetDisablePauseUXAccess", DefaultValue = "0"
            }
            },
            {
                "SetDisableUXWUAccess", new LocUriDefaultValueMap
            {
                LocUri = "Update/SetDisableUXWUAccess", DefaultValue = "0"
            }
            },
            {
                "SetEDURestart", new LocUriDefaultValueMap
            {
                LocUri = "Update/SetEDURestart", DefaultValue = "0"
            }
            },
            {
                "UpdateServiceUrl", new LocUriDefaultValueMap
            {
                LocUri = "Update/UpdateServiceUrl", DefaultValue = "CorpWSUS"
            }
            },
            {
                "ScheduledInstallEveryWeek", new LocUriDefaultValueMap
            {
                LocUri = "Update/ScheduledInstallEveryWeek", DefaultValue = "1"
            }
            },
            {
                "ScheduledInstallFirstWeek", new LocUriDefaultValueMap
            {
                LocUri = "Update/ScheduledInstallFirstWeek", DefaultValue = "0"
            }
            },
            {
                "ScheduledInstallSecondWeek", new LocUriDefaultValueMap
            {
                LocUri = "Update/ScheduledInstallSecondWeek", DefaultValue = "0"
            }
            },
            {
                "ScheduledInstallThirdWeek", new LocUriDefaultValueMap
            {
                LocUri = "Update/ScheduledInstallThirdWeek", DefaultValue = "0"
            }
            },
            {
                "ScheduledInstallFourthWeek", new LocUriDefaultValueMap
            {
                LocUri = "Update/ScheduledInstallFourthWeek", DefaultValue = "0"
            }
            },
            {
                "ManagePreviewBuilds", new LocUriDefaultValueMap
            {
                LocUri = "Update/ManagePreviewBuilds", DefaultValue = "3"
            }
            },
            {
                "DeferFeatureUpdatesPeriodInDays", new LocUriDefaultValueMap
            {
                LocUri = "Update/DeferFeatureUpdatesPeriodInDays", DefaultValue = "0"
            }
            },
            {
                "DeferQualityUpdatesPeriodInDays", new LocUriDefaultValueMap
            {
                LocUri = "Update/DeferQualityUpdatesPeriodInDays", DefaultValue = "0"
            }
            },
            {
                "DORestrictPeerSelectionBy", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DORestrictPeerSelectionBy",DefaultValue = "0"
            }
            },
            {
                "DOMinBatteryPercentageAllowedToUpload", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOMinBatteryPercentageAllowedToUpload", DefaultValue = "0"
            }
            },
            {
                "DetectionFrequency", new LocUriDefaultValueMap
            {
                LocUri = "Update/DetectionFrequency", DefaultValue = "22"
            }
            },
            {
                "DisableDualScan", new LocUriDefaultValueMap
            {
                LocUri = "Update/DisableDualScan", DefaultValue = "0"
            }
            },
            {
                "DODelayCacheServerFallbackForeground", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DODelayCacheServerFallbackForeground", DefaultValue = "0"
            }
            },
            {
                "DODelayCacheServerFallbackBackground", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DODelayCacheServerFallbackBackground", DefaultValue = "0"
            }
            },
            {
                "DOGroupIdSource", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOGroupIdSource", DefaultValue = "0"
            }
            },
            {
                "DOCacheHostSource", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOCacheHostSource", DefaultValue = "0"
            }
            },
            {
                "ExcludeWUDriversInQualityUpdate", new LocUriDefaultValueMap
            {
                LocUri = "Update/ExcludeWUDriversInQualityUpdate",DefaultValue = "0"
            }
            },
            {
                "DOCacheHost", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOCacheHost",DefaultValue = string.Empty
            }
            },
            {
                "DOGroupId", new LocUriDefaultValueMap
            {
                LocUri = "DeliveryOptimization/DOGroupId",DefaultValue = string.Empty
            }
            },
            {
                "TargetProductVersion", new LocUriDefaultValueMap
            {
                LocUri = "Update/ProductVersion", DefaultValue = string.Empty
            }
            },
            {
                "TargetReleaseVersion", new LocUriDefaultValueMap
            {
                LocUri = "Update/TargetReleaseVersion", DefaultValue = string.Empty
            }
            },
            {
                "PauseFeatureUpdatesStartTimeString", new LocUriDefaultValueMap
            {
                LocUri = "PauseFeatureUpdatesStartTimeString", DefaultValue = DateTime.Today.ToShortDateString()
            }
            },
            {
                "PauseQualityUpdatesStartTimeString", new LocUriDefaultValueMap
            {
                LocUri = "PauseQualityUpdatesStartTimeString", DefaultValue = DateTime.Today.ToShortDateString()
            }
            },
            {
                "RollbackFeatureUpdate", new LocUriDefaultValueMap
            {
                LocUri = "FeatureUpdate", DefaultValue = string.Empty
            }
            },
            {
                "RollbackQualityUpdate", new LocUriDefaultValueMap
            {
                LocUri = "QualityUpdate", DefaultValue = string.Empty
            }
            },
            {
                "UpdateServiceUrlAlternate", new LocUriDefaultValueMap
            {
                LocUri = "Update/UpdateServiceUrlAlternate", DefaultValue = string.Empty
            }
            },
            {
                "AllowTelemetry", new LocUriDefaultValueMap
            {
                LocUri = "System/AllowTelemetry", DefaultValue = "2"
            }
            },
            {
                "AllowOOBEUpdates", new LocUriDefaultValueMap
            {
                LocUri = "System/AllowOOBEUpdates", DefaultValue = "0"
            }
            }
        };

        /// <summary>
        /// Supplies the transaction identifiers attached to every command node this class writes.
        /// </summary>
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Setting key mapped to full LocUri for every setting FilterPayloadSettings selected for
        /// the current entry; rebuilt from empty for each entry and read by GenerateInstallXml or
        /// GenerateRemovalXml.
        /// </summary>
        private readonly Dictionary<string, string> payloadSettings = new Dictionary<string, string>();

        /// <summary>
        /// Same shape as payloadSettings but rendered with CspMappings defaults by
        /// GenerateDefaultXml; it is cleared and version-filtered together with payloadSettings.
        /// </summary>
        private readonly Dictionary<string, string> defaultPayloadSettings = new Dictionary<string, string>();

        /// <summary>
        /// Prefix copied from the profile context at the start of each GeneratePayload call and put
        /// in front of every transaction identifier; an empty prefix leaves identifiers bare.
        /// </summary>
        private string commandPattern = string.Empty;

        public AutomaticUpdatesV2PayloadGenerator(
            ITransactionProvider transactionProvider = null)
        {
            // A null argument falls back to a new TransactionProvider, so transactionProvider is
            // never null afterwards.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Reports true for every profile and device; the value does not depend on any state of
        /// this instance.
        /// </summary>
        public bool IsRemovePayloadCacheable
        {
            get { return true; }
        }

        /// <summary>
        /// Install path: the same selection as removal, rendered as Replace nodes, rollback
        /// commands and pause start times.
        /// </summary>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            return GeneratePayload(profileContextData, deviceContext, false);
        }

        /// <summary>
        /// Removal path: deletes every LocUri the entry's flags and the device would select, plus
        /// the bandwidth-window nodes when the entry defines a background window.
        /// </summary>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            return GeneratePayload(profileContextData, deviceContext, true);
        }

        /// <summary>
        /// Concatenates the output of every matching entry in the order they appear; when there are
        /// no matches, or the device is below TH1, the result is an empty string.
        /// </summary>
        private string GeneratePayload(ProfileContext profileContextData, DeviceContext deviceContext, bool isRemoval)
        {
            // Set before any node is serialized, because GetTransactionIdentifier reads it; the
            // value from the previous call stays in place until this assignment runs.
            commandPattern = profileContextData.CommandPrefix;
            var commandPayload = new StringBuilder();
            // The comparison relies on ModelFamily's declared order, so families declared before
            // TH1 produce no commands.
            if (deviceContext.ModelFamily >= ModelFamily.TH1)
            {
                // Matches PayloadType exactly, using an ordinal and case-sensitive comparison; the
                // indexer throws KeyNotFoundException for an entry that has no PayloadType key.
                var automaticUpdatesProfile =
                    profileContextData.ProfilePayloadSettings.ProfilePayload.Where(
                        x => x["PayloadType"] == "com.lanvaren.winrt.automaticupdatesv2");
                foreach (var payload in automaticUpdatesProfile)
                {
                    commandPayload.Append(BuildPayloadBody(payload, deviceContext, isRemoval));
                }
            }
            return commandPayload.ToString();
        }

        /// <summary>
        /// Renders one profile entry: filter first, then build the XML from the freshly filled
        /// fields.
        /// </summary>
        private string BuildPayloadBody(Dictionary<string, string> profileContext, DeviceContext deviceContext, bool isRemoval)
        {
            var commandPayload = new StringBuilder();
            // Fills payloadSettings and defaultPayloadSettings for this entry; the next step reads
            // those fields, so the two calls cannot swap places.
            FilterPayloadSettings(profileContext, deviceContext);

            commandPayload.Append(GetXmlFromPayload(payloadSettings, defaultPayloadSettings, profileContext, isRemoval));

            return ProfileBaseCommandProcessor.FormatPayload(commandPayload.ToString());
        }

        /// <summary>
        /// Chooses one of three outputs: removal deletes; rollback commands; or the install,
        /// default and pause nodes together.
        /// </summary>
        private string GetXmlFromPayload(Dictionary<string, string> payloadGroup,
            Dictionary<string, string> defaultPayloadGroup, Dictionary<string, string> profileContext,
            bool isRemoval)
        {
            var locUriPayload = new StringBuilder();
            if (isRemoval)
            {
                locUriPayload.Append(GenerateRemovalXml(payloadGroup));
                // Reads the raw profile entry rather than the filtered group, so the
                // bandwidth-window deletes depend on whether the profile defines a background
                // window.
                locUriPayload.Append(GetDoBandwidthRemovalSyncMl(profileContext));
            }
            else
            {
                // A missing key leaves its variable null, and null never equals "True", so an
                // entry without rollback keys takes the install branch.
                profileContext.TryGetValue("RollbackFeatureUpdate", out var isFeatureUpdateToBeRollbacked);
                profileContext.TryGetValue("RollbackQualityUpdate", out var isQualityUpdateToBeRollbacked);
                profileContext.TryGetValue("PauseFeatureUpdatesStartTimeString", out var featureUpdatesStartTime);
                profileContext.TryGetValue("PauseQualityUpdatesStartTimeString", out var qualityUpdatesStartTime);

                // If either rollback flag is "true" in any letter case, only rollback output is
                // sent, and the install, default and pause nodes for this entry are skipped.
                if (string.Equals(isFeatureUpdateToBeRollbacked, bool.TrueString, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(isQualityUpdateToBeRollbacked, bool.TrueString, StringComparison.OrdinalIgnoreCase))
                {
                    // Convert.ToBoolean returns false for the null of a missing key and parses
                    // "True" or "False" in any case; any other text in the second flag throws
                    // FormatException. For example, RollbackFeatureUpdate "TRUE" with no
                    // RollbackQualityUpdate key rolls back feature updates only.
                    locUriPayload.Append(GenerateRollbackXml(Convert.ToBoolean(isFeatureUpdateToBeRollbacked), Convert.ToBoolean(isQualityUpdateToBeRollbacked), featureUpdatesStartTime, qualityUpdatesStartTime));
                }
                else
                {
                    // Order inside the install output: selected settings that have profile values,
                    // then defaults, then pause start times.
                    locUriPayload.Append(GenerateInstallXml(payloadGroup, profileContext));
                    locUriPayload.Append(GenerateDefaultXml(defaultPayloadGroup, profileContext));
                    locUriPayload.Append(GeneratePauseSettingsXml(profileContext));
                }
            }            

            return ProfileBaseCommandProcessor.FormatPayload(locUriPayload.ToString());
        }

        /// <summary>
        /// Writes one Replace for each selected setting that has a non-empty value in the profile
        /// entry, then appends the delivery-optimization bandwidth windows. A setting that is
        /// selected but absent or empty in the profile produces nothing here.
        /// </summary>
        private string GenerateInstallXml(Dictionary<string, string> payloadGroup,
            Dictionary<string, string> profileContext)
        {
            var payload = new StringBuilder();

            foreach (var setting in payloadGroup)
            {
                // Exact ordinal key match; a missing key yields a null value, which the next check
                // skips.
                var settingValue = profileContext.FirstOrDefault(x => string.Equals(x.Key, setting.Key)).Value;
                if (!string.IsNullOrEmpty(settingValue))
                {
                    // Normalizes boolean text: "false" in any case becomes "0", and "true" is
                    // mapped to "1" further down.
                    var convertedSettingValue = settingValue.ToLower().Equals("false") ? "0" : settingValue;
                    // The profile gives cache age in days, while the node takes seconds: "3"
                    // becomes 3 × 86400 = 259200. Text that is not an integer falls back to 3
                    // days, which is the same 259200 that CspMappings holds as the default.
                    if (string.Equals(setting.Key, "DOMaxCacheAge"))
                    {
                        var isParsed = int.TryParse(convertedSettingValue, out var value);
                        convertedSettingValue = TimeSpan.FromDays(isParsed ? value : 3).TotalSeconds.ToString();
                    }
                    
                    // Ranges under MIN_ACTIVE_RANGE are sent as an ActiveHoursEnd hour instead of
                    // ActiveHoursMaxRange; Convert.ToInt32 throws FormatException on non-numeric
                    // text.
                    if (string.Equals(setting.Key, "ActiveHoursMaxRange") && Convert.ToInt32(settingValue) < MIN_ACTIVE_RANGE)
                    {
                        profileContext.TryGetValue("ActiveHoursStart", out var activeHoursStartSettingValue);
                        // The end hour wraps past midnight: a start of 20 with a range of 6 gives
                        // (20 + 6) % 24 = 2. A missing ActiveHoursStart is null, which
                        // Convert.ToInt32 reads as 0, so the end hour then equals the range.
                        var activeHoursEndValue = (Convert.ToInt32(activeHoursStartSettingValue) + Convert.ToInt32(settingValue)) % 24;
                        payload.Append(GetCmdNode(activeHoursEndValue, string.Format(LocUriFormat, ACTIVE_HOURS_END), MetaDataTypeEnum.Integer));
                    }
                    else
                    {
                        // The "true" test looks at the raw profile value, so it takes precedence
                        // over any earlier conversion; the variable holds the value written into
                        // the node.
                        var metaDataDataType = settingValue.ToLower().Equals("true") ? "1" : convertedSettingValue;
                        // String metadata is used only for keys in StringDataTypeLocUris;
                        // everything else, including converted booleans, is sent as Integer.
                        var metaDataType = StringDataTypeLocUris.Contains(setting.Key) ? MetaDataTypeEnum.String : MetaDataTypeEnum.Integer;                        
                        payload.Append(GetCmdNode(metaDataDataType, setting.Value, metaDataType));
                    }                    
                }                
            }

            // The bandwidth windows are appended once per entry, after all settings, whichever
            // keys were selected.
            payload.Append(GetDoBandwidthSyncMl(profileContext));

            return payload.ToString();
        }

        /// <summary>
        /// For each entry, writes its CspMappings default as a Replace. For keys in
        /// DeleteSupportedLocUris that the profile supplies, it also writes a Delete of the same
        /// LocUri. Keys whose default is empty get no Replace.
        /// </summary>
        private string GenerateDefaultXml(Dictionary<string, string> payloadGroup,
            Dictionary<string, string> profileContext)
        {
            var payload = new StringBuilder();
            foreach (var setting in payloadGroup)
            {
                // A key missing from CspMappings gives a default struct whose DefaultValue is
                // null, which the empty check then skips. For the two pause start-time keys, the
                // default is the short date text captured once when the type was initialized, in
                // the culture that was current then.
                var settingDefaultValue = CspMappings.FirstOrDefault(x => x.Key == setting.Key).Value.DefaultValue;
                var metaDataType = StringDataTypeLocUris.Contains(setting.Key)
                    ? MetaDataTypeEnum.String
                    : MetaDataTypeEnum.Integer;
                if (!string.IsNullOrEmpty(settingDefaultValue))
                {
                    // The same true/false to 1/0 mapping as the install path, compared
                    // case-insensitively.
                    var convertedSettingValue = string.Equals(settingDefaultValue, bool.FalseString, StringComparison.OrdinalIgnoreCase) ? "0" : settingDefaultValue;
                    var metaDataDataType = string.Equals(settingDefaultValue, bool.TrueString, StringComparison.OrdinalIgnoreCase) ? "1" : convertedSettingValue;
                    payload.Append(GetCmdNode(metaDataDataType, setting.Value, metaDataType));
                }
                // Only the delete-supported keys reach this branch, and all three have empty
                // defaults; a profile value for one of them produces a Delete on its LocUri.
                if (DeleteSupportedLocUris.Contains(setting.Key))
                {
                    var locUriValue = profileContext.FirstOrDefault(x => string.Equals(x.Key, setting.Key)).Value;
                    if (!string.IsNullOrEmpty(locUriValue))
                    {
                        payload.Append(PayloadXsdHelper.DeleteNodeSerializer(setting.Value, GetTransactionIdentifier()));
                    }
                }
            }

            // Adds both bandwidth-window deletes only when this group contains the
            // SetHoursToLimitBackgroundDownloadBandwidthIn key.
            payload.Append(GetDoBandwidthRemovalSyncMl(payloadGroup));

            return payload.ToString();
        }

        /// <summary>
        /// Emits one Delete for every selected LocUri, whether or not the profile gave that setting
        /// a value.
        /// </summary>
        private string GenerateRemovalXml(Dictionary<string, string> payloadGroup)
        {
            var payload = new StringBuilder();

            foreach (var setting in payloadGroup)
            {
                payload.Append(PayloadXsdHelper.DeleteNodeSerializer(setting.Value, GetTransactionIdentifier()));
            }

            // Uses this group's own keys, so the bandwidth-window deletes appear only if the group
            // holds the background In key.
            payload.Append(GetDoBandwidthRemovalSyncMl(payloadGroup));

            return payload.ToString();
        }

        /// <summary>
        /// For each requested kind, writes a start-time Replace followed by the
        /// SyncMLTemplate.CommandToRollbackUpdate command, filled with a fresh transaction
        /// identifier and the kind name. When both kinds are requested, feature comes before
        /// quality.
        /// </summary>
        private string GenerateRollbackXml(bool isFeatureUpdate, bool isQualityUpdate, string featureUpdatesStartTime, string qualityUpdatesStartTime)
        {
            var payload = new StringBuilder();

            // Today's date is the fallback start time when the profile gives none or gives text
            // that does not parse.
            var rollbackTime = DateTime.Today.ToString(DateFormat);

            if (isFeatureUpdate)
            {
                // DateTime.TryParse uses the current culture, so the accepted input forms depend
                // on the process culture; the parsed date is then re-emitted in DateFormat.
                if (!string.IsNullOrEmpty(featureUpdatesStartTime) && DateTime.TryParse(featureUpdatesStartTime, out var startTime))
                {
                    rollbackTime = startTime.ToString(DateFormat);
                }
                payload.Append(GetCmdNode(rollbackTime, string.Format(LocUriFormat, $"{Update}/PauseFeatureUpdatesStartTime"), MetaDataTypeEnum.String));
                payload.Append(string.Format(SyncMLTemplate.CommandToRollbackUpdate, GetTransactionIdentifier(), "FeatureUpdate"));
            }

            if (isQualityUpdate)
            {
                // Reset so that a feature start time parsed above does not carry over into the
                // quality command.
                rollbackTime = DateTime.Today.ToString(DateFormat);
                if (!string.IsNullOrEmpty(qualityUpdatesStartTime) && DateTime.TryParse(qualityUpdatesStartTime, out var startTime))
                {
                    rollbackTime = startTime.ToString(DateFormat);
                }
                payload.Append(GetCmdNode(rollbackTime, string.Format(LocUriFormat, $"{Update}/PauseQualityUpdatesStartTime"), MetaDataTypeEnum.String));
                payload.Append(string.Format(SyncMLTemplate.CommandToRollbackUpdate, GetTransactionIdentifier(), "QualityUpdate"));
            }

            return payload.ToString();
        }

        /// <summary>
        /// Adds a start-time Replace for each kind whose pause flag is "true" in any case. A
        /// missing start-time key gives null, TryParse fails on it, and the current date is kept.
        /// </summary>
        private string GeneratePauseSettingsXml(Dictionary<string, string> profileContext)
        {
            var payload = new StringBuilder();
            profileContext.TryGetValue("PauseFeatureUpdates", out var isFeatureUpdateToBePaused);
            profileContext.TryGetValue("PauseQualityUpdates", out var isQualityUpdateToBePaused);
            if (string.Equals(isFeatureUpdateToBePaused, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                profileContext.TryGetValue("PauseFeatureUpdatesStartTimeString", out var featureUpdatesStartTime);
                // DateTime.Now formatted with DateFormat gives the same day string as
                // DateTime.Today would.
                var pauseFeatureUpdateStartTime = DateTime.Now.ToString(DateFormat);
                if (DateTime.TryParse(featureUpdatesStartTime, out var startTime))
                {
                    pauseFeatureUpdateStartTime = startTime.ToString(DateFormat);
                }
                payload.Append(GetCmdNode(pauseFeatureUpdateStartTime, string.Format(LocUriFormat, $"{Update}/PauseFeatureUpdatesStartTime"), MetaDataTypeEnum.String));
            }

            if (string.Equals(isQualityUpdateToBePaused, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                profileContext.TryGetValue("PauseQualityUpdatesStartTimeString", out var qualityUpdatesStartTime);
                // Falls back to the current date when the quality start time is missing or does
                // not parse.
                var pauseFeatureUpdateStartTime = DateTime.Now.ToString(DateFormat);
                if (DateTime.TryParse(qualityUpdatesStartTime, out var startTime))
                {
                    pauseFeatureUpdateStartTime = startTime.ToString(DateFormat);
                }
                payload.Append(GetCmdNode(pauseFeatureUpdateStartTime, string.Format(LocUriFormat, $"{Update}/PauseQualityUpdatesStartTime"), MetaDataTypeEnum.String));
            }

            return payload.ToString();
        }

        /// <summary>
        /// Builds Replace nodes for the foreground and background download-bandwidth windows from
        /// the entry's From, To, In and Out values. Nothing is written when scheduling or delivery
        /// optimization is explicitly "false".
        /// </summary>
        private string GetDoBandwidthSyncMl(IReadOnlyDictionary<string, string> payloadGroup)
        {
            payloadGroup.TryGetValue("EnableDOScheduling", out var enableSchedule);
            payloadGroup.TryGetValue("EnableDeliveryOptimization", out var enableDeliveryOptimization);

            // Missing keys are null and do not count as false, so the windows are still written
            // when these flags are absent.
            if (string.Equals(enableSchedule, bool.FalseString, StringComparison.OrdinalIgnoreCase) || string.Equals(enableDeliveryOptimization, bool.FalseString, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            var backGroundDownload = string.Empty;
            var foreGroundDownload = string.Empty;

            // Each window is one CDATA Range element, and the four placeholders take the From, To,
            // In and Out values in that order. For example, From 9, To 17, In 50 and Out 25 give a
            // RangeStartTime of 9, a RangeEndTime of 17 and percentages of 50 in and 25 out.
            var range = "<![CDATA[<Range><RangeStartTime>{0}</RangeStartTime><RangeEndTime>{1}</RangeEndTime><PercentageMaxDownloadBandwidthIn>{2}</PercentageMaxDownloadBandwidthIn><PercentageMaxDownloadBandwidthOut>{3}</PercentageMaxDownloadBandwidthOut></Range>]]>";

            // The In key alone decides whether a window is written; the From, To and Out keys are
            // then read with the indexer, and any missing one throws KeyNotFoundException.
            if (payloadGroup.ContainsKey("SetHoursToLimitBackgroundDownloadBandwidthIn"))
            {
                var rangeValue = string.Format(range, payloadGroup["SetHoursToLimitBackgroundDownloadBandwidthFrom"],
                    payloadGroup["SetHoursToLimitBackgroundDownloadBandwidthTo"],
                    payloadGroup["SetHoursToLimitBackgroundDownloadBandwidthIn"],
                    payloadGroup["SetHoursToLimitBackgroundDownloadBandwidthOut"]);

                // The Replace calls turn every &lt; and &gt; in the whole serialized node back
                // into literal angle brackets, so the CDATA markup appears unescaped in the
                // output.
                backGroundDownload = GetCmdNode(rangeValue,
                    string.Format(LocUriFormat, $"{DeliveryOptimization}/DOSetHoursToLimitBackgroundDownloadBandwidth"), MetaDataTypeEnum.String).Replace("&lt;", "<").Replace("&gt;", ">");
            }

            if (payloadGroup.ContainsKey("SetHoursToLimitForegroundDownloadBandwidthIn"))
            {
                var rangeValue = string.Format(range, payloadGroup["SetHoursToLimitForegroundDownloadBandwidthFrom"],
                       payloadGroup["SetHoursToLimitForegroundDownloadBandwidthTo"],
                       payloadGroup["SetHoursToLimitForegroundDownloadBandwidthIn"],
                       payloadGroup["SetHoursToLimitForegroundDownloadBandwidthOut"]);

                foreGroundDownload = GetCmdNode(rangeValue,
                    string.Format(LocUriFormat, $"{DeliveryOptimization}/DOSetHoursToLimitForegroundDownloadBandwidth"), MetaDataTypeEnum.String).Replace("&lt;", "<").Replace("&gt;", ">");
            }

            // The foreground window comes first in the returned text; either part is empty when
            // its In key is absent.
            return foreGroundDownload + backGroundDownload;
        }

        /// <summary>
        /// Deletes both bandwidth-window nodes, foreground then background, when the dictionary has
        /// the background In key. Otherwise it returns empty, even if only a foreground window is
        /// defined.
        /// </summary>
        private string GetDoBandwidthRemovalSyncMl(IReadOnlyDictionary<string, string> payloadGroup)
        {
            if (!payloadGroup.ContainsKey("SetHoursToLimitBackgroundDownloadBandwidthIn"))
            {
                return string.Empty;
            }

            var foreGroundDownload = PayloadXsdHelper.DeleteNodeSerializer(string.Format(LocUriFormat, $"{DeliveryOptimization}/DOSetHoursToLimitForegroundDownloadBandwidth"), GetTransactionIdentifier());

            var backGroundDownload = PayloadXsdHelper.DeleteNodeSerializer(string.Format(LocUriFormat, $"{DeliveryOptimization}/DOSetHoursToLimitBackgroundDownloadBandwidth"), GetTransactionIdentifier());

            return foreGroundDownload + backGroundDownload;
        }

        /// <summary>
        /// Every Replace goes through here, so each node gets its own transaction identifier; no
        /// call in this class passes isEncodingRequired, so it stays false.
        /// </summary>
        private string GetCmdNode(object data, string locUri, MetaDataTypeEnum type, bool isEncodingRequired = false)
        {
            return ProfileBaseCommandProcessor.ReplaceNodeSerializer(data, locUri, type, isEncodingRequired,
                GetTransactionIdentifier());
        }

        /// <summary>
        /// Rebuilds the two setting dictionaries for one profile entry. Each section's flag decides
        /// which CspMappings keys are added with their full LocUri. Afterwards, every key the
        /// device's model family does not support is removed.
        /// </summary>
        private void FilterPayloadSettings(Dictionary<string, string> profileContext, DeviceContext deviceContext)
        {
            // Clearing is needed because the dictionaries are instance fields reused for every
            // entry and every call; without it, keys would pile up and the Add calls below would
            // throw ArgumentException on repeated keys.
            payloadSettings.Clear();
            defaultPayloadSettings.Clear();

            // Missing flags are null, and null matches neither "True" nor "False". An absent
            // section flag therefore leaves that section out, and an absent WindowsUpdateSource
            // behaves like any value other than "false".
            profileContext.TryGetValue("WindowsUpdateSource", out var isWindowsUpdateSourceWU);
            profileContext.TryGetValue("EnableDeviceBehavior", out var isDeviceBehaviorConfigured);
            profileContext.TryGetValue("EnableDeviceScheduling", out var isDeviceSchedulingConfigured);
            profileContext.TryGetValue("EnableUpdateBehavior", out var isUpdateBehaviorConfigured);
            profileContext.TryGetValue("EnableDeliveryOptimization", out var deliveryOptimizationEnabled);
           
            profileContext.TryGetValue("EnableOsVersion", out var isOsVersionConfigured);
            profileContext.TryGetValue("EnableDefinition", out var isDefinitionConfigured);
            // Dictionary.Add throws on a key that is already present, so across all sections each
            // key may be added by only one branch.
            if (string.Equals(deliveryOptimizationEnabled, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                FilterDeliveryOptimizationSettings(profileContext);
            }

            FilterDeviceBehaviorSettings(isWindowsUpdateSourceWU, isDeviceBehaviorConfigured);
            
            // The OS version section adds TargetProductVersion, which is sent to
            // Update/ProductVersion, and TargetReleaseVersion; both keys are String-typed and
            // delete-supported.
            if (String.Equals(isOsVersionConfigured, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                payloadSettings.Add("TargetProductVersion", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "TargetProductVersion").Value.LocUri));
                payloadSettings.Add("TargetReleaseVersion", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "TargetReleaseVersion").Value.LocUri));
            }
            FilterUpdateBehaviorSettings(isWindowsUpdateSourceWU, isUpdateBehaviorConfigured);

            FilterDeviceSchedulingSettings(profileContext, isDeviceSchedulingConfigured);

            // Runs for every entry, so BranchReadinessLevel and ManagePreviewBuilds are always
            // selected before version pruning.
            FilterDefinitionSettings(isWindowsUpdateSourceWU);

            // The keys are copied with ToList because removing from a Dictionary while enumerating
            // its key collection throws InvalidOperationException.
            foreach (var settingsName in payloadSettings.Keys.ToList())
            {
                if (!IsSettingSupportedForTheDevice(deviceContext.ModelFamily, settingsName))
                {
                    payloadSettings.Remove(settingsName);
                }
            }

            // Applies the same version pruning to the default group.
            foreach (var settingsName in defaultPayloadSettings.Keys.ToList())
            {
                if (!IsSettingSupportedForTheDevice(deviceContext.ModelFamily, settingsName))
                {
                    defaultPayloadSettings.Remove(settingsName);
                }
            }

        }

        /// <summary>
        /// Selects delivery-optimization keys. The HTTP delays, download mode and cache keys are
        /// always added; the other keys depend on the entry's networking, storage, caching source,
        /// cache host source and download mode values.
        /// </summary>
        private void FilterDeliveryOptimizationSettings(Dictionary<string, string> profileContext)
        {
            profileContext.TryGetValue("DOHttpSource", out var httpDownloadSource);
            profileContext.TryGetValue("EnableDeliveryOptimizationNetworking", out var isDoNetworkingConfigured);
            profileContext.TryGetValue("DeliveryOptimizationStorage", out var deliveryOptimizationStorage);
            profileContext.TryGetValue("DOCachingSource", out var doStorageConfigureSource);
            profileContext.TryGetValue("DOCacheHostSource", out var doCacheHostSource);

            // A key missing from CspMappings would give a null LocUri, which string.Format renders
            // as empty, leaving only the bare prefix.
            payloadSettings.Add("DODelayForegroundDownloadFromHttp", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DODelayForegroundDownloadFromHttp").Value.LocUri));
            payloadSettings.Add("DODelayBackgroundDownloadFromHttp", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DODelayBackgroundDownloadFromHttp").Value.LocUri));

            // Networking adds the foreground and background bandwidth caps, the minimum background
            // QoS and the monthly upload cap.
            if (string.Equals(isDoNetworkingConfigured, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                payloadSettings.Add("DOMaxBackgroundDownloadBandwidth", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOMaxBackgroundDownloadBandwidth").Value.LocUri));
                payloadSettings.Add("DOMaxForegroundDownloadBandwidth", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOMaxForegroundDownloadBandwidth").Value.LocUri));
                payloadSettings.Add("MinimumQosForBackgroundDownloads", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "MinimumQosForBackgroundDownloads").Value.LocUri));
                payloadSettings.Add("MonthlyUploadDataCap", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "MonthlyUploadDataCap").Value.LocUri));
            }
            // Storage adds the peer thresholds for disk size, RAM and battery percentage.
            if (string.Equals(deliveryOptimizationStorage, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {               
                payloadSettings.Add("DOMinDiskSizeAllowedToPeer", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOMinDiskSizeAllowedToPeer").Value.LocUri));
                payloadSettings.Add("DOMinRAMAllowedToPeer", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOMinRAMAllowedToPeer").Value.LocUri));
                payloadSettings.Add("DOMinBatteryPercentageAllowedToUpload", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOMinBatteryPercentageAllowedToUpload").Value.LocUri));
            }
            // The cache-server fallback keys require DOCachingSource to be exactly "True",
            // compared case-sensitively.
            if (string.Equals(doStorageConfigureSource, HOSTED_MODE))
            {
                payloadSettings.Add("DODelayCacheServerFallbackForeground", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DODelayCacheServerFallbackForeground").Value.LocUri));
                payloadSettings.Add("DODelayCacheServerFallbackBackground", string.Format(LocUriFormat,
                    CspMappings.FirstOrDefault(x => x.Key == "DODelayCacheServerFallbackBackground").Value.LocUri));

                // The cache host source decides which host keys go out: "0" adds only DOCacheHost,
                // "2" adds only DOCacheHostSource, and any other value, including a missing one,
                // adds both.
                if (!string.Equals(doCacheHostSource, CACHE_HOST_URL))
                {
                    payloadSettings.Add("DOCacheHostSource", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key ==
                        "DOCacheHostSource").Value.LocUri));
                }

                if (!string.Equals(doCacheHostSource, DHCP_OPTION_ID_FORCE))
                {
                    payloadSettings.Add("DOCacheHost", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOCacheHost").Value.LocUri));
                }

            }
            // The DODownloadMode key is selected whatever its value; the value only decides which
            // extra peer keys are added.
            profileContext.TryGetValue("DODownloadMode", out var downloadModeConfigured);
            payloadSettings.Add("DODownloadMode", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DODownloadMode").Value.LocUri));            
            
            // The two branches are exclusive, so DORestrictPeerSelectionBy is added at most once
            // and Add does not throw.
            if (string.Equals(downloadModeConfigured, DOWNLOAD_MODE_PRIVATE_GROUP))
            {
                payloadSettings.Add("DOGroupId", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOGroupId").Value.LocUri));
                payloadSettings.Add("DOGroupIdSource", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOGroupIdSource").Value.LocUri));
                payloadSettings.Add("DORestrictPeerSelectionBy", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DORestrictPeerSelectionBy").Value.LocUri));
            }

            else if (string.Equals(downloadModeConfigured, DOWNLOAD_MODE_LAN))
            {
                payloadSettings.Add("DORestrictPeerSelectionBy", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DORestrictPeerSelectionBy").Value.LocUri));
            }

            // These cache keys are selected whenever delivery optimization is on; version pruning
            // may drop some of them later.
            payloadSettings.Add("DOModifyCacheDrive", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOModifyCacheDrive").Value.LocUri));
            payloadSettings.Add("DOMaxCacheAge", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOMaxCacheAge").Value.LocUri));
            payloadSettings.Add("DOAbsoluteMaxCacheSize", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOAbsoluteMaxCacheSize").Value.LocUri));
            payloadSettings.Add("WUDOAllowVpnPeerCaching", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "WUDOAllowVpnPeerCaching").Value.LocUri));
            payloadSettings.Add("DOMinFileSizeToCache", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DOMinFileSizeToCache").Value.LocUri));
        }

        /// <summary>
        /// Always selects BranchReadinessLevel and ManagePreviewBuilds. A WindowsUpdateSource of
        /// "false" also selects the update service URL, the proxy behaviour for detection and
        /// telemetry.
        /// </summary>
        private void FilterDefinitionSettings(string isWindowsUpdateSourceWU)
        {            
            payloadSettings.Add("BranchReadinessLevel", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "BranchReadinessLevel").Value.LocUri));
            payloadSettings.Add("ManagePreviewBuilds", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ManagePreviewBuilds").Value.LocUri));

            if (string.Equals(isWindowsUpdateSourceWU, bool.FalseString, StringComparison.OrdinalIgnoreCase))
            {
                payloadSettings.Add("UpdateServiceUrl", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "UpdateServiceUrl").Value.LocUri));
                payloadSettings.Add("SetProxyBehaviorForUpdateDetection", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "SetProxyBehaviorForUpdateDetection").Value.LocUri));
                payloadSettings.Add("AllowTelemetry", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "AllowTelemetry").Value.LocUri));
            }
        }

        /// <summary>
        /// Update-behavior keys are added only when that flag is "true"; the dual-scan,
        /// update-service and signing keys also need WindowsUpdateSource to be "false".
        /// </summary>
        private void FilterUpdateBehaviorSettings(string isWindowsUpdateSourceWU, string isUpdateBehaviorConfigured)
        {
            if (string.Equals(isUpdateBehaviorConfigured, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                payloadSettings.Add("AllowMUUpdateService", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "AllowMUUpdateService").Value.LocUri));
                payloadSettings.Add("ConfigureFeatureUpdateUninstallPeriod", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ConfigureFeatureUpdateUninstallPeriod").Value.LocUri));
                payloadSettings.Add("DeferFeatureUpdatesPeriodInDays", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DeferFeatureUpdatesPeriodInDays").Value.LocUri));
                payloadSettings.Add("DeferQualityUpdatesPeriodInDays", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DeferQualityUpdatesPeriodInDays").Value.LocUri));
                payloadSettings.Add("ExcludeWUDriversInQualityUpdate", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ExcludeWUDriversInQualityUpdate").Value.LocUri));
                payloadSettings.Add("DisableWUfBSafeguards", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DisableWUfBSafeguards").Value.LocUri));
                payloadSettings.Add("AllowOOBEUpdates", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "AllowOOBEUpdates").Value.LocUri));

                if (string.Equals(isWindowsUpdateSourceWU, bool.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    payloadSettings.Add("DisableDualScan", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DisableDualScan").Value.LocUri));
                    payloadSettings.Add("AllowUpdateService", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "AllowUpdateService").Value.LocUri));
                    payloadSettings.Add("AllowNonMicrosoftSignedUpdate", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "AllowNonMicrosoftSignedUpdate").Value.LocUri));
                }
            }
        }

        /// <summary>
        /// Once scheduling is on, AllowAutoUpdate and ConfigureDeadlineNoAutoReboot are always
        /// selected, and the other keys depend on their values. For example, AllowAutoUpdate "3"
        /// with IntelligentActiveHours "true" selects the day, week and time keys plus the two
        /// active-hours keys, while "6" selects neither group.
        /// </summary>
        private void FilterDeviceSchedulingSettings(Dictionary<string,string> profileContext, string isDeviceSchedulingConfigured)
        {
            if (string.Equals(isDeviceSchedulingConfigured, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                profileContext.TryGetValue("AllowAutoUpdate", out var allowAutoUpdateValue);
                profileContext.TryGetValue("ConfigureDeadlineNoAutoReboot", out var configureDeadlineNoAutoReboot);
                profileContext.TryGetValue("IntelligentActiveHours", out var isIntelligentActiveHoursEnabled);

                payloadSettings.Add("AllowAutoUpdate", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "AllowAutoUpdate").Value.LocUri));

                // The schedule day, week and time keys are added only for the two
                // install-and-restart values.
                if (String.Equals(allowAutoUpdateValue, AUTO_INSTALL_UPDATE_RESTART_SPECIFIED_TIME) ||
                    String.Equals(allowAutoUpdateValue, AUTO_INSTALL_UPDATE_RESTART_WITHOUT_ENDUSER_CONTROL))
                {
                    payloadSettings.Add("ScheduleInstallDay", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ScheduleInstallDay").Value.LocUri));
                    payloadSettings.Add("ScheduledInstallEveryWeek",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ScheduledInstallEveryWeek").Value.LocUri));
                    payloadSettings.Add("ScheduledInstallFirstWeek",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ScheduledInstallFirstWeek").Value.LocUri));
                    payloadSettings.Add("ScheduledInstallSecondWeek",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ScheduledInstallSecondWeek").Value.LocUri));
                    payloadSettings.Add("ScheduledInstallThirdWeek",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ScheduledInstallThirdWeek").Value.LocUri));
                    payloadSettings.Add("ScheduledInstallFourthWeek",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ScheduledInstallFourthWeek").Value.LocUri));
                    payloadSettings.Add("ScheduledInstallTime", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ScheduledInstallTime").Value.LocUri));
                }

                // Active hours need the intelligent-active-hours flag to be true and
                // AllowAutoUpdate to differ from the optimal-time value; a missing AllowAutoUpdate
                // counts as different.
                if (string.Equals(isIntelligentActiveHoursEnabled, bool.TrueString, StringComparison.OrdinalIgnoreCase) &&  !string.Equals(allowAutoUpdateValue, AUTO_INSTALL_UPDATE_OPTIMAL_TIME))
                {
                    payloadSettings.Add("ActiveHoursStart", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ActiveHoursStart").Value.LocUri));
                    payloadSettings.Add("ActiveHoursMaxRange",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ActiveHoursMaxRange").Value.LocUri));
                }

                payloadSettings.Add("ConfigureDeadlineNoAutoReboot", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ConfigureDeadlineNoAutoReboot").Value.LocUri));

                // The grace period and the two deadline keys follow only when
                // ConfigureDeadlineNoAutoReboot is "true" in any case.
                if (string.Equals(configureDeadlineNoAutoReboot, bool.TrueString, StringComparison.OrdinalIgnoreCase))
                {
                    payloadSettings.Add("ConfigureDeadlineGracePeriod",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ConfigureDeadlineGracePeriod").Value.LocUri));
                    payloadSettings.Add("ConfigureDeadlineForFeatureUpdates",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ConfigureDeadlineForFeatureUpdates").Value.LocUri));
                    payloadSettings.Add("ConfigureDeadlineForQualityUpdates",
                        string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "ConfigureDeadlineForQualityUpdates").Value.LocUri));
                }               
            }
        }

        /// <summary>
        /// When the flag is "true", adds the metered-network and download-limit keys, plus
        /// DetectionFrequency when WindowsUpdateSource is "false".
        /// </summary>
        private void FilterDeviceBehaviorSettings(string isWindowsUpdateSourceWU, string isDeviceBehaviorConfigured)
        {
            if (string.Equals(isDeviceBehaviorConfigured, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(isWindowsUpdateSourceWU, bool.FalseString, StringComparison.OrdinalIgnoreCase))
                {
                    payloadSettings.Add("DetectionFrequency", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "DetectionFrequency").Value.LocUri));
                }

                payloadSettings.Add("AllowAutoWindowsUpdateDownloadOverMeteredNetwork", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "AllowAutoWindowsUpdateDownloadOverMeteredNetwork").Value.LocUri));
                payloadSettings.Add("IgnoreMOAppDownloadLimit", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "IgnoreMOAppDownloadLimit").Value.LocUri));
                payloadSettings.Add("IgnoreMOUpdateDownloadLimit", string.Format(LocUriFormat, CspMappings.FirstOrDefault(x => x.Key == "IgnoreMOUpdateDownloadLimit").Value.LocUri));
            }
        }

        /// <summary>
        /// Returns false as soon as any gate matches; the checks are independent, so their order
        /// does not change the result. For example, PauseFeatureUpdatesStartTimeString sits in both
        /// the RS1 and RS2 lists, so an RS1 device drops it through the RS2 check. A key that
        /// appears in no list is always supported.
        /// </summary>
        private bool IsSettingSupportedForTheDevice(ModelFamily modelFamily, string nodeKey)
        {

            if (modelFamily < ModelFamily.H2 && UnsupportedBelow20H1.Contains(nodeKey))
            {
                return false;
            }

            if (modelFamily < ModelFamily.RS5 && UnsupportedBelowRs5.Contains(nodeKey))
            {
                return false;
            }

            if (modelFamily < ModelFamily.RS4 && UnsupportedBelowRs4.Contains(nodeKey))
            {
                return false;
            }
            if (modelFamily < ModelFamily.RS3 && UnsupportedBelowRs3.Contains(nodeKey))
            {
                return false;
            }
            if (modelFamily < ModelFamily.RS2 && UnsupportedBelowRs2.Contains(nodeKey))
            {
                return false;
            }

            if (modelFamily < ModelFamily.RS1 && UnsupportedBelowRs1.Contains(nodeKey))
            {
                return false;
            }

            if (modelFamily < ModelFamily.TH2 && UnsupportedBelowTh2.Contains(nodeKey))
            {
                return false;
            }
            // The two pause flag keys are kept only for families below RS5.
            if (modelFamily >= ModelFamily.RS5 && UnsupportedInRs5AndAbove.Contains(nodeKey))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds each node's transaction identifier: a prefix "P" and a provider value "7" give
        /// "P.7", and an empty prefix returns the provider value alone.
        /// </summary>
        private string GetTransactionIdentifier()
        {
            if (!string.IsNullOrEmpty(commandPattern))
            {
                return $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
            }

            return transactionProvider.GetTransactionIdentifier;
        }

        /// <summary>
        /// A value-type pair of relative LocUri and default text; because it is a struct, a
        /// FirstOrDefault miss on CspMappings yields an instance whose two properties are null
        /// rather than a null reference.
        /// </summary>
        private struct LocUriDefaultValueMap
        {
            public string LocUri { get; set; }
            public string DefaultValue { get; set; }
        }
    }
}
