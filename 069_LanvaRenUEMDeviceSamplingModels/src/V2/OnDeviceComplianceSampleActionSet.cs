namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using LanvaRen.UEM.Extensions.Json;
    using FluentValidation;

    /// <summary>
    /// On-device application compliance sample action set
    /// </summary>
    [Serializable]
    public class OnDeviceComplianceSampleActionSet
    {
        /// <summary>
        /// Gets or sets the action taken time
        /// </summary>
        public DateTime ActionTakenTime { get; set; }

        /// <summary>
        /// Gets or sets the action set UUID
        /// </summary>
        public Guid ActionSetUuid { get; set; }

        /// <summary>
        /// Gets or sets the action set ID
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? ActionSetId { get; set; }

        /// <summary>
        /// Gets or sets the list of compliance actions
        /// </summary>
        public List<OnDeviceComplianceSampleAction> Actions { get; set; }

        /// <summary>
        /// Validator for the class
        /// </summary>
        internal sealed class Validator : AbstractValidator<OnDeviceComplianceSampleActionSet>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                // Each action is validated by the shared action validator instance; a null Actions
                // list skips the rule, while a null element inside the list is left to
                // FluentValidation's handling of collection items.
                this.RuleForEach(s => s.Actions).SetValidator(OnDeviceComplianceSampleAction.Validator.Instance).When(s => s.Actions != null);
            }

            /// <summary>
            /// Gets a static instance of the validator.
            /// </summary>
            internal static OnDeviceComplianceSampleActionSet.Validator Instance { get; } = new OnDeviceComplianceSampleActionSet.Validator();
        }
    }
}
