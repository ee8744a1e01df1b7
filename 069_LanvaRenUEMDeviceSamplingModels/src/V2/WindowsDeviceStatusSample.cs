/*
 * Carries a device's persistence status, turns it into a string of the sample type name followed
 * by the status enum name, and validates it with a shared FluentValidation validator.
 */
using FluentValidation;
using System;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class WindowsDeviceStatusSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.WindowsDeviceStatusSample;

        public PersistenceStatus PersistenceStatus { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(PersistenceStatus);

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<WindowsDeviceStatusSample>
        {
            private Validator()
            {
                // IsInEnum rejects a PersistenceStatus that holds a number matching no defined
                // member, for example one cast from an unknown integer.
                RuleFor(s => s.PersistenceStatus).IsInEnum().WithName(nameof(PersistenceStatus));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
