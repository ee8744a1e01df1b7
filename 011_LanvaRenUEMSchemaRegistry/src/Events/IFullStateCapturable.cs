/*
 * Tenant entity reference that returns an event payload for a given sequence number, like its
 * peers.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface IFullStateCapturable<TEntity, out TPayload> : IEntityRef<TEntity>
        where TEntity : IFullStateCapturable<TEntity, TPayload>, IEntity
    {
        TPayload GetEventPayload(long sequenceNumber);
    }
}
