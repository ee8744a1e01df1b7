/*
 * Same shape as ICreatable: a tenant entity reference that returns a payload per sequence number.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface IDeletable<TEntity, out TPayload> : IEntityRef<TEntity>
        where TEntity : IDeletable<TEntity, TPayload>, IEntity
    {
        TPayload GetEventPayload(long sequenceNumber);
    }
}
