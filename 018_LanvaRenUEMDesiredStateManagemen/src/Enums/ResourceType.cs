/*
 * Lists the kinds of resource that actions and overrides refer to.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums
{
    public enum ResourceType
    {
        /// <summary>
        /// UNKNOWN comes first, so it is 0 and the default for an unset field.
        /// </summary>
        UNKNOWN,
        APPS,
        WORKFLOWS,
        PROFILES,
        TIME_WINDOW,
        SCRIPTS,
        SENSORS,
        PROVISIONING_PRODUCT,
        UPDATE_POLICY,
        BOOKS,
        DOMAIN_JOIN_CONFIG,
        COMPLIANCE_POLICY,
        TARGETED_SYSTEM_UPDATE
    }
}
