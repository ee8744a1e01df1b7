/*
 * A closed set of error codes modeled as a class: the constructor and the dictionary are private,
 * so only the nine predefined instances exist, each keyed by its States string. The static
 * properties and FromValue all read the same dictionary, so repeated calls return the same object
 * and reference comparison between codes works.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    public class ExecutionErrorCode
    {
        private const string AllState = "States.ALL";

        private const string BranchFailedState = "States.BranchFailed";

        private const string NoChoiceMatchedState = "States.NoChoiceMatched";

        private const string ParameterPathFailureState = "States.ParameterPathFailure";

        private const string PermissionsState = "States.Permissions";

        private const string ResultPathMatchFailureState = "States.ResultPathMatchFailure";

        private const string RuntimeState = "States.Runtime";

        private const string TaskFailedState = "States.TaskFailed";

        private const string TimeoutState = "States.Timeout";

        /// <summary>
        /// Private, so a new code can only be added by defining its constant and adding an entry to
        /// the dictionary below.
        /// </summary>
        private ExecutionErrorCode(string value)
        {
            Value = value;
        }

        [JsonIgnore]
        public static ExecutionErrorCode All => ExecutionErrorCodes[AllState];

        [JsonIgnore]
        public static ExecutionErrorCode BranchFailed => ExecutionErrorCodes[BranchFailedState];

        [JsonIgnore]
        public static ExecutionErrorCode NoChoiceMatched => ExecutionErrorCodes[NoChoiceMatchedState];

        [JsonIgnore]
        public static ExecutionErrorCode ParameterPathFailure => ExecutionErrorCodes[ParameterPathFailureState];

        [JsonIgnore]
        public static ExecutionErrorCode Permissions => ExecutionErrorCodes[PermissionsState];

        [JsonIgnore]
        public static ExecutionErrorCode ResultPathMatchFailure => ExecutionErrorCodes[ResultPathMatchFailureState];

        [JsonIgnore]
        public static ExecutionErrorCode Runtime => ExecutionErrorCodes[RuntimeState];

        [JsonIgnore]
        public static ExecutionErrorCode TaskFailed => ExecutionErrorCodes[TaskFailedState];

        [JsonIgnore]
        public static ExecutionErrorCode Timeout => ExecutionErrorCodes[TimeoutState];

        /// <summary>
        /// The setter is private, so the value is fixed once the instance is built.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Static field initializers run before any static member is first used, so the properties
        /// above see a filled dictionary even though it is declared after them.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, ExecutionErrorCode> ExecutionErrorCodes
            = new Dictionary<string, ExecutionErrorCode>()
              {
                  { AllState, new(AllState) },
                  { BranchFailedState, new(BranchFailedState) },
                  { NoChoiceMatchedState, new(NoChoiceMatchedState) },
                  { ParameterPathFailureState, new(ParameterPathFailureState) },
                  { PermissionsState, new(PermissionsState) },
                  { ResultPathMatchFailureState, new(ResultPathMatchFailureState) },
                  { RuntimeState, new(RuntimeState) },
                  { TaskFailedState, new(TaskFailedState) },
                  { TimeoutState, new(TimeoutState) },
              };

        /// <summary>
        /// Looks up by exact, case-sensitive string: States.Timeout returns the Timeout instance,
        /// an unknown string throws KeyNotFoundException, and null throws ArgumentNullException.
        /// </summary>
        public static ExecutionErrorCode FromValue(string value)
        {
            return ExecutionErrorCodes[value];
        }
    }
}
