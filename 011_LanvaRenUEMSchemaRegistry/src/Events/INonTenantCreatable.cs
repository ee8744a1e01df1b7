/*
 * Non-tenant counterpart of ICreatable, built on INonTenantEntityRef instead of IEntityRef, with
 * no tenant or customer UUIDs.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface INonTenantCreatable<TEntity, out TPayload> : INonTenantEntityRef<TEntity>
        where TEntity : INonTenantCreatable<TEntity, TPayload>, IEntity
    {
        TPayload GetEventPayload(long sequenceNumber);
    }
}
