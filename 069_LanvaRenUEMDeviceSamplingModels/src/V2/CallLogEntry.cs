/*
 * Holds one call record as settable properties. Numeric and nullable boolean fields pass through
 * the extension library's JSON converters, and the nested Validator checks that the four
 * call-state enums hold defined values. CallLogSample hashes these fields and applies this
 * validator to every entry.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class CallLogEntry
    {
        public DateTime CallStart { get; set; }

        /// <summary>
        /// Nullable, so a missing duration stays null and adds nothing when CallLogSample builds
        /// its hash string.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<ushort?>))]
        public ushort? CallDurationInMinutes { get; set; }

        public CallDirectionType CallDirection { get; set; }

        public CallAnsweredStateType CallAnsweredState { get; set; }

        public CallEndStateType CallEndState { get; set; }

        public CallConnectionStateType CallConnectionState { get; set; }

        [JsonConverter(typeof(NumberConverter<uint>))]
        public uint CallRoamingStateID { get; set; }

        public string CallStatus { get; set; }

        public string PhoneNumber { get; set; }

        public string ContactName { get; set; }

        public string ISOCountryCode { get; set; }

        public string CallNumberType { get; set; }

        public string CallCarrierName { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int CallMCC { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int CallMNC { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? CallSecurityEnabled { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsVoiceRoaming { get; set; }

        /// <summary>
        /// The private constructor and the static Instance make this one shared validator. Only the
        /// four enum properties have rules; a value cast from a number that matches no declared
        /// member fails, while strings and numbers are not checked.
        /// </summary>
        internal sealed class Validator : AbstractValidator<CallLogEntry>
        {
            private Validator()
            {
                RuleFor(s => s.CallDirection)
                    .IsInEnum()
                    .WithName(nameof(CallDirection));
                RuleFor(s => s.CallAnsweredState)
                    .IsInEnum()
                    .WithName(nameof(CallAnsweredState));
                RuleFor(s => s.CallEndState)
                    .IsInEnum()
                    .WithName(nameof(CallEndState));
                RuleFor(s => s.CallConnectionState)
                    .IsInEnum()
                    .WithName(nameof(CallConnectionState));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
