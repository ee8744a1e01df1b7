/*
 * Non-tenant counterpart of IDeletable, built on INonTenantEntityRef, which exposes only unique
 * keys.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface INonTenantDeletable<TEntity, out TPayload> : INonTenantEntityRef<TEntity>
        where TEntity : INonTenantDeletable<TEntity, TPayload>, IEntity
    {
        TPayload GetEventPayload(long sequenceNumber);
    }
}
