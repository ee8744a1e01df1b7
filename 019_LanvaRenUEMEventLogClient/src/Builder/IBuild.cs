/*
 * Single-method interface that ends a fluent chain by returning the built value.
 */
namespace LanvaRen.UEM.EventLog.Client.Builder
{
    public interface IBuild<T>
    {
        T Build();
    }
}
