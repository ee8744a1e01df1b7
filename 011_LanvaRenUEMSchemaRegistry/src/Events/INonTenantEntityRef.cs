/*
 * Holds only the untyped unique-key object, with no tenant or customer UUIDs.
 */
namespace LanvaRen.UEM.SchemaRegistry.Events
{
    public interface INonTenantEntityRef<TEntity> where TEntity : INonTenantEntityRef<TEntity>, IEntity
    {
        object UniqueKeys { get; }
    }
}
