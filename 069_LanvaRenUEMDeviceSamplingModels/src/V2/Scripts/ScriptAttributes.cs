using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;


namespace LanvaRen.UEM.DeviceSampling.Models.V2.Scripts
{
    /// <summary>
    /// Attirbutes class for Scripts
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class ScriptAttributes
    {
        /// <summary>
        /// Gets or sets Unique identifier for a single script workflow.
        /// </summary>
        [DataMember(Name = "workflow_uuid")]
        [JsonPropertyName("workflow_uuid")]
        public Guid WorkflowUuid { get; set; }

        /// <summary>
        /// Gets or sets Unique identifier for a script.
        /// </summary>
        [DataMember(Name = "script_uuid")]
        [JsonPropertyName("script_uuid")]
        public Guid ScriptUuid { get; set; }

        /// <summary>
        /// Gets or sets Unqiue identifier of script version.
        /// </summary>
        [DataMember(Name = "version")]
        [JsonPropertyName("version")]
        public Guid Version { get; set; }

        /// <summary>
        /// Gets or sets Friendly name of the script. String, max 128 chars.
        /// </summary>
        [DataMember(Name = "name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets The return code on the device when the script was run. Int.
        /// </summary>
        [DataMember(Name = "return_code")]
        [JsonPropertyName("return_code")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ReturnCode { get; set; }

        /// <summary>
        /// Gets or sets Time the script was executed on the device as epoch time in milliseconds.
        /// </summary>
        [DataMember(Name = "executed_at")]
        [JsonPropertyName("executed_at")]
        [JsonConverter(typeof(NumberConverter<long>))]
        public long ExecutedAt { get; set; }

        /// <summary>
        /// Gets or sets Time take to execute the script on the device. Integer in milliseconds.
        /// </summary>
        [DataMember(Name = "execution_time")]
        [JsonPropertyName("execution_time")]
        [JsonConverter(typeof(NumberConverter<long>))]
        public long ExecutionTime { get; set; }

        /// <summary>
        /// Gets or sets Returns Status as RUNNING to indicate the script is still running, Triggers an error message
        /// For all scripts with status of RUNNING, Execution times longer than 50 sec require an update to script client to run in background
        /// @see <see cref="ScriptStatus.SCRIPT_IN_PROGRESS" />
        /// </summary>
        [DataMember(Name = "status")]
        [JsonPropertyName("status")]
        public ScriptStatus Status { get; set; }

        /// <summary>
        /// ScriptAttributes Validator.
        /// </summary>
        internal sealed class Validator : AbstractValidator<ScriptAttributes>
        {
            /// <summary>
            /// The static constructor builds the shared instance once, before the first access to
            /// Instance.
            /// </summary>
            static Validator()
            {
                Instance = new Validator();
            }

            /// <summary>
            /// The constructor is private so that the rules are built only through the static
            /// Instance.
            /// </summary>
            private Validator()
            {
                // Only Status is checked, and it must be a defined member of ScriptStatus. The
                // numeric and Guid fields are not validated, so an empty Guid, a zero ExecutedAt
                // or a negative ExecutionTime all pass. The length of Name is not enforced here.
                RuleFor(s => s.Status).IsInEnum().WithName(nameof(Status));
            }

            /// <summary>
            /// Gets the shared instance of this <see cref="ScriptAttributes.Validator"/> validator.
            /// </summary>
            internal static ScriptAttributes.Validator Instance { get; }
        }
    }
}
