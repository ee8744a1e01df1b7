/*
 * Tenant UUID, optional customer UUID and an untyped unique-key object for TEntity; both UUIDs are
 * settable.
 */
using System;

namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface IEntityRef<TEntity> where TEntity : IEntityRef<TEntity>
    {
        Guid TenantUuid { get; set; }

        object UniqueKeys { get; }

        Guid? CustomerUuid { get; set; }
    }
}
