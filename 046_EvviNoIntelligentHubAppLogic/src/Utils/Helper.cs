using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Audits.Workflows;

namespace EvviNo.IntelligentHub.App.Logic.Utils
{
    /// <summary>
    /// Defines the <see cref="Helper" />
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The SECOND
        /// </summary>
        private const int SECOND = 1;

        /// <summary>
        /// The MINUTE
        /// </summary>
        private const int MINUTE = 60;

        /// <summary>
        /// The HOUR
        /// </summary>
        private const int HOUR = 60 * MINUTE;

        /// <summary>
        /// The DAY
        /// </summary>
        private const int DAY = 24 * HOUR;

        /// <summary>
        /// The MONTH
        /// </summary>
        private const int MONTH = 30 * DAY;

        /// <summary>
        /// Check if the provided email address is valid or not
        /// </summary>
        /// <param name="emailId">email id to validate</param>
        /// <returns><c>true</c> valid email else <c>false</c> invalid email</returns>
        public static bool IsValidEmailAddress(string emailId)
        {
            // Null, empty and whitespace-only input is rejected before the regex runs, so the
            // regex never sees a null argument.
            if (string.IsNullOrWhiteSpace(emailId))
            {
                return false;
            }
            else if (Regex.IsMatch(emailId,
                @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", RegexOptions.None, Timeout.InfiniteTimeSpan)
                && !emailId.EndsWith("."))
            {
                // The regex is unanchored and only needs a matching substring, so surrounding text
                // can still pass; a trailing dot is rejected separately above.
                return emailId.Contains('@');
            }
            else return false;
        }

        /// <summary>
        /// Get relative time from the date
        /// </summary>
        /// <param name="date"></param>
        /// <param name="resourceLoader"></param>
        public static string GetRelativeTime(DateTime date, IResourceLoader resourceLoader)
        {
            // Both sides are taken in UTC, so a local or unspecified date is converted first; a
            // future date gives a negative span.
            var ts = DateTime.UtcNow - date.ToUniversalTime();
            // The thresholds use the absolute value, so a date 5 minutes ahead falls in the
            // minutes bucket, but the shown count comes from the signed span and is negative.
            double delta = Math.Abs(ts.TotalSeconds);

            if (delta < 1 * MINUTE)
            {
                // ts.Seconds is the seconds component, not the total; for a future date under a
                // minute it is zero or negative and reads as "just now".
                return ts.Seconds <= 0 ? resourceLoader.GetString("JustNowText")
                    : ts.Seconds == 1 ? resourceLoader.GetString("OneSecondAgoText")
                    : string.Format(resourceLoader.GetString("SecondsAgoText"), ts.Seconds);
            }
            if (delta < 2 * MINUTE)
            {
                return resourceLoader.GetString("OneMinuteAgoText");
            }
            if (delta < 60 * MINUTE)
            {
                // For 90 seconds this bucket is skipped by the check above; at 150 seconds
                // ts.Minutes is 2.
                return string.Format(resourceLoader.GetString("MinutesAgoText"), ts.Minutes);
            }
            if (delta < 120 * MINUTE)
            {
                return resourceLoader.GetString("OneHourAgoText");
            }
            if (delta < 24 * HOUR)
            {
                return string.Format(resourceLoader.GetString("HoursAgoText"), ts.Hours);
            }
            if (delta < 48 * HOUR)
            {
                return resourceLoader.GetString("OnedayAgoText");
            }
            if (delta < 30 * DAY)
            {
                var days = ts.Days;
                // At this point days is at least 2 for past dates, so the unformatted branch is
                // only reached for future dates, where it returns the format string without
                // filling in a value.
                return days > 1 ? string.Format(resourceLoader.GetString("DaysAgoText"), days) : resourceLoader.GetString("DaysAgoText");
            }
            if (delta < 12 * MONTH)
            {
                // Months are counted as 30 days, so 59 days gives 1 and selects the singular text.
                var months = Convert.ToInt32(Math.Floor((double)ts.Days / 30));
                return months > 1 ? string.Format(resourceLoader.GetString("MonthsAgoText"), months) : resourceLoader.GetString("OneMonthAgoText");
            }
            else
            {
                // Years are counted as 365 days while the threshold is 360, so 360 to 729 days
                // gives 1 and selects the singular text.
                var years = Convert.ToInt32(Math.Floor((double)ts.Days / 365));
                return years > 1 ? string.Format(resourceLoader.GetString("YearsAgoText"), years) : resourceLoader.GetString("OneYearAgoText");
            }
        }

        /// <summary>
        /// Check if the password contains more than or equal to specified repeated group limit
        /// the group goes like "abcabcabc" here a group is "abc"
        /// </summary>
        /// <param name="password">password string</param>
        /// <param name="limit">
        /// The limit For Example if the limit is 3 the method will return true only if the given password has 3 or more repeated groups i.e "abcabcabc"
        /// If the limit is 2 it will return true if the password has 2 or more repeated patterns i.e "abcabcabc" is also acceptable here because it has 2 repeated groups too
        /// </param>
        public static bool HasGroupRepeatedMoreThanLimit(string password, int limit)
        {
            // Throws on a null password; an empty password returns false.
            var passwordLength = password.Length;
            var passwordSpan = password.AsSpan();

            //.. Loop through the password string to check for repeated group
            for (int i = 0; i < passwordLength; i++)
            {
                for (int j = i + 1; j < passwordLength; j++)
                {
                    // A group is a substring that starts at i and ends just before the next
                    // occurrence of its first character at j. For "abcabcabc" with i=0 and j=3,
                    // the group is "abc".
                    if (passwordSpan[i] == passwordSpan[j])
                    {
                        var subStr = passwordSpan[i..j];

                        // The group itself counts as the first repetition, and limit more copies
                        // must follow it back to back. So "abcabc" passes with limit 1 but not
                        // with limit 2.
                        if (FoundRepeatingGroup(passwordSpan, subStr, j, limit)) return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check if the password contains more than the specified limit of repeated groups in sequential order
        /// the group goes like "aaabbb" here the repeated length is 3
        /// </summary>
        /// <param name="password">password string</param>
        /// <param name="limit">
        /// The limit of sequential groups with matching repetition; the method returns true once the count of such groups exceeds it
        /// </param>
        public static bool HasSequentialRepeatedCharactersMoreThanLimit(string password, int limit)
        {
            // Each entry describes one run of equal characters, keyed from 0 in order, so indexing
            // by i follows the runs from left to right.
            var input = GetInputPattern(password);
            var count = 1;

            for (int i = 1; i < input.Count; i++)
            {
                // Runs must chain in the same direction, with each step one further along.
                // Ascending steps count 1, 2, 3 and so on, and descending steps count up from
                // int.MinValue.
                if (input[i].SequenceCount == input[i - 1].SequenceCount + 1)
                {
                    // Run lengths must match. A longer first run is tolerated only at the start of
                    // a chain, and a longer last run only at the final link, so "aabbbccc" still
                    // forms one chain.
                    if (input[i].RepeatedCount == input[i - 1].RepeatedCount || (count == 1 && input[i - 1].RepeatedCount > input[i].RepeatedCount) || (count == limit && input[i - 1].RepeatedCount < input[i].RepeatedCount))
                    {
                        // The count includes the starting run, so the method returns true once
                        // limit+1 runs chain.
                        if (++count > limit)
                        {
                            return true;
                        }

                        continue;
                    }
                }

                // Any break in the chain restarts counting at the current run.
                if (count != 1)
                {
                    count = 1;
                }
            }

            return false;
        }

        private static bool FoundRepeatingGroup(ReadOnlySpan<char> password, ReadOnlySpan<char> subStr, int nextIndex, int limit)
        {
            // Each pass requires the group to start exactly at nextIndex, so the copies must be
            // contiguous. A limit of 0 or less returns true at once.
            for (int i = 0; i < limit; i++)
            {
                var startIndex = password[nextIndex..].IndexOf(subStr);
                nextIndex += subStr.Length;

                // IndexOf is run on the remaining text, and a result of 0 means the group starts
                // immediately; any later match or a run past the end stops the check.
                if (startIndex != 0 || nextIndex > password.Length)
                {
                    return false;
                }
            }

            return true;
        }

        private static Dictionary<int, InputPattern> GetInputPattern(string password)
        {
            // Entry 0 is the first run. RepeatedCount is the number of extra equal characters, so
            // "aaa" gives 2.
            Dictionary<int, InputPattern> result = new()
            {
                { 0, new InputPattern { RepeatedCount = 0, SequenceCount = 0 } }
            };

            var repeatedCount = 0;
            var sequenceCount = 0;
            var index = 0;
            for (int i = 1; i < password.Length; i++)
            {
                if (password[i] == password[i - 1]) result[index].RepeatedCount = ++repeatedCount;
                else
                {
                    // A character that differs from the previous one starts a new run, and that
                    // run's repeat count restarts at 0.
                    result.Add(++index, new InputPattern());
                    repeatedCount = 0;

                    if(password[i] == password[i - 1] + 1)
                    {
                        // When the direction flips to ascending, the previous run is re-based to 0
                        // so the ascending steps count 1, 2, and so on from it.
                        if(result[index - 1].SequenceCount < 0) result[index - 1].SequenceCount = sequenceCount = 0;
                        sequenceCount++;
                    }
                    else if (password[i] == password[i - 1] - 1)
                    {
                        // When the direction flips to descending, the previous run is moved into
                        // the negative range starting at int.MinValue, so descending chains never
                        // equal ascending ones.
                        if (result[index - 1].SequenceCount >= 0) result[index - 1].SequenceCount = sequenceCount = int.MinValue;
                        sequenceCount++;
                    }
                    else
                    {
                        // A step that is neither +1 nor -1 breaks the sequence, and the new run
                        // starts at 0.
                        sequenceCount = 0;
                    }

                    result[index].SequenceCount = sequenceCount;
                }
            }

            return result;
        }

        /// <summary>
        /// Check if the hub is in dark theme
        /// </summary>
        /// <returns>true for dark, false for light</returns>
        public static bool IsCurrentThemeDark()
        {
            var theme = string.Empty;
            try
            {
                // A missing key, a null value, or settings that cannot be reached (caught below)
                // all fall back to the light theme.
                theme = Windows.Storage.ApplicationData.Current.LocalSettings.Values["currentTheme"]?.ToString() ?? HubSupportedThemes.Light.ToString();
            }
            catch
            {
                theme = HubSupportedThemes.Light.ToString();
            }

            // The comparison is an exact, case-sensitive match against the enum name.
            return theme == HubSupportedThemes.Dark.ToString();
        }

        /// <summary>
        /// Defines the <see cref="InputPattern" />
        /// </summary>
        private sealed class InputPattern
        {
            /// <summary>
            /// Gets or sets the RepeatedCount
            /// </summary>
            public int RepeatedCount { get; set; }

            /// <summary>
            /// Gets or sets the SequenceCount
            /// </summary>
            public int SequenceCount { get; set; }
        }
    }

    /// <summary>
    /// Shared helper logic for onboarding workflow step status handling.
    /// </summary>
    internal static class OnboardingStepStatusHelper
    {
        internal static bool TryGetWorkflowUuid(WorkflowStepStatus stepStatus, Guid? firstOnboardingWorkflowUuid, ILogger logger, out Guid workflowUuid)
        {
            // Assigned first so the out value is defined on every early return.
            workflowUuid = Guid.Empty;
            //Parse the workflow UUID first before any filtering so all duplicate/unexpected statuses can be logged with consistent context.
            if (!Guid.TryParse(stepStatus.WorkflowUuid, out workflowUuid))
            {
                logger.LogDebug("Invalid onboarding workflow uuid in HandleResourceStepStatus: {WorkflowUuid}", stepStatus.WorkflowUuid);
                return false;
            }

            //If no onboarding workflow status has been seen yet, treat this step status as unrelated and discard it.
            if (firstOnboardingWorkflowUuid is null)
            {
                logger.LogDebug("Step status received before any onboarding workflow status event. Ignoring. WorkflowUuid: {WorkflowUuid}", workflowUuid);
                return false;
            }

            //Only the first onboarding workflow displayed in UI is allowed through. Other workflow steps are ignored.
            if (firstOnboardingWorkflowUuid is not null && firstOnboardingWorkflowUuid != workflowUuid)
            {
                logger.LogInformation("Ignoring onboarding step update for non-primary workflow. First: {FirstWorkflowUuid}, Current: {CurrentWorkflowUuid}", firstOnboardingWorkflowUuid, workflowUuid);
                return false;
            }

            logger.LogInformation("Processing step status for onboarding workflow displayed in UI: {WorkflowUuid}, Step: {StepName}", workflowUuid, stepStatus.StepName);

            return true;
        }
    }
}
