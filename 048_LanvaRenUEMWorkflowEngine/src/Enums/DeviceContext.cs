/*
 * Device-only or device-and-user context; Unkown is 0, the unset value.
 */
namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    public enum DeviceContext
    {
        Unkown,
        DeviceOnly,
        DeviceAndUser
    }
}
