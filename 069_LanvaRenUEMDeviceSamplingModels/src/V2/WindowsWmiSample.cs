/*
 * Carries six optional identifying strings for a computer and flattens them, after the sample type
 * name, into one string in declaration order with no separators.
 */
using System;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class WindowsWmiSample : InterrogatorTypedSample
    {
        public string? ComputerName { get; set; }

        public string? ComputerIdentifier { get; set; }

        public string? BatteryName { get; set; }

        public string? ProcessorName { get; set; }

        public string? Bios { get; set; }

        public string? NetworkID { get; set; }

        public override SampleTypes SampleType => SampleTypes.Unknown;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // SampleType is Unknown, so the string starts with the enum name Unknown; each null
            // property appends nothing, so an instance with all six null yields just that name
            // after whatever the builder already held.
            stringBuilder.Append(SampleType);
            stringBuilder.Append(ComputerName);
            stringBuilder.Append(ComputerIdentifier);
            stringBuilder.Append(BatteryName);
            stringBuilder.Append(ProcessorName);
            stringBuilder.Append(Bios);
            stringBuilder.Append(NetworkID);

            return stringBuilder.ToString();
        }
    }
}
