/*
 * Captures a cellular subscription snapshot in which every field is optional, plus a nested list
 * of ServiceSubscription entries, and builds the string from which the sample hash is computed.
 * Both serializers leave out null values on write: Newtonsoft.Json through the class-level
 * JsonObject setting, and System.Text.Json through a WhenWritingNull condition on each property.
 * Numeric and boolean fields are read through the extension library's converters.
 * GetSampleValueToComputeHash walks the top-level fields, then each subscription, then two
 * trailing fields, and this fixed order defines the hash input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// ItemNullValueHandling.Ignore makes Newtonsoft.Json omit the null members of this object when
    /// serializing. This matches the per-property System.Text.Json attributes, so both serializers
    /// write the same shape for a sparse sample.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class CellInformationSample : InterrogatorTypedSample
    {
        /// <summary>
        /// WhenWritingNull drops the property from System.Text.Json output only when it is null; on
        /// read, a missing property stays null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string SubscriberID { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string APN { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string CardID { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string CarrierSettingsVersion { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string CurrentCarrier { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? CurrentMCC { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? CurrentMNC { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? DataRoamingEnabled { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string HomeCarrier { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? HomeMCC { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? HomeMNC { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Imei { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsDataPreferred { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsRoaming { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsVoicePreferred { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Label { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string LabelID { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Meid { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? PersonalHotspotEnabled { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The list is omitted only when it is null; an empty list is still written as an empty
        /// array.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<ServiceSubscription> ServiceSubscriptions { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Slot { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? VoiceRoamingEnabled { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsEnabled { get; set; }

        /// <summary>
        /// ProvisionedAt and SimType have no custom converter, so they use the serializer's
        /// configured handling for DateTime and enums.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DateTime? ProvisionedAt { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SupportedSimType? SimType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? SubscriptionID { get; set; }

        public override SampleTypes SampleType => SampleTypes.CellInformationSamples;

        /// <summary>
        /// Appends to the caller's builder and returns all its contents. Fields are joined with no
        /// separator and null values add nothing, so an absent field and a null field give the same
        /// string. For example, SubscriberID "A", APN null and CardID "7" add "A7" after the sample
        /// type name.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // This order differs from declaration order: Slot and VoiceRoamingEnabled come after
            // the subscriptions, and ServiceSubscriptions is represented only by its items. Moving
            // any append changes the string, and so the hash, for every sample with that field
            // set.
            stringBuilder.Append(SampleType);
            stringBuilder.Append(SubscriberID);
            stringBuilder.Append(APN);
            stringBuilder.Append(CardID);
            stringBuilder.Append(CarrierSettingsVersion);
            stringBuilder.Append(CurrentCarrier);
            stringBuilder.Append(CurrentMCC);
            stringBuilder.Append(CurrentMNC);
            stringBuilder.Append(DataRoamingEnabled);
            stringBuilder.Append(HomeCarrier);
            stringBuilder.Append(HomeMCC);
            stringBuilder.Append(HomeMNC);
            stringBuilder.Append(Imei);
            stringBuilder.Append(IsDataPreferred);
            stringBuilder.Append(IsRoaming);
            stringBuilder.Append(IsVoicePreferred);
            stringBuilder.Append(Label);
            stringBuilder.Append(LabelID);
            stringBuilder.Append(Meid);
            stringBuilder.Append(PersonalHotspotEnabled);
            stringBuilder.Append(PhoneNumber);
            stringBuilder.Append(IsEnabled);
            // When set, ProvisionedAt is formatted with DateTime.ToString under the current
            // culture, and SimType appends its enum member name.
            stringBuilder.Append(ProvisionedAt);
            stringBuilder.Append(SimType);
            stringBuilder.Append(SubscriptionID);
            // A null list adds nothing, so it hashes the same as an empty list.
            if (ServiceSubscriptions != null)
            {
                // Each subscription adds its fields in this fixed order, which is not the order of
                // the top-level fields above. For example, SubscriberID comes near the end here
                // but first at the top level.
                foreach (var serviceSubscription in ServiceSubscriptions)
                {
                    stringBuilder.Append(serviceSubscription.CardID);
                    stringBuilder.Append(serviceSubscription.CarrierSettingsVersion);
                    stringBuilder.Append(serviceSubscription.CurrentCarrier);
                    stringBuilder.Append(serviceSubscription.CurrentMCC);
                    stringBuilder.Append(serviceSubscription.CurrentMNC);
                    stringBuilder.Append(serviceSubscription.Imei);
                    stringBuilder.Append(serviceSubscription.IsDataPreferred);
                    stringBuilder.Append(serviceSubscription.IsVoicePreferred);
                    stringBuilder.Append(serviceSubscription.Label);
                    stringBuilder.Append(serviceSubscription.LabelID);
                    stringBuilder.Append(serviceSubscription.Meid);
                    stringBuilder.Append(serviceSubscription.PhoneNumber);
                    stringBuilder.Append(serviceSubscription.Slot);
                    stringBuilder.Append(serviceSubscription.IsRoaming);
                    stringBuilder.Append(serviceSubscription.SubscriberCarrierNetwork);
                    stringBuilder.Append(serviceSubscription.SubscriberID);
                    stringBuilder.Append(serviceSubscription.APN);
                    stringBuilder.Append(serviceSubscription.VoiceRoamingEnabled);
                    stringBuilder.Append(serviceSubscription.DataRoamingEnabled);
                    stringBuilder.Append(serviceSubscription.HomeMCC);
                    stringBuilder.Append(serviceSubscription.HomeMNC);
                    stringBuilder.Append(serviceSubscription.PersonalHotspotEnabled);
                    stringBuilder.Append(serviceSubscription.HomeCarrier);
                    stringBuilder.Append(serviceSubscription.IsEnabled);
                    stringBuilder.Append(serviceSubscription.ProvisionedAt);
                    stringBuilder.Append(serviceSubscription.SimType);
                    stringBuilder.Append(serviceSubscription.SubscriptionID);
                }
            }

            // These two top-level fields are appended last, after every subscription.
            stringBuilder.Append(Slot);
            stringBuilder.Append(VoiceRoamingEnabled);
            return stringBuilder.ToString();
        }
    }
}
