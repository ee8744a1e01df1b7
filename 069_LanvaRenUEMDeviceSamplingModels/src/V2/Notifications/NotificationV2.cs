/*
 * Holds a device's notification state as a list of WNS details and checks it with a nested
 * FluentValidation validator. The validator requires a non-empty list and a package id on every
 * entry. It converts each entry's three nullable timestamps to UTC and hands them to a shared
 * buffer validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Notifications
{
    /// <summary>
    /// Class holding notification details.
    /// </summary>
    [Serializable]
    public class NotificationV2 : DeviceAttribute
    {
        /// <summary>
        /// Gets or sets the list of WNS details.
        /// </summary>
        public List<WnsDetail> WnsDetails { get; set; }

        internal sealed class Validator : AbstractValidator<NotificationV2>
        {
            /// <summary>
            /// This is the single shared instance, and the rules are built once in the private
            /// constructor, so callers use it instead of creating a new validator.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                // A null list and an empty list both fail here.
                this.RuleFor(x => x.WnsDetails).NotNull().NotEmpty();
                this.RuleForEach(x => x.WnsDetails).ChildRules(details => details.RuleFor(x => x.ApplicationPackageId).NotEmpty()).When(s => s.WnsDetails != null);

                // The When guard is needed because Select on a null list would throw, and the
                // NotNull rule already reports that case. Each DateTime? becomes a UTC
                // DateTimeOffset?, a value of Unspecified kind is treated as local time, and null
                // stays null.
                this.RuleForEach(s => s.WnsDetails.Select(w => w.ClientChannelStatusModifiedOn))
                      .ChildRules(m => m.RuleFor(d => d.HasValue ? d.Value.ToUniversalTime() : (DateTimeOffset?)null).SetValidator(new DateTimeBufferValidator("ClientChannelStatusModifiedOn")))
                      .When(s => s.WnsDetails != null)
                      .WithName(s => "WnsDetails");

                // OverridePropertyName reports failures under the timestamp's own name, while
                // WithName labels the collection as WnsDetails.
                this.RuleForEach(s => s.WnsDetails.Select(w => w.NotificationServiceStatusModifiedOn))
                      .ChildRules(m => m.RuleFor(d => d.HasValue ? d.Value.ToUniversalTime() : (DateTimeOffset?)null).SetValidator(new DateTimeBufferValidator("NotificationServiceStatusModifiedOn")).OverridePropertyName("NotificationServiceStatusModifiedOn"))
                      .When(s => s.WnsDetails != null)
                      .WithName(s => "WnsDetails");

                this.RuleForEach(s => s.WnsDetails.Select(w => w.LastPfnReplaceDateTime))
                      .ChildRules(m => m.RuleFor(d => d.HasValue ? d.Value.ToUniversalTime() : (DateTimeOffset?)null).SetValidator(new DateTimeBufferValidator("LastPfnReplaceDateTime")).OverridePropertyName("LastPfnReplaceDateTime"))
                      .When(s => s.WnsDetails != null)
                      .WithName(s => "WnsDetails");
            }
        }
    }
}
