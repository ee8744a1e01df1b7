/*
 * Models one Windows service as reported by the interrogator, with JSON names set for both
 * Newtonsoft.Json and System.Text.Json so either serializer uses the same snake_case keys.
 * AppendSampleValue writes the service's fields into a builder, GetSampleValueToComputeHash puts a
 * type tag before them, and the list sample calls AppendSampleValue directly for each entry. The
 * nested validator checks the required text fields and the state value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServerFeatures;
using FluentValidation;
using JetBrains.Annotations;
using Newtonsoft.Json;
using JsonStringEnumConverter = System.Text.Json.Serialization.JsonStringEnumConverter;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices
{
    [Serializable]
    public class WindowsServiceSample : InterrogatorTypedSample
    {
        public const string WindowsServiceSampleType = "WindowsServiceSample";

        public override SampleTypes SampleType => SampleTypes.Unknown;
        
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonProperty("display_name")]
        [JsonPropertyName("display_name")]
        public string DisplayName { get; set; } = string.Empty;

        [JsonProperty("description")]
        [JsonPropertyName("description")]
        public string Description { get; set; } = string.Empty;

        [JsonProperty("state")]
        [JsonPropertyName("state")]
        [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
        public WindowsServiceState State { get; set; }

        [JsonProperty("start_mode")]
        [JsonPropertyName("start_mode")]
        public string StartMode { get; set; } = string.Empty;

        [JsonProperty("start_name")]
        [JsonPropertyName("start_name")]
        public string StartName { get; set; } = string.Empty;

        [JsonProperty("can_pause_and_continue")]
        [JsonPropertyName("can_pause_and_continue")]
        public bool CanPauseAndContinue { get; set; }

        [JsonProperty("can_stop")]
        [JsonPropertyName("can_stop")]
        public bool CanStop { get; set; }

        [JsonProperty("path")]
        [JsonPropertyName("path")]
        public string Path { get; set; } = string.Empty;

        [JsonProperty("dependent_services")]
        [JsonPropertyName("dependent_services")]
        public IList<string>? DependentServices { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(WindowsServiceSampleType);
            AppendSampleValue(stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Appends fields with no separator, so Name "ab" with DisplayName "c" yields the same text
        /// as Name "a" with DisplayName "bc". Description is not appended, so a change to it alone
        /// leaves the text unchanged.
        /// </summary>
        internal void AppendSampleValue(StringBuilder stringBuilder)
        {
            stringBuilder.Append(Name);
            stringBuilder.Append(DisplayName);
            stringBuilder.Append(State.ToString());
            stringBuilder.Append(StartMode);
            stringBuilder.Append(StartName);
            // Booleans append as "True" or "False".
            stringBuilder.Append(CanPauseAndContinue.ToString());
            stringBuilder.Append(CanStop.ToString());
            stringBuilder.Append(Path);
            if (DependentServices != null)
            {
                // Dependent services are sorted so their list order does not matter; a null list
                // adds nothing.
                foreach (string service in DependentServices.OrderBy(x => x))
                {
                    stringBuilder.Append(service);
                }
            }
        }

        [UsedImplicitly]
        internal sealed class Validator : AbstractValidator<WindowsServiceSample>
        {
            internal static Validator Instance { get; } = new Validator();

            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                // StartName, Description and DependentServices have no rules, so empty or null
                // values pass.
                RuleFor(s => s.Name)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(Name));

                RuleFor(s => s.DisplayName)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(DisplayName));

                RuleFor(s => s.State)
                    .IsInEnum()
                    .WithName(nameof(State));

                RuleFor(s => s.StartMode)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(StartMode));

                RuleFor(s => s.Path)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(Path));
            }
        }
    }
}
