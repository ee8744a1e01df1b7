/*
 * Resource kinds numbered 1 to 10. BOOK is 9 and OSUPDATE 10, the reverse of Entity.ResourceType.
 */
#pragma warning disable CS1591
namespace LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride
{
    public enum ResourceType
    {
        APPLICATION = 1,
        WORKFLOW,
        PROFILE,
        TIME_WINDOW,
        SCRIPT,
        SENSOR,
        PROVISIONING_PRODUCT,
        UPDATE_POLICY,
        BOOK,
        OSUPDATE
    }
}
