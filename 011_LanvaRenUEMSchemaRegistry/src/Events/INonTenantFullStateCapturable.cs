/*
 * Non-tenant counterpart of IFullStateCapturable; it returns an event payload for a given sequence
 * number and exposes only unique keys.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface INonTenantFullStateCapturable<TEntity, out TPayload> : INonTenantEntityRef<TEntity>
        where TEntity : INonTenantFullStateCapturable<TEntity, TPayload>, IEntity
    {
        TPayload GetEventPayload(long sequenceNumber);
    }
}
