using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface IEntitledResourceFilter
    {
        /// <summary>
        /// Filters the Android application uuids from the provided entitlements.
        /// </summary>
        /// <param name="existingEntilements">The existing entitlements from which the Android application uuids need to be filtered.</param>
        /// <returns>
        /// A list of filtered Android application uuids.
        /// </returns>
        IEnumerable<Entitlement> FilterEntitlements(IEnumerable<Entitlement> existingEntilements);
    }
}
