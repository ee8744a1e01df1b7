#region

using System;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Events
{
    /// <summary>
    /// Adding this interface is required for implementing an entity with <see cref="IFullStateCapturable{TEntity, TPayload}"/> in a tenant context.
    /// </summary>
    public interface IHasOrganizationGroupUuid
    {
        Guid OrganizationGroupUuid { get; }
    }
}
