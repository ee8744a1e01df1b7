namespace LanvaRen.UEM.SchemaRegistry.Events
{
    /// <summary>
    /// Redeclares UniqueKeys with a setter, hiding the getter-only member of INonTenantEntityRef,
    /// and adds the payload method.
    /// </summary>
    public interface INonTenantUpdatable<TEntity, out TPayload> : INonTenantEntityRef<TEntity>
        where TEntity : INonTenantUpdatable<TEntity, TPayload>, IEntity
    {
        new object UniqueKeys { get; set; }

        TPayload GetEventPayload(long sequenceNumber);
    }
}
