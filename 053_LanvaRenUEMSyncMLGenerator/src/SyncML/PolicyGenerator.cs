/*
 * Builds the policy section of a Windows application payload from the application's deployment
 * options and its extended payload properties. GetPolicyData puts together up to four parts, each
 * tagged with the application's BuildPackageVersion as AppId: a service-hour entry with no
 * schedules, a restart option, a deferral option and keep-app options. Every part except the
 * service hours is left null when its settings are not configured. ParseDeferralExitCodes serves
 * only the non-UEM deferral path, turning a comma-separated string into exit codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Enum;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.SyncML.Generator.SyncML
{
    using LanvaRen.UEM.SyncML.Generator.Xsd;

    /// <summary>
    /// generate the policy data in the command body
    /// </summary>

    public class PolicyGenerator
    {
        private int[] ParseDeferralExitCodes(string deferralExitCodes)
        {
            // Null, empty or whitespace-only input returns an empty array, which later makes
            // GetPolicyData skip the deferral option entirely.
            if (string.IsNullOrWhiteSpace(deferralExitCodes))
                return Array.Empty<int>();

            var result = new List<int>();

            // Tokens are trimmed before duplicates are dropped, so " 5" and "5" yield 5 once;
            // non-numeric tokens are skipped silently. Example: "1, 2,x,2" gives [1, 2].
            foreach (var token in deferralExitCodes
                                 .Split(',')
                                 .Select(t => t.Trim())
                                 .Distinct())
            {
                if (int.TryParse(token.Trim(), out int code))
                    result.Add(code);
            }    

            return result.ToArray();
        }
        
        /// <summary>
        /// Returns a new AppPolicy on each call. It reads applicationEntity.DeploymentOptions and
        /// extendedProperties, so both arguments and DeploymentOptions must be non-null.
        /// </summary>
        public AppPolicy GetPolicyData(WindowsApplication applicationEntity, PayloadExtendedProperties extendedProperties)
        {
            // constant experiance timeout
            int UXTimeOuts = 10;

            var operations = new Operation[1];

            // create the default timeout policy
            var defaultServiceHour = new ServiceHour()
            {
                AppId = applicationEntity.BuildPackageVersion,
                Operations = operations,
                Schedules = new Schedule[] { }
            };

            var serviceHours = new ServiceHour[]
            {
                defaultServiceHour
            };

            // create the restart policy
            RestartOption[] restartOptions = null;
            var restartDeadline = applicationEntity.DeploymentOptions.RestartDeadlineInDays;

            // A deadline of 0 means no restart policy, and RestartOptions stays null. Any other
            // value is sent as text, so a deadline of 3 days becomes DelayAfter "3".
            if(restartDeadline != 0)
            {

                var restartOption = new RestartOption()
                {
                    AppId = applicationEntity.BuildPackageVersion,
                    DelayAfter = restartDeadline.ToString(),
                    SystemPromptTimeout = UXTimeOuts,
                };

                restartOptions = new RestartOption[] {
                    restartOption
                };
            }

            DeferralOption[] deferralOptions = null;
            // Cases are tried in order: (true, true) gives a UEM-managed deferral, and (true, _)
            // then catches AllowDeferral with UseUemDeferral false. When AllowDeferral is false no
            // case matches and DeferralOptions stays null.
            switch (extendedProperties.AllowDeferral, extendedProperties.UseUemDeferral)
            {
                case (true, true):

                    deferralOptions = new DeferralOption[]
                    {
                        new DeferralOption
                        {
                            AppId = applicationEntity.BuildPackageVersion,
                            MaxNoOfDeferrals = extendedProperties.MaxNoOfDeferrals.GetValueOrDefault(),
                            MaxDeferralDurationInDays = extendedProperties.MaxDeferralDurationInDays,
                            UseUEMDeferral = true,
                            DeferralHeader = extendedProperties.DeferralMessageHeadline,
                            DeferralMessage = extendedProperties.DeferralMessageContent
                        }
                    };
                    break;

                case (true, _):
                    // This path sends an interval and exit codes instead of the UEM deferral
                    // count, duration and message fields.
                    var validExitCodes = ParseDeferralExitCodes(extendedProperties.DeferralExitCodes);

                    // If no token parses as an integer, for example "x,y", no deferral option is
                    // sent even though deferral is allowed.
                    if (!validExitCodes.Any())
                        break;

                    deferralOptions = new DeferralOption[]
                    {
                        new DeferralOption
                        {
                            AppId = applicationEntity.BuildPackageVersion,
                            Interval = extendedProperties.DeferralInterval,
                            ExitCodes = validExitCodes
                        }
                    };

                    break;
            }

            KeepAppOptions keepAppOptions = null;

            // KeepAppOptions is sent only if at least one setting is configured; a DEFAULT (not configured)
            // setting leaves its property unset, so the tri-state survives as true, false or
            // absent.
            if (extendedProperties.KeepAppOnUnassignment != KeepAppOnUnassignment.DEFAULT
             || extendedProperties.KeepAppOnEnterpriseWipe != KeepAppOnEnterpriseWipe.DEFAULT)
            {
                keepAppOptions = new KeepAppOptions
                {
                    AppId = applicationEntity.BuildPackageVersion
                };

                // Handle KeepAppOnUnassignment tri-state

                if (extendedProperties.KeepAppOnUnassignment == KeepAppOnUnassignment.ENABLED)
                    keepAppOptions.KeepAppOnUnassignment = true;

                if (extendedProperties.KeepAppOnUnassignment == KeepAppOnUnassignment.DISABLED)
                    keepAppOptions.KeepAppOnUnassignment = false;

                // Handle KeepAppOnEnterpriseWipe tri-state

                if (extendedProperties.KeepAppOnEnterpriseWipe == KeepAppOnEnterpriseWipe.ENABLED)
                    keepAppOptions.KeepAppOnEnterpriseWipe = true;

                if (extendedProperties.KeepAppOnEnterpriseWipe == KeepAppOnEnterpriseWipe.DISABLED)
                    keepAppOptions.KeepAppOnEnterpriseWipe = false;
            }

            // Parts that were not configured are passed through as null rather than as empty
            // arrays or objects.
            return new AppPolicy()
            {
                Policies = new Policies()
                {
                    ServiceHours = serviceHours,
                    RestartOptions = restartOptions,
                    DeferralOptions = deferralOptions,
                    KeepAppOptions = keepAppOptions 
                }
            };
        }       
    }
}
