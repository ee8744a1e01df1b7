/*
 * Rejects any sample whose UTC time lies more than 24 hours past now. Each failure carries a fixed
 * message and a state object with the sample's runtime type name and how far its time is ahead of
 * now.
 */
using FluentValidation;
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class SampleTimeValidator : AbstractValidator<InterrogatorTypedSample>
    {
        public const string SampleTimeValidationErrorsKey = "SampleTimeValidationErrors";
        internal const string FutureSampleTimeError = "Sample time is ahead of current UTC";

        internal static SampleTimeValidator Instance { get; } = new SampleTimeValidator();
        /// <summary>
        /// Read only inside the rule's lambda at validation time, which matters because Instance is
        /// created before this field is assigned.
        /// </summary>
        private static readonly int DefaultSampleValidityRangeInHours = 24;

        internal SampleTimeValidator()
        {
            // ToUniversalTime treats an Unspecified kind as local time. For example, a sample 30
            // hours ahead fails, and its state records about 30 hours, because the offset is
            // measured from now rather than from the limit.
            RuleFor(s => s.SampleTime.ToUniversalTime())
                .LessThanOrEqualTo(_ => MaxSampleTimeAllowed())
                .WithName("SampleTime")
                .WithMessage(s => FutureSampleTimeError).WithState(sample => new SampleTimeValidationError(sample.SampleTime.ToUniversalTime(), sample.GetType().Name));
        }

        public static DateTime MaxSampleTimeAllowed()
        {
            return DateTime.UtcNow.AddHours(DefaultSampleValidityRangeInHours);
        }

        internal sealed class SampleTimeValidationError
        {
            internal SampleTimeValidationError(DateTime sampleTimeInUTC, string sampleType)
            {
                this.SampleType = sampleType;
                this.SampleTimeExceedsBy = sampleTimeInUTC.Subtract(DateTime.UtcNow);
            }

            internal string SampleType { get; set; }
            internal TimeSpan SampleTimeExceedsBy { get; }
        }
    }
}
