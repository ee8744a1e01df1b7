/*
 * Extension methods that add the braces around GUID text, remove them, or URL-encode them as %7B
 * and %7D.
 */
using System;

namespace LanvaRen.UEM.SyncML.Generator.Util
{
    public static class StringUtil
    {
        /// <summary>
        /// Braces are added unless the text both starts with { and ends with }, so "{abc" becomes
        /// "{{abc}".
        /// </summary>
        public static string SurroundWithBraces(this string identifier) =>
            !identifier.StartsWith("{", StringComparison.InvariantCultureIgnoreCase)
            || !identifier.EndsWith("}", StringComparison.InvariantCultureIgnoreCase)
            ? $"{ "{" }{ identifier }{ "}" }" : identifier;

        public static string RemoveBraces(this string identifier) =>
            identifier.Replace("{", string.Empty)
            .Replace("}", string.Empty);

        public static string EscapeBraces(this string identifier) =>
            identifier.Replace("{", "%7B")
            .Replace("}", "%7D");
    }
}
