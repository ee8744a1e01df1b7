/*
 * Self-referencing entity contract that returns an event payload for a given sequence number.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface ICreatable<TEntity, out TPayload> : IEntityRef<TEntity>
        where TEntity : ICreatable<TEntity, TPayload>, IEntity
    {
        TPayload GetEventPayload(long sequenceNumber);
    }
}
