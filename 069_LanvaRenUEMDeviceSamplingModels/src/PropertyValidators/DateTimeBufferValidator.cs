using FluentValidation;
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;

/// <summary>
/// Configured property validator for DateTimeOffset values
/// </summary>
internal class DateTimeBufferValidator : AbstractValidator<DateTimeOffset?>
{
    /// <summary>
    /// Allows samples timestamped up to 5 seconds ahead of server UTC, to absorb clock skew between
    /// device and server.
    /// </summary>
    private const int BufferSampleValidityRangeInSec = 5;

    /// <summary>
    /// Constructor of the DateTimeBufferValidator.
    /// </summary>
    /// <param name="propertyName">An optional name for the DateTimeOffset property.</param>
    internal DateTimeBufferValidator(string propertyName)
    {
        // The limit is evaluated at validation time. For example, at 12:00:00Z a value of
        // 12:00:05Z passes and 12:00:06Z fails. A null value is not checked.
        RuleFor(s => s)
            .LessThanOrEqualTo(_ => DateTimeOffset.UtcNow.AddSeconds(BufferSampleValidityRangeInSec))
            .When(s => s.HasValue)
            .WithName(propertyName)
            .WithMessage("{PropertyName}: {PropertyValue} must be less than or equal to {ComparisonValue}.");
    }
}
