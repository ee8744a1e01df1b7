/*
 * Describes one Windows Server feature by name, display name, path, type and install state, and
 * carries a nested FluentValidation validator for it. The validator is created once through its
 * static Instance, and its private constructor registers every rule, so callers reuse that one
 * object.
 */
using System;
using FluentValidation;
using JetBrains.Annotations;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServerFeatures
{
    [Serializable]
    public class WindowsServerFeatureEntity
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Path { get; set; }

        public WindowsServerFeatureType FeatureType { get; set; }

        public WindowsServerFeatureInstallState InstallState { get; set; }

        [UsedImplicitly]
        internal sealed class Validator : AbstractValidator<WindowsServerFeatureEntity>
        {
            internal static Validator Instance { get; } = new Validator();

            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                // Name, DisplayName and Path must each be a non-null, non-empty string; NotEmpty
                // also rejects text that is only whitespace.
                RuleFor(s => s.Name)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(Name));

                RuleFor(s => s.DisplayName)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(DisplayName));

                RuleFor(s => s.Path)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(Path));

                // IsInEnum fails for a value cast from a number the enum does not define, such as
                // (WindowsServerFeatureType)99 when no member has that value.
                RuleFor(s => s.FeatureType)
                    .IsInEnum()
                    .WithName(nameof(FeatureType));

                RuleFor(s => s.InstallState)
                    .IsInEnum()
                    .WithName(nameof(InstallState));
            }
        }
    }
}
