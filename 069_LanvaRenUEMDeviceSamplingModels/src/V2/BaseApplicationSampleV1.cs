/*
 * Base for application records, holding only the identifier, which both serializers leave out when
 * it is null. ApplicationEntry extends this class, and its validator requires the identifier.
 */
using FluentValidation;
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;
namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class BaseApplicationSampleV1
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Identifier { get; set; }
    }
}
