using FluentValidation;
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.Extensions.Validation;

/// <summary>
/// DateTimeBufferValidator for a DateTimeOffset that is always present: the value may lie at most
/// 5 seconds ahead of server UTC.
/// </summary>
internal class NonNullableDateTimeBufferValidator : AbstractValidator<DateTimeOffset>
{
    private const int BufferSampleValidityRangeInSec = 5;

    internal NonNullableDateTimeBufferValidator(string propertyName)
    {
        RuleFor(s => s)
            .LessThanOrEqualTo(_ => DateTimeOffset.UtcNow.AddSeconds(BufferSampleValidityRangeInSec))
            .WithName(propertyName)
            .WithMessage("{PropertyName}: {PropertyValue} must be less than or equal to {ComparisonValue}.");
    }
}
