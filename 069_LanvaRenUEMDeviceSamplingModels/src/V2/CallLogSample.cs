/*
 * Wraps a list of CallLogEntry records as one sample. It builds its hash input by flattening every
 * entry's fields into one string, and it validates each entry through
 * CallLogEntry.Validator.Instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class CallLogSample : InterrogatorTypedSample
    {
        public List<CallLogEntry> Entries { get; set; }

        public override SampleTypes SampleType => SampleTypes.CallLogSamples;

        /// <summary>
        /// Appends onto the caller's builder and returns the builder's whole contents, so any text
        /// already in the builder becomes part of the result.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // A null list yields only the sample type name, and an empty list gives the same
            // string because the loop adds nothing.
            if (Entries == null)
            {
                return stringBuilder.ToString();
            }

            foreach (var callLogEntry in Entries)
            {
                // Fields are joined with no separator and nulls add nothing, so the string depends
                // only on this append order. CallStart is formatted with DateTime.ToString, which
                // follows the current culture.
                stringBuilder.Append(callLogEntry.CallStart);
                stringBuilder.Append(callLogEntry.CallDurationInMinutes);
                stringBuilder.Append(callLogEntry.CallDirection);
                stringBuilder.Append(callLogEntry.CallAnsweredState);
                stringBuilder.Append(callLogEntry.CallEndState);
                stringBuilder.Append(callLogEntry.CallConnectionState);
                stringBuilder.Append(callLogEntry.CallRoamingStateID);
                stringBuilder.Append(callLogEntry.CallStatus);
                stringBuilder.Append(callLogEntry.PhoneNumber);
                stringBuilder.Append(callLogEntry.ContactName);
                stringBuilder.Append(callLogEntry.ISOCountryCode);
                stringBuilder.Append(callLogEntry.CallNumberType);
                stringBuilder.Append(callLogEntry.CallCarrierName);
                stringBuilder.Append(callLogEntry.CallMCC);
                stringBuilder.Append(callLogEntry.CallMNC);
                stringBuilder.Append(callLogEntry.CallSecurityEnabled);
                stringBuilder.Append(callLogEntry.IsVoiceRoaming);
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<CallLogSample>
        {
            private Validator()
            {
                // The When guard stops a null Entries list from being validated, so a sample with
                // no list passes.
                RuleForEach(s => s.Entries)
                    .SetValidator(CallLogEntry.Validator.Instance)
                    .When(s => s.Entries != null);
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
