/*
 * String key/value lookup for execution properties, offering try-get, existence check, direct get
 * and a full read-only view.
 */
using System.Collections.Generic;

namespace Intel.Ccs.Client.Abstractions
{
  public interface IModuleExecutionProperties
  {
    bool TryGetValue(string key, out string value);
    bool ContainsKey(string key);
    string GetValue(string key);
    IReadOnlyDictionary<string, string> GetAll();
  }
}
