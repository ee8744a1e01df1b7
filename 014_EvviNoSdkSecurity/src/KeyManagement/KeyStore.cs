/*
 * Holds one IV string and a thread-safe, string-to-string dictionary that starts empty.
 */
using System.Collections.Concurrent;

namespace EvviNo.Sdk.Security.KeyManagement;

internal class KeyStore
{
    #region Properties
    public string IV { get; set; }
    public ConcurrentDictionary<string, string> Keys { get; set; } = new ConcurrentDictionary<string, string>();
    #endregion
}
