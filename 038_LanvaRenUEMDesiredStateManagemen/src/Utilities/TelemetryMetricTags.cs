/*
 * Collects string constants used as tag names when recording telemetry metrics, loosely grouped
 * into override operations, migration and device check-in. Changing a string value changes the tag
 * that is emitted, while renaming a constant does not.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Utilities;
public static class TelemetryMetricTags
{
    //  tags
    public const string OverrideOperationTagName = "operation";

    public const string DeviceCountTagName = "device-count";

    public const string DeviceTypeTagName = "device-type";

    public const string ResourceTypesTagName = "resource-types";

    public const string ActionCategoriesTagName = "action-categories";

    public const string ActionStatusTagName = "action-status";


    /// <summary>
    /// Both values carry a "cp-" prefix, which sets them apart from the override and check-in tags.
    /// </summary>
    public const string DsmCpMigrationFailedTagName = "cp-migration-failed";

    public const string GlobalOverrideCount = "cp-global-overrides-count";

    //Device Checkin
    public const string AdminActionCount = "admin-action-count";

    public const string AdminActionSource = "admin-action-source";

    public const string IncludeEntitledResourcesTagName = "include-entitled-resources-tag-name";

    public const string IsOfflineCheckinTagName = "is-offline-checkin-tagName";

    public const string IncludeDesiredResourcesListTagName = "include-desired-resources-list-tag-name";

    public const string IsSimulatedCheckinTagName = "is-simulated-checkin-tag-name";

    public const string IsInitialOfflineCheckinTagName = "is-initial-offline-checkin-tag-name";

    public const string ForceSyncTagName = "force-sync-tag-name";

    public const string IsUIRequest = "is-ui-request";
}
