/*
 * Holds the outcome of one scheduled OS update as nullable text fields, a last-scheduled time and
 * an installation status enum. The nested singleton validator checks only that the enum holds a
 * defined value, and the list sample reuses it for each entry.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using FluentValidation;
using Newtonsoft.Json;
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent
{
#nullable enable   
    [Serializable]
    public class ScheduleOsUpdateResults
    {
        public string? ProductKey { get; set; }

        public string? InstallAction { get; set; }

        public string? Status { get; set; }

        public string? InstallStatus { get; set; }

        public string? ErrorChain { get; set; }

        public string? ProductVersion { get; set; }

        public DateTime? LastScheduledAt { get; set; }

        public UpdateInstallationStatus OsUpdateInstallationStatus { get; set; }

        internal sealed class Validator : AbstractValidator<ScheduleOsUpdateResults>
        {
            private Validator()
            {
                RuleFor(s => s.OsUpdateInstallationStatus)
                    .IsInEnum()
                    .WithName("OsUpdateInstallationStatus");
            }

            /// <summary>
            /// Built once through the private constructor, so every caller shares the same rule
            /// set.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
