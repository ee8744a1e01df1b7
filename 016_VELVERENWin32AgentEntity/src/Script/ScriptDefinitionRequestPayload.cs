/*
 * Request body that names one script by guid and carries an access token.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using Newtonsoft.Json;
    using System;

    public class ScriptDefinitionRequestPayload
    {
        [JsonProperty("script_uuid")]
        public Guid ScriptUuid { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
