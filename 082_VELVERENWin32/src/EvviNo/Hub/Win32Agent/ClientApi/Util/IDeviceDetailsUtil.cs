/*
 * Declares an asynchronous lookup that yields an HMAC key as a string.
 */
namespace EvviNo.Hub.Win32Agent.ClientApi.Util
{
    using System.Threading.Tasks;

    public interface IDeviceDetailsUtil
    {
        Task<string> GetHmacKeyAsync();
    }
}
