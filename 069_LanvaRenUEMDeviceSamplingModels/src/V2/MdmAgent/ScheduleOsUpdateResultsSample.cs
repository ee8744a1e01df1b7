/*
 * Carries a single scheduled OS update result with its deployment identifiers, download and
 * install times, a detailed status and message fields. It is reported under the same
 * ScheduleOsUpdates sample type as the list form. GetSampleValueToComputeHash strings every
 * declared property together in a fixed order, and the nested validator checks that both status
 * enums hold defined values.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using FluentValidation;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent
{
#nullable enable
    [Serializable]
    public class ScheduleOsUpdateResultsSample : InterrogatorTypedSample
    {
        public Guid? DeviceUpdateDeploymentUuid { get; set; }

        public Guid? DeviceUpdateUuid { get; set; }

        public string? ProductKey { get; set; }

        public string? ProductVersion { get; set; }

        public string? InstallAction { get; set; }

        public string? Status { get; set; }

        public string? InstallStatus { get; set; }

        public string? ErrorChain { get; set; }

        public DateTime? LastScheduledAt { get; set; }

        /// <summary>
        /// Non-nullable enum, so a sample that never sets it carries the enum's zero value rather
        /// than null; the validator checks only that the value is defined.
        /// </summary>
        public UpdateInstallationStatus OsUpdateInstallationStatus { get; set; }

        public DateTime? DownloadedAt { get; set; }

        public DateTime? InstalledAt { get; set; }

        public UpdateInstallationStatusDetail OsUpdateInstallationStatusDetail { get; set; }

        public string? DeploymentIdentifier { get; set; }

        public string? MessageCode { get; set; }

        public string? MessageArgs { get; set; }

        public override SampleTypes SampleType => SampleTypes.ScheduleOsUpdates;

        /// <summary>
        /// Appends SampleType first and then all sixteen properties, with enums written through
        /// their ToString and nulls adding nothing. The result also includes any text already in
        /// the builder, and changing the order changes the string for the same data.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(DeviceUpdateDeploymentUuid);
            stringBuilder.Append(DeviceUpdateUuid);
            stringBuilder.Append(ProductKey);
            stringBuilder.Append(InstallAction);
            stringBuilder.Append(Status);
            stringBuilder.Append(InstallStatus);
            stringBuilder.Append(ErrorChain);
            stringBuilder.Append(ProductVersion);
            stringBuilder.Append(OsUpdateInstallationStatus);
            stringBuilder.Append(LastScheduledAt);
            stringBuilder.Append(DownloadedAt);
            stringBuilder.Append(InstalledAt);
            stringBuilder.Append(OsUpdateInstallationStatusDetail);
            stringBuilder.Append(DeploymentIdentifier);
            stringBuilder.Append(MessageCode);
            stringBuilder.Append(MessageArgs);

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<ScheduleOsUpdateResultsSample>
        {
            private Validator()
            {
                // IsInEnum fails for a number cast to the enum that matches no declared member,
                // such as one read from a payload.
                RuleFor(s => s.OsUpdateInstallationStatus)
                    .IsInEnum()
                    .WithName("OsUpdateInstallationStatus");

                RuleFor(s => s.OsUpdateInstallationStatusDetail)
                    .IsInEnum()
                    .WithName("OsUpdateInstallationStatusDetail");
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
