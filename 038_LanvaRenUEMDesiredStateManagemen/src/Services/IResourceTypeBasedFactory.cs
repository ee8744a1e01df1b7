/*
 * Returns the TService implementation to use for a given ResourceType.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services
{
    /// <summary>
    /// Because TService is declared out, a factory of a derived service type can be used where a
    /// base-typed factory is expected.
    /// </summary>
    public interface IResourceTypeBasedFactory<out TService>
    {
        TService GetInstance(ResourceType resourceType);
    }
}
