namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using System.Text.Json.Serialization;
    using LanvaRen.UEM.Extensions.Json;
    using FluentValidation;

    /// <summary>
    /// On-device application compliance sample action
    /// </summary>
    [Serializable]
    public class OnDeviceComplianceSampleAction
    {
        /// <summary>
        /// Gets or sets the action type
        /// </summary>
        public ComplianceActionType Action { get; set; }

        /// <summary>
        /// Gets or sets the action UUID
        /// </summary>
        public Guid ActionUuid { get; set; }

        /// <summary>
        /// Gets or sets the action ID
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? ActionId { get; set; }

        /// <summary>
        /// Validator for the class
        /// </summary>
        internal sealed class Validator : AbstractValidator<OnDeviceComplianceSampleAction>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                // The action type must be a defined member of ComplianceActionType; ActionUuid and
                // ActionId have no rules, so an empty Guid or null ID passes.
                this.RuleFor(s => s.Action).IsInEnum().WithName(nameof(OnDeviceComplianceSampleAction.Action));
            }

            /// <summary>
            /// Gets a static instance of the validator.
            /// </summary>
            internal static OnDeviceComplianceSampleAction.Validator Instance { get; } = new OnDeviceComplianceSampleAction.Validator();
        }
    }
}
