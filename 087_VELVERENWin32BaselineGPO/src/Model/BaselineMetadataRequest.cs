/*
 * JSON request body asking for metadata on several baselines, listed by UUID, together with an
 * access token.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class BaselineMetadataRequest
    {
        [JsonProperty("baseline_uuids")]
        public List<Guid> BaselineUuids { get; set; }

        [JsonProperty("access_token")] public string AccessToken { get; set; }
    }
}
