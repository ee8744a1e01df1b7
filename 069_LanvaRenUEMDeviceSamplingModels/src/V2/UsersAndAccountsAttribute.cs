/*
 * Device attribute carrying Entra device and user identifiers plus a list of Google device
 * identifiers, with a nested FluentValidation validator that requires all three to be present.
 */
using FluentValidation;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class UsersAndAccountsAttribute : DeviceAttribute
    {
        public string? EntraDeviceIdentifier { get; set; }

        public string? EntraUserIdentifier { get; set; }

        public List<string>? GoogleDeviceIdentifiers { get; set; }

        /// <summary>
        /// The constructor is private, so this validator is reached only through the shared
        /// Instance; NotEmpty also rejects whitespace-only strings and an empty list, but list
        /// elements are not checked, so a list holding one empty string passes.
        /// </summary>
        internal sealed class Validator : AbstractValidator<UsersAndAccountsAttribute>
        {
            private Validator()
            {
                RuleFor(s => s.EntraDeviceIdentifier).NotNull().NotEmpty().WithName(nameof(EntraDeviceIdentifier));

                RuleFor(s => s.EntraUserIdentifier).NotNull().NotEmpty().WithName(nameof(EntraUserIdentifier));

                RuleFor(s => s.GoogleDeviceIdentifiers).NotNull().NotEmpty().WithName(nameof(GoogleDeviceIdentifiers));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
