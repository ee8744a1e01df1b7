/*
 * Declares asynchronous key-based storage and retrieval of security instrument string values.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.Console.Security;

public interface ISecurityInstrumentsTokenVault
{
    Task<string> GetSecurityInstrumentsAsync(string key);

    Task SetSecurityInstrumentsAsync(string key, string value);
}
