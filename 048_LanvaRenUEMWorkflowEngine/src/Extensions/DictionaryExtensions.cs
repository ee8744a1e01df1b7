using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaRen.UEM.WorkflowEngine.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Serializes the entries as one JSON object.
        /// </summary>
        public static string ToJson(this IDictionary<string, string> dictionary)
        {
            return JsonConvert.SerializeObject(dictionary);
        }
    }
}
