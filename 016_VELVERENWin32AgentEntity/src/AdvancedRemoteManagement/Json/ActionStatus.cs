/*
 * Action names for JSON messages, and the reply that carries a numeric status under the "status"
 * key.
 */
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json
{
    /// <summary>
    /// The fields are static readonly rather than const, so they can't serve as switch case labels.
    /// </summary>
    public static class Actions
    {
        public static readonly string Status = "status";
        public static readonly string Register = "register";
        public static readonly string Connect = "connect";
        public static readonly string Unregister = "unregister";
        public static readonly string RegistrationDetails = "enrollmentinfo";
    }
    public class ActionStatus
    {
        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
