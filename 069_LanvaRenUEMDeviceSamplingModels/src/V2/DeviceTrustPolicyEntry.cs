/*
 * Holds one policy's state from the Device Trust page, with a FluentValidation validator that
 * DeviceTrustPolicySample applies to each entry in its list. The validator accepts an entry only
 * when its identifiers, name and last-evaluated time are set. Its status and type must also come
 * from fixed word sets, and any next check must fall strictly after the last evaluation.
 */
using System;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// To hold a policy detail from Device Trust page
    /// </summary>
    [Serializable]
    public sealed class DeviceTrustPolicyEntry
    {
        /// <summary>
        /// Leaves every property at its default, so an unfilled entry has empty Guids and
        /// DateTime.MinValue, which the NotEmpty rules reject.
        /// </summary>
        public DeviceTrustPolicyEntry()
        { }
        public Guid PolicyUuid { get; set; }
        public Guid PolicyCurrentVersion { get; set; }
        public string ComplianceStatus { get; set; }
        public string PolicyName { get; set; }
        public string PolicyType { get; set; }
        public DateTime LastEvaluatedOn { get; set; }
        public DateTime? NextComplianceCheckOn { get; set; }

        internal sealed class Validator : AbstractValidator<DeviceTrustPolicyEntry>
        {
            internal static readonly Validator Instance = new Validator();

            private Validator()
            {
                this.RuleFor(s => s.PolicyUuid)
                   .NotEmpty()
                   .WithName($"PolicyUuid");

                this.RuleFor(s => s.PolicyCurrentVersion)
                 .NotEmpty()
                 .WithName($"PolicyCurrentVersion");

                // Matching ignores case, so "compliant" and "NONCOMPLIANT" pass while
                // "Non-Compliant" fails.
                this.RuleFor(s => s.ComplianceStatus)
                  .NotEmpty()
                .Must(s => string.Equals(s, "Compliant", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "NonCompliant", StringComparison.OrdinalIgnoreCase))
                .WithName($"ComplianceStatus");

                this.RuleFor(s => s.PolicyName)
                   .NotEmpty()
                   .WithName($"PolicyName");

                this.RuleFor(s => s.PolicyType)
                 .NotEmpty()
                .Must(s => string.Equals(s, "Workflow", StringComparison.OrdinalIgnoreCase))
                .WithName($"PolicyType");

                this.RuleFor(s => s.LastEvaluatedOn)
                   .NotEmpty()
                   .WithName($"LastEvaluatedOn");

                // AllValidators makes both rules depend on HasValue, so a null value passes; with
                // LastEvaluatedOn at 10:00, a next check at 10:00 fails and one at 10:01 passes.
                this.RuleFor(s => s.NextComplianceCheckOn)
                   .NotEmpty()
                   .GreaterThan(s => s.LastEvaluatedOn)
                   .When(s => s.NextComplianceCheckOn.HasValue, ApplyConditionTo.AllValidators)
                   .WithName($"NextComplianceCheckOn");
            }
        }
    }
}
