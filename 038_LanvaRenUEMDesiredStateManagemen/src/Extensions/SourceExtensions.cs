/*
 * Compares two Source values to detect an in-place update, and serializes Source lists with
 * Newtonsoft.Json, leaving out null-valued properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class SourceExtensions
    {
        static JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        public static bool IsBeingUpdatedBy(this Source source, Source sourceToBeUpdated)
        {
            // True when Type and SourceInfo.Identifier match ignoring case but Name or Tag
            // differs. Nulls compare equal to nulls, so identical sources, or two null ones, give
            // false.
            return string.Equals(source?.Type, sourceToBeUpdated?.Type, System.StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(source?.SourceInfo?.Identifier, sourceToBeUpdated?.SourceInfo?.Identifier, System.StringComparison.OrdinalIgnoreCase) &&
                   (!string.Equals(source?.SourceInfo?.Name, sourceToBeUpdated?.SourceInfo?.Name, System.StringComparison.OrdinalIgnoreCase) ||
                   !string.Equals(source?.SourceInfo?.Tag, sourceToBeUpdated?.SourceInfo?.Tag, System.StringComparison.OrdinalIgnoreCase));
        }

        public static string ToJson(this IEnumerable<Source> source)
        {
            return JsonConvert.SerializeObject(source, _jsonSerializerSettings);
        }
    }
}
