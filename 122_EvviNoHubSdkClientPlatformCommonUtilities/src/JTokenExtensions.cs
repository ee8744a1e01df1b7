using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// Reading values of the settings the hosting program hands over (<see cref="Utils.Context"/>).
    /// </summary>
    public static class JTokenExtensions
    {
        /// <summary>
        /// The token's value as T; the default of T when the token is missing, null or not a T.
        /// </summary>
        public static T ValueOrDefault<T>(this JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return default(T);
            try
            {
                return token.ToObject<T>();
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is JsonException)
            {
                return default(T);
            }
        }
    }
}
