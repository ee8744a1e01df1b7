/*
 * Wraps a deployment UUID, an update UUID and a list of per-update results into one sample
 * reported under the ScheduleOsUpdates type. GetSampleValueToComputeHash flattens these into a
 * single string in a fixed order, and the nested validator runs the per-item validator over the
 * list when it is present.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent
{
#nullable enable
    [Serializable]
    public class ScheduleOsUpdateResultsListSample : InterrogatorTypedSample
    {
        public Guid? DeviceUpdateDeploymentUuid { get; set; }

        public Guid? DeviceUpdateUuid { get; set; }

        public List<ScheduleOsUpdateResults>? ScheduleOsUpdateResultsList { get; set; }

        public override SampleTypes SampleType => SampleTypes.ScheduleOsUpdates;

        /// <summary>
        /// Appends to the caller's builder and returns its whole contents, so any text already in
        /// the builder is part of the result; null values append nothing.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(DeviceUpdateDeploymentUuid);
            stringBuilder.Append(DeviceUpdateUuid);

            if (ScheduleOsUpdateResultsList != null)
            {
                // All eight item properties are appended in this order, so reordering or adding
                // one changes the returned string for the same data.
                foreach (var item in ScheduleOsUpdateResultsList)
                {
                    stringBuilder.Append(item.ProductKey);
                    stringBuilder.Append(item.InstallAction);
                    stringBuilder.Append(item.Status);
                    stringBuilder.Append(item.InstallStatus);
                    stringBuilder.Append(item.ErrorChain);
                    stringBuilder.Append(item.ProductVersion);
                    stringBuilder.Append(item.OsUpdateInstallationStatus);
                    stringBuilder.Append(item.LastScheduledAt);
                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<ScheduleOsUpdateResultsListSample>
        {
            private Validator()
            {
                // The condition applies to every validator in the chain, so a null list produces
                // no errors.
                RuleForEach(s => s.ScheduleOsUpdateResultsList).SetValidator(ScheduleOsUpdateResults.Validator.Instance).When(s => s.ScheduleOsUpdateResultsList != null, ApplyConditionTo.AllValidators);
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
