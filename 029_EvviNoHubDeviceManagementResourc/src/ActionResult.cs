/*
 * Abstract base for action results; only derived classes can construct it.
 */
namespace EvviNo.Hub.DeviceManagementResources
{
    public abstract class ActionResult
    {
        protected ActionResult()
        {
        }
    }
}
