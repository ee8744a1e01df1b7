/*
 * HMAC recovery with two overloads, one of which takes a wait in seconds.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Hmac
{
    public interface IHmacAutoRecoveryHandler
    {
        Task<bool> HmacAutoRecoveryAsync();
        Task<bool> HmacAutoRecoveryAsync(int waitToRecoverHmacInSeconds);
    }
}
