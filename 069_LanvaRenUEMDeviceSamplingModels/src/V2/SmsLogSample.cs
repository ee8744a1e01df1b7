/*
 * Models an SMS log as entry records plus a sample that holds a list of them, and builds hash
 * input and validation for it. GetSampleValueToComputeHash writes the sample type first, then all
 * twelve entry properties of every entry in list order. The sample's Validator hands each entry to
 * the entry Validator, which checks that SMSDirection is a defined enum member.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SmsLogEntry
    {
        public DateTime SMSTime { get; set; }
        public SmsDirectionType SMSDirection { get; set; }
        public string PhoneNumber { get; set; }
        public string ContactName { get; set; }
        public string MessageBody { get; set; }
        public string MessageRelayServiceCentre { get; set; }
        public string ISOCountryCode { get; set; }
        public string NetworkCarrierName { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int MNC { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int MCC { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsRoaming { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsRead { get; set; }

        /// <summary>
        /// SMSDirection is the only property checked. IsInEnum rejects a numeric value that has no
        /// named member, for example an integer cast to SmsDirectionType.
        /// </summary>
        internal sealed class Validator : AbstractValidator<SmsLogEntry>
        {
            internal static Validator Instance { get; } = new();

            private Validator()
            {
                // WithName keeps the property name in the failure message.
                RuleFor(s => s.SMSDirection).IsInEnum().WithName(nameof(SMSDirection));
            }
        }
    }

    [Serializable]
    public class SmsLogSample : InterrogatorTypedSample
    {
        public List<SmsLogEntry> Entries { get; set; }

        public override SampleTypes SampleType => SampleTypes.SMSLogSamples;

        /// <summary>
        /// Writing SampleType first means a null or empty Entries list still gives non-empty text.
        /// Enums append as their names.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            if (this.Entries != null)
            {
                foreach (var entry in Entries)
                {
                    // A DateTime appended this way uses current-culture formatting, so the same
                    // time can yield different text under different cultures.
                    stringBuilder.Append(entry.SMSTime);
                    stringBuilder.Append(entry.SMSDirection);
                    stringBuilder.Append(entry.PhoneNumber);
                    stringBuilder.Append(entry.ContactName);
                    stringBuilder.Append(entry.MessageBody);
                    stringBuilder.Append(entry.MessageRelayServiceCentre);
                    stringBuilder.Append(entry.ISOCountryCode);
                    stringBuilder.Append(entry.NetworkCarrierName);
                    stringBuilder.Append(entry.MNC);
                    stringBuilder.Append(entry.MCC);
                    // A null IsRoaming appends nothing, so it is indistinguishable from the next
                    // field starting directly.
                    stringBuilder.Append(entry.IsRoaming);
                    stringBuilder.Append(entry.IsRead);
                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<SmsLogSample>
        {
            /// <summary>
            /// Singleton
            /// </summary>
            internal static Validator Instance
            {
                get;
            } = new();

            private Validator()
            {
                // When Entries is null the rule is skipped, so a sample with no entry list passes
                // validation.
                RuleFor(s => s.Entries).ForEach(p => p.SetValidator(SmsLogEntry.Validator.Instance)).When(s => s.Entries != null);
            }
        }
    }
}
