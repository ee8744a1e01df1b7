/*
 * Declares asynchronous getting and setting of a single stored HMAC string.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.Console.Security;

public interface IConsoleTokenVault
{
    Task<string> GetHmacAsync();

    Task SetHmacAsync(string hmac);
}
