using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface IEntitledResourceFilterFactory
    {
        /// <summary>
        /// Returns the instance of <see cref="IEntitledResourceFilter"/> to filter the existing versions and entitlements for a specific resource type.
        /// </summary>
        IEntitledResourceFilter GetInstance(ResourceType resourceType);
    }
}
