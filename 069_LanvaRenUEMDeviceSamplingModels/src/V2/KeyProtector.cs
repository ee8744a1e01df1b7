/*
 * Describes one key protector, with snake_case JSON names declared for both Newtonsoft and
 * System.Text.Json. A nested singleton validator checks only that the protector type is a defined
 * enum value.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class KeyProtector
    {
        [JsonProperty("identifier")]
        [JsonPropertyName("identifier")]
        public string KeyProtectorId { get; set; }

        [JsonProperty("type")]
        [JsonPropertyName("type")]
        public KeyProtectorType KeyProtectorType { get; set; }

        [JsonProperty("recovery_key")]
        [JsonPropertyName("recovery_key")]
        public string RecoveryKey { get; set; }

        [JsonProperty("created_at")]
        [JsonPropertyName("created_at")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Defaults to true, so a payload that omits is_active reads back as active. An explicit
        /// false is needed to mark it inactive.
        /// </summary>
        [JsonProperty("is_active")]
        [JsonPropertyName("is_active")]
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsActive { get; set; } = true;

        internal sealed class Validator : AbstractValidator<KeyProtector>
        {
            internal static Validator Instance { get; } = new();

            private Validator()
            {
                RuleFor(s => s.KeyProtectorType)
                    .IsInEnum().WithName("KeyProtectorType");
            }
        }
    }
}
