using Microsoft.UI.Xaml.Data;
using System;
using System.Globalization;
using Windows.ApplicationModel.Resources;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Gets the formatted due date.
    /// </summary>
    public class FormattedDueDateConverter : IValueConverter
    {
        /// <summary>
        /// Converts the date time string to formatted string.
        /// </summary>
        /// <param name="value">Date time string.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>Returns the formatted date string.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Parsing and day counting use the same rules as DueDateToBackgroundConverter, so the
            // label and the tag colour agree on the day bucket.
            if (value is string dueDateString &&
                DateTime.TryParse(
                    dueDateString, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal, out DateTime dueDate))
            {
                // Resolved once per conversion and reused for every string lookup below.
                var rl = ResourceLoader.GetForViewIndependentUse();

                // Calculate how many days are remaining until the due date
                int daysRemaining = (dueDate - DateTime.Today).Days;
                // As in the tag colour, a due time later today gives 0 and any part of a day
                // already past gives -1 or less.
                string daysText;

                // It checks only Days, because Time is expected be 00:00 in the API Json response
                // Negative: Overdue
                if (daysRemaining < 0)
                {
                    // Every negative count shows the same overdue label, with no number of days.
                    daysText = rl.GetString("Overdue");
                }
                else if (daysRemaining == 0)
                {
                    // Days remaining: 0 (Due Today/Current Day)
                    daysText = rl.GetString("DueToday");
                }
                else if (daysRemaining == 1)
                {
                    // Days remaining: 1 (Due Tomorrow/Next Day)
                    daysText = rl.GetString("DueTomorrow");
                }
                else
                {
                    // Normal day remaining (not Due Today or Due Tomorrow)
                    daysText = string.Format(rl.GetString("DaysRemainingFormat"), daysRemaining);
                }

                // The date is formatted as MM/dd/yyyy; with a custom pattern the separator follows
                // the current culture's date separator.
                var dueLabel = rl.GetString("DueLabel");
                // Example: "Due 03/15/2025, 5 days remaining", where the last part depends on the
                // DaysRemainingFormat resource, which must hold a {0} placeholder for the count.
                return $"{dueLabel} {dueDate:MM/dd/yyyy}, {daysText}";
            }

            // Null, non-string values and unparsable dates show nothing.
            return string.Empty;
        }

        /// <summary>
        /// Support two way conversion.
        /// </summary>
        /// <param name="value">Actual value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="language">Language for localization.</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="NotImplementedException">Not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only supports one-way bindings.
            throw new NotImplementedException();
        }
    }
}
