/*
 * Declares setting status and reason on a device's resource actions according to the supplied
 * overrides, returning the resulting list.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    public interface INoOpOverrideProcessor
    {
        List<ResourceAction> PopulateActionStatusAndReasonBasedOnNoOp(
            List<ResourceAction> resourceActionsForDevice,
            IEnumerable<OverrideModel> overrides);
    }
}
