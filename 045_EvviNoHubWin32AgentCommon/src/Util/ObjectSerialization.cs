using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Common.Util
{
    /// <summary>
    /// Serializes objects to the JSON text sent on the agent's pipes.
    /// </summary>
    public static class ObjectSerialization
    {
        // Non-ASCII characters are written as \u escapes, so the text keeps its meaning when the
        // pipe code sends it as ASCII bytes.
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii,
        };

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }
    }
}
