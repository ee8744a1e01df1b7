/*
 * Contract for aligning the BITS proxy; it returns true when the proxy was set.
 */
using System.Threading.Tasks;

namespace EvviNo.WUA.DorriVel.BitsAdminProxy
{
    public interface IConfigureBitsProxy
    {
        Task<bool> ConfigureBitsProxyAsync();
    }
}
