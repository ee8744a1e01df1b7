/*
 * Turns raw workflow step status text into a WorkflowEngineStepStatus and a resource key, and
 * decides whether that text should be shown. ParseStatus trims the input and maps blank,
 * digit-only or unrecognised text to Unknown. GetResourceKey prefixes the parsed member name with
 * WorkflowStatus. The Completed and Failed checks compare the raw text directly, ignoring case but
 * without trimming.
 */
using System;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Helpers
{
    public static class WorkflowStatusDisplayHelper
    {
        private const string Completed = "Completed";
        private const string Failed = "Failed";
        private const string ResourceKeyPrefix = "WorkflowStatus";

        /// <summary>
        /// Normalizes incoming status text so numeric-only values do not show "0" in UI.
        /// </summary>
        public static WorkflowEngineStepStatus ParseStatus(string rawStatus)
        {
            if (string.IsNullOrWhiteSpace(rawStatus))
            {
                return WorkflowEngineStepStatus.Unknown;
            }

            var normalized = rawStatus.Trim();
            // Digit-only text is rejected before TryParse, because Enum.TryParse would otherwise
            // accept a number such as "0" as an enum value.
            if (IsAllDigits(normalized))
            {
                return WorkflowEngineStepStatus.Unknown;
            }

            // IsDefined drops parsed values that match no declared member, such as "-1", which is
            // not all digits but still parses as a number.
            if (Enum.TryParse<WorkflowEngineStepStatus>(normalized, ignoreCase: true, out var parsed) &&
                Enum.IsDefined(typeof(WorkflowEngineStepStatus), parsed))
            {
                return parsed;
            }

            return WorkflowEngineStepStatus.Unknown;
        }

        public static string GetResourceKey(string rawStatus)
        {
            // For example, "42", null or blank input all give "WorkflowStatusUnknown", because
            // each of them parses to Unknown first.
            return $"{ResourceKeyPrefix}{ParseStatus(rawStatus)}";
        }

        public static bool IsCompleted(string rawStatus)
        {
            return Completed.Equals(rawStatus, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsFailed(string rawStatus)
        {
            return Failed.Equals(rawStatus, StringComparison.OrdinalIgnoreCase);
        }

        public static bool ShouldShowStatusText(string rawStatus)
        {
            // Null input and any other text give true. Only an exact "Completed" or "Failed",
            // ignoring case, hides the text, so " Completed " with spaces is still shown.
            return !IsCompleted(rawStatus) && !IsFailed(rawStatus);
        }

        private static bool IsAllDigits(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            for (var i = 0; i < value.Length; i++)
            {
                // char.IsDigit accepts any Unicode decimal digit, not only the ASCII characters 0
                // to 9.
                if (!char.IsDigit(value[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
