/*
 * Shared options that read property names case-insensitively and omit null-valued properties when
 * writing, keeping the default property naming.
 */
using System.Text.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class OverrideSyncJsonSerializerOptions
    {
        public static readonly JsonSerializerOptions Default = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };
    }
}
