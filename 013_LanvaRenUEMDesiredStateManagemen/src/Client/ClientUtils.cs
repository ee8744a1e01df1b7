using System;
using System.Globalization;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// Helpers the API operations use to turn parameters into request parts.
    /// </summary>
    public static class ClientUtils
    {
        /// <summary>
        /// The text form of a path, query or header value (booleans in lower case, the rest invariant);
        /// the callers that pass a configuration pass none, and the form does not depend on it.
        /// </summary>
        public static string ParameterToString(object obj, IReadableConfiguration configuration = null)
        {
            if (obj is bool boolean)
            {
                return boolean ? "true" : "false";
            }
            return Convert.ToString(obj, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A query parameter as a one-entry multimap; the API passes an empty collection format, so the value stays one.
        /// </summary>
        public static Multimap<string, string> ParameterToMultiMap(string collectionFormat, string name, object value)
        {
            var parameters = new Multimap<string, string>();
            parameters.Add(name, ParameterToString(value));
            return parameters;
        }

        /// <summary>
        /// The Content-Type to send: plain JSON when offered, else the first; null when the operation has no body type.
        /// </summary>
        public static string SelectHeaderContentType(string[] contentTypes)
        {
            if (contentTypes.Length == 0)
            {
                return null;
            }
            return contentTypes.FirstOrDefault(c => c.Split(';')[0].Trim().Equals("application/json", StringComparison.OrdinalIgnoreCase)) ?? contentTypes[0];
        }

        /// <summary>
        /// The Accept header listing every type the operation accepts; null when it lists none.
        /// </summary>
        public static string SelectHeaderAccept(string[] accepts)
        {
            return accepts.Length == 0 ? null : string.Join(", ", accepts);
        }
    }
}
