/*
 * Data model of one cellular subscription, covering carrier, network codes, identifiers, and
 * roaming and preference flags, with serialization settings and no behaviour. Newtonsoft skips
 * every null member through ItemNullValueHandling. System.Text.Json omits only the members marked
 * WhenWritingNull, unless its options say otherwise. Several numeric and flag properties are read
 * and written through NumberConverter or BooleanConverter from LanvaRen.UEM.Extensions.Json.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    [Serializable]
    public class ServiceSubscription
    {
        public string CardID { get; set; }
        public string CarrierSettingsVersion { get; set; }
        public string CurrentCarrier { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? CurrentMCC { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? CurrentMNC { get; set; }

        public string Imei { get; set; }

        [JsonConverter(typeof(NumberConverter<bool?>))]
        public bool? IsDataPreferred { get; set; }

        [JsonConverter(typeof(NumberConverter<bool?>))]
        public bool? IsVoicePreferred { get; set; }

        public string Label { get; set; }
        public string LabelID { get; set; }

        public string Meid { get; set; }

        public string PhoneNumber { get; set; }
        public string Slot { get; set; }

        /// <summary>
        /// Unlike Imei, PhoneNumber and the other plain strings, Eid is left out of
        /// System.Text.Json output when null rather than written as null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Eid { get; set; }

        [JsonConverter(typeof(NumberConverter<bool?>))]
        public bool? IsRoaming { get; set; }

        public string SubscriberCarrierNetwork { get; set; }
        public string SubscriberID { get; set; }
        public string APN { get; set; }

        [JsonConverter(typeof(NumberConverter<bool?>))]
        public bool? VoiceRoamingEnabled { get; set; }

        [JsonConverter(typeof(NumberConverter<bool?>))]
        public bool? DataRoamingEnabled { get; set; }

        /// <summary>
        /// These three carry no converter, unlike CurrentMCC and CurrentMNC, so System.Text.Json
        /// applies its default number and boolean handling to them.
        /// </summary>
        public uint? HomeMCC { get; set; }
        public uint? HomeMNC { get; set; }
        public bool? PersonalHotspotEnabled { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string HomeCarrier { get; set; }

        /// <summary>
        /// This flag goes through BooleanConverter, whereas the other flags in this class go
        /// through NumberConverter.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsEnabled { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DateTime? ProvisionedAt { get; set; }

        /// <summary>
        /// A nullable enum, dropped from System.Text.Json output when unset.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SupportedSimType? SimType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? SubscriptionID { get; set; }
    }
}
