/*
 * Records a device's checkout and checkin state and times as a sealed DeviceAttribute subtype. The
 * nested validator holds one custom rule over the whole object. When both times are set, it
 * requires CheckoutStatus and then uses that status to choose which order the two times must be
 * in. Each failure is added to the context under the property it concerns.
 */
using System;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public sealed class DeviceCicoAttribute : DeviceAttribute
    {
        public bool? CheckoutStatus { get; set; }
        public Guid? LastCheckoutEnrollmentUserUuid { get; set; }
        public Guid? StagingUserUuid { get; set; }
        public DateTimeOffset? LastCheckoutAt { get; set; }
        public DateTimeOffset? LastCheckinAt { get; set; }

        internal sealed class Validator : AbstractValidator<DeviceCicoAttribute>
        {
            private Validator()
            {
                // Runs only when both timestamps have a value, so .Value on them is safe here.
                // CheckoutStatus is not in that guard, so a null value is reported as a failure.
                RuleFor(s => s)
                    .Custom((s, c) =>
                    {
                        // Stops after the missing-status failure, because the ordering check below
                        // needs the status to pick a direction.
                        if (!s.CheckoutStatus.HasValue)
                        {
                            var statusMessage = $"{nameof(s.CheckoutStatus)}: checkout status is required when both checkin and checkout times are set.";
                            // The constructor's first argument is the class name, and the
                            // initializer then replaces it with CheckoutStatus as the property
                            // name.
                            c.AddFailure(new FluentValidation.Results.ValidationFailure(nameof(DeviceCicoAttribute), statusMessage)
                            {
                                PropertyName = nameof(s.CheckoutStatus),
                                ErrorMessage = statusMessage
                            });
                            return;
                        }
                        // A true status requires checkout strictly after checkin: with checkin at
                        // 10:00, a checkout at 10:00 or 09:59 fails and 10:01 passes.
                        if (s.CheckoutStatus.Value)
                        {
                            // ReSharper disable once PossibleInvalidOperationException
                            if (s.LastCheckoutAt.Value <= s.LastCheckinAt.Value)
                            {
                                var errorMessage = $"{nameof(s.LastCheckoutAt)}: checkout time cannot be less than checkin time during checkout.";
                                c.AddFailure(new FluentValidation.Results.ValidationFailure(nameof(DeviceCicoAttribute), errorMessage)
                                {
                                    PropertyName = nameof(s.LastCheckoutAt),
                                    ErrorMessage = errorMessage
                                });
                            }
                        }
                        // ReSharper disable once PossibleInvalidOperationException
                        else if (s.LastCheckoutAt.Value >= s.LastCheckinAt.Value)
                        {
                            // Reached when the status is false and checkout is not earlier than
                            // checkin. With checkout at 10:00, a checkin at 10:00 or 09:00 fails
                            // and a checkin at 10:01 passes.
                            var errorMessage = $"{nameof(s.LastCheckinAt)}: checkin time cannot be less than checkout time during checkin.";
                            // The message names LastCheckinAt, and the failure is reported under
                            // PropertyName LastCheckinAt.
                            c.AddFailure(new FluentValidation.Results.ValidationFailure(nameof(DeviceCicoAttribute), errorMessage)
                            {
                                PropertyName = nameof(s.LastCheckinAt),
                                ErrorMessage = errorMessage
                            });
                        }
                    })
                    .When(s => s.LastCheckinAt.HasValue && s.LastCheckoutAt.HasValue);
            }

            /// <summary>
            /// Shared single instance, so the rule is built only once.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
