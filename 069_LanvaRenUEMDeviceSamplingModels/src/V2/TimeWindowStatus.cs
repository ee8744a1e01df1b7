/*
 * Describes one time window's state by UUID, version, status and last update time. The validator
 * checks only that Status is a defined TimeWindowDeviceStatus value, so an empty Guid or null
 * Version still passes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Represents a timeWindow status.
    /// </summary>
    public class TimeWindowStatus
    {
        public Guid TimeWindowUuid { get; set; }
        public string Version { get; set; }
        public TimeWindowDeviceStatus Status { get; set; }
        public DateTime LastUpdatedOn { get; set; }

        internal sealed class Validator : AbstractValidator<TimeWindowStatus>
        {
            internal static Validator Instance { get; } = new Validator();

            [SuppressMessage("Microsoft.Performance", "CA1501:AvoidExcessiveInheritance")]
            private Validator()
            {
                RuleFor(s => s.Status).IsInEnum().WithName("Status");
            }
        }
    }
}
