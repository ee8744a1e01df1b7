using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Compliance record for one product; the validator requires a UUID, a version of at least 1
    /// and a defined status.
    /// </summary>
    [Serializable]
    public class ProductComplianceEntity : DeviceAttribute
    {
        /// <summary>
        /// Only instance is the static Instance, since the constructor is private.
        /// </summary>
        internal sealed class Validator : AbstractValidator<ProductComplianceEntity>
        {
            private Validator()
            {
                // Product UUID must be specified.
                RuleFor(e => e.ProductUuid)
                    .NotEmpty()
                    .WithName(nameof(ProductUuid));

                // Product Version should be 1 or higher
                RuleFor(e => e.ProductVersion)
                    .GreaterThan(0)
                    .WithName(nameof(ProductVersion));

                // Status must be specified.
                RuleFor(e => e.Status)
                    .IsInEnum()
                    .WithName(nameof(Status));
            }

            /// <summary>
            /// Created once and reused.
            /// </summary>
            internal static Validator Instance { get; } = new();
        }

        /// <summary>
        /// UUID for the Product which the device complies to.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public Guid ProductUuid { get; set; }

        /// <summary>
        /// Product version which the device complies to
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ProductVersion { get; set; }

        /// <summary>
        /// Left out of System.Text.Json output when it equals the enum's default value, although
        /// IsInEnum still requires a defined member.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public ProductComplianceStatus Status { get; set; }
    }
}
