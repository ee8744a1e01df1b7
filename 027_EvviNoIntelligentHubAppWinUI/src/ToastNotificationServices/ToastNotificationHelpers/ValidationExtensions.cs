/*
 * Predicates that check hub toast data before it is built: that ids are present, that expiration
 * strings parse, and that progress values are in range. Doubles must lie between 0 and 1, and ints
 * between -1 and 100.
 */
namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using HubToastNotification = EvviNo.Hub.HubApi.HubToastNotification;

    public static class ValidationExtensions
    {
        public static bool IsUniqueIdNullOrEmpty(this string property) =>
            string.IsNullOrEmpty(property);

        /// <summary>
        /// Null or empty counts as valid, meaning no expiration is set. Only a non-empty string
        /// that DateTime.TryParse rejects returns false.
        /// </summary>
        public static bool IsValidExpirationTime(this string expirationTime)
        {
            if (!string.IsNullOrEmpty(expirationTime) && !expirationTime.isValidDateTime())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// TryParse without a format provider parses with the current culture.
        /// </summary>
        public static bool isValidDateTime(this string dataTimeString) =>
            DateTime.TryParse(dataTimeString, out _);

        public static bool IsProgressBarValueInRange(this double barValue)
        {
            return (barValue >= 0 && barValue <= 1);
        }

        /// <summary>
        /// Unlike the double overload, this one accepts -1. For example, 100 passes, while 101 and
        /// -2 fail.
        /// </summary>
        public static bool IsProgressBarValueInRange(this int value)
        {
            return (value >= -1 && value <= 100);
        }

        public static bool IsProgressBarValueInRange(this HubToastNotification.ProgressBar progressBar)
        {
            return progressBar.Value.IsProgressBarValueInRange();
        }

        /// <summary>
        /// Returns true for null or empty input and for fields other than text blocks and progress
        /// bars. Otherwise it stops at the first text block or progress bar whose id is null or
        /// empty. For example, ids "a", "", "b" give false after the second field.
        /// </summary>
        public static bool VisualControlHasId(this IEnumerable<HubToastNotification.VisualField> visualFields)
        {
            bool hasUniqueIdInControls = true;

            if (visualFields != null && visualFields.Any())
            {
                foreach (var visualControl in visualFields)
                {
                    switch (visualControl.FieldTypeCase)
                    {
                        case HubToastNotification.VisualField.FieldTypeOneofCase.TextBlock:
                            hasUniqueIdInControls = !visualControl.TextBlock.Id.IsUniqueIdNullOrEmpty();
                            break;
                        case HubToastNotification.VisualField.FieldTypeOneofCase.ProgressBar:
                            hasUniqueIdInControls = !visualControl.ProgressBar.Id.IsUniqueIdNullOrEmpty();
                            break;
                    }

                    if (!hasUniqueIdInControls)
                    {
                        break;
                    }
                }
            }

            return hasUniqueIdInControls;
        }

        /// <summary>
        /// An empty sequence gives true, since All has no element that could fail.
        /// </summary>
        public static bool AllProgressBarsHasValidValue(this IEnumerable<HubToastNotification.ProgressBar> progressBars)
        {
            return progressBars.All(obj =>
                obj.Value.IsProgressBarValueInRange()
            );
        }
    }
}
