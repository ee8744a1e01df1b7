namespace LanvaRen.UEM.SchemaRegistry.Events
{
    /// <summary>
    /// Redeclares UniqueKeys as settable, hiding the IEntityRef getter; unlike its peers, TEntity
    /// need not implement IEntity.
    /// </summary>
    public interface IUpdatable<TEntity, out TPayload> : IEntityRef<TEntity>
        where TEntity : IUpdatable<TEntity, TPayload>
    {
        new object UniqueKeys { get; set; }

        TPayload GetEventPayload(long sequenceNumber);
    }
}
