/*
 * Gives the two update shapes, TargetedSystemUpdate and TargetedSystemUpdateSample, a shared hash
 * format and a shared rule set. TargetedSystemUpdateHashHelper appends an update's fields to a
 * caller's StringBuilder in a fixed order, and the sample classes call it from
 * GetSampleValueToComputeHash. TargetedSystemUpdateValidationHelper registers FluentValidation
 * rules on a validator passed in, and each nested Validator calls it once from its private
 * constructor. Each helper has one overload per type with the same steps, so the two overloads
 * must be kept in step by hand.
 */
using System;
using System.Linq;
using FluentValidation;
using JsonSubTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.DeviceSampling.Models.Extensions.Validation;
using FluentValidation.Results;
using FluentValidation.Validators;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates
{
    internal static class TargetedSystemUpdateHashHelper
    {
        /// <summary>
        /// Values are concatenated with no delimiter, Guids and enums go in through their default
        /// string forms, and ReportedAt is left out.
        /// </summary>
        internal static void AppendUpdatePropertiesForHash(StringBuilder stringBuilder, TargetedSystemUpdate update)
        {
            stringBuilder.Append(update.Uuid);
            stringBuilder.Append(update.RevisionNumber);
            stringBuilder.Append(update.ExternalUpdateUuid);
            stringBuilder.Append(update.Status);
            stringBuilder.Append(update.StatusDetail);
            stringBuilder.Append(update.ArticleId);
            // Null becomes 0 here and a null DeploymentVersionUuid becomes Guid.Empty, so a
            // missing value writes the same text as that default.
            stringBuilder.Append(update.FailureCount ?? 0);
            stringBuilder.Append(update.DeploymentVersionUuid ?? Guid.Empty);
            // Dates use the round-trip "o" format, which keeps fractional seconds and the offset;
            // a null date writes nothing, so a null InstalledAt followed by a set DownloadedAt
            // writes only the DownloadedAt text.
            stringBuilder.Append(update.InstalledAt?.ToString("o") ?? string.Empty);
            stringBuilder.Append(update.DownloadedAt?.ToString("o") ?? string.Empty);
        }

        /// <summary>
        /// Same steps as the TargetedSystemUpdate overload, so a single sample and a list entry
        /// with equal fields append the same text.
        /// </summary>
        internal static void AppendUpdatePropertiesForHash(StringBuilder stringBuilder, TargetedSystemUpdateSample sample)
        {
            stringBuilder.Append(sample.Uuid);
            stringBuilder.Append(sample.RevisionNumber);
            stringBuilder.Append(sample.ExternalUpdateUuid);
            stringBuilder.Append(sample.Status);
            stringBuilder.Append(sample.StatusDetail);
            stringBuilder.Append(sample.ArticleId);
            stringBuilder.Append(sample.FailureCount ?? 0);
            stringBuilder.Append(sample.DeploymentVersionUuid ?? Guid.Empty);
            stringBuilder.Append(sample.InstalledAt?.ToString("o") ?? string.Empty);
            stringBuilder.Append(sample.DownloadedAt?.ToString("o") ?? string.Empty);
        }
    }

    internal static class TargetedSystemUpdateValidationHelper
    {
        internal static void Validate(AbstractValidator<TargetedSystemUpdate> validator)
        {
            // For a Guid, NotEmpty rejects Guid.Empty; WithName sets the property name shown in
            // the failure message.
            validator.RuleFor(e => e.Uuid)
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdate.Uuid));

            // NotEmpty on a string also rejects an empty or whitespace-only value such as " ".
            validator.RuleFor(e => e.RevisionNumber)
                .NotNull()
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdate.RevisionNumber));

            validator.RuleFor(e => e.ExternalUpdateUuid)
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdate.ExternalUpdateUuid));

            // IsInEnum fails a value cast from an integer that no enum member defines.
            validator.RuleFor(e => e.Status)
                .IsInEnum()
                .WithName(nameof(TargetedSystemUpdate.Status));

            validator.RuleFor(e => e.StatusDetail)
                .IsInEnum()
                .WithName(nameof(TargetedSystemUpdate.StatusDetail));

            // ReportedAt is non-nullable and uses the non-nullable validator, while InstalledAt
            // and DownloadedAt are nullable and use DateTimeBufferValidator.
            validator.RuleFor(e => e.ReportedAt)
                .SetValidator(new NonNullableDateTimeBufferValidator(nameof(TargetedSystemUpdate.ReportedAt)));

            // Null passes, 0 passes, and -1 fails.
            validator.RuleFor(e => e.FailureCount)
                .Must(x => x is null || x >= 0)
                .WithName(nameof(TargetedSystemUpdate.FailureCount));

            validator.RuleFor(e => e.ArticleId)
                .NotNull()
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdate.ArticleId));

            // An absent DeploymentVersionUuid is allowed, but a present one must not be
            // Guid.Empty.
            validator.RuleFor(e => e.DeploymentVersionUuid)
                .Must(x => x is null || x.Value != Guid.Empty)
                .WithName(nameof(TargetedSystemUpdate.DeploymentVersionUuid));

            validator.RuleFor(e => e.InstalledAt)
                .SetValidator(new DateTimeBufferValidator(nameof(TargetedSystemUpdate.InstalledAt)));

            validator.RuleFor(e => e.DownloadedAt)
                .SetValidator(new DateTimeBufferValidator(nameof(TargetedSystemUpdate.DownloadedAt)));
        }

        /// <summary>
        /// Registers the same rules as the overload above, taking property names from
        /// TargetedSystemUpdateSample for the messages.
        /// </summary>
        internal static void Validate(AbstractValidator<TargetedSystemUpdateSample> validator)
        {
            validator.RuleFor(e => e.Uuid)
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdateSample.Uuid));

            validator.RuleFor(e => e.RevisionNumber)
                .NotNull()
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdateSample.RevisionNumber));

            validator.RuleFor(e => e.ExternalUpdateUuid)
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdateSample.ExternalUpdateUuid));

            validator.RuleFor(e => e.Status)
                .IsInEnum()
                .WithName(nameof(TargetedSystemUpdateSample.Status));

            validator.RuleFor(e => e.StatusDetail)
                .IsInEnum()
                .WithName(nameof(TargetedSystemUpdateSample.StatusDetail));

            validator.RuleFor(e => e.ReportedAt)
                .SetValidator(new NonNullableDateTimeBufferValidator(nameof(TargetedSystemUpdateSample.ReportedAt)));

            validator.RuleFor(e => e.FailureCount)
                .Must(x => x is null || x >= 0)
                .WithName(nameof(TargetedSystemUpdateSample.FailureCount));

            validator.RuleFor(e => e.ArticleId)
                .NotNull()
                .NotEmpty()
                .WithName(nameof(TargetedSystemUpdateSample.ArticleId));

            validator.RuleFor(e => e.DeploymentVersionUuid)
                .Must(x => x is null || x.Value != Guid.Empty)
                .WithName(nameof(TargetedSystemUpdateSample.DeploymentVersionUuid));

            validator.RuleFor(e => e.InstalledAt)
                .SetValidator(new DateTimeBufferValidator(nameof(TargetedSystemUpdateSample.InstalledAt)));

            validator.RuleFor(e => e.DownloadedAt)
                .SetValidator(new DateTimeBufferValidator(nameof(TargetedSystemUpdateSample.DownloadedAt)));
        }
    }
}
