/*
 * Models iBeacon area change entries and the sample that carries a list of them. The sample's hash
 * text is its sample type followed by each entry's area id, major, minor and change kind, in list
 * order. Its validator runs the entry validator on every entry, and the entry validator requires
 * AreaChange to be a defined DeviceAreaChange value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class DeviceIBeaconAreaChangeEntity
    {
        public string AreaUid { get; set; }

        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? Major { get; set; }

        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? Minor { get; set; }

        public DeviceAreaChange AreaChange { get; set; }

        internal sealed class Validator : AbstractValidator<DeviceIBeaconAreaChangeEntity>
        {
            private Validator()
            {
                // An integer cast to the enum that matches no named member fails here, and the
                // failure is reported under the name AreaChange.
                RuleFor(s => s.AreaChange).IsInEnum().WithName(nameof(AreaChange));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }

    [Serializable]
    public class DeviceIBeaconAreaSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.IbeaconAreaSample;

        public List<DeviceIBeaconAreaChangeEntity> Areas { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            if (Areas == null)
                return stringBuilder.ToString();

            foreach (var device in Areas)
            {
                stringBuilder.Append(device.AreaUid);
                // A null Major or Minor boxes to null and appends nothing, while AreaChange
                // appends its member name.
                stringBuilder.Append(device.Major);
                stringBuilder.Append(device.Minor);
                stringBuilder.Append(device.AreaChange);
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<DeviceIBeaconAreaSample>
        {
            private Validator()
            {
                // The When guard skips the per-entry rule when Areas is null, so a missing list
                // passes validation.
                RuleForEach(s => s.Areas).SetValidator(DeviceIBeaconAreaChangeEntity.Validator.Instance)
                    .When(s => s.Areas != null);
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
