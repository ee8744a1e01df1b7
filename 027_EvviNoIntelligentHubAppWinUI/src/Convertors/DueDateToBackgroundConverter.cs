using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using System.Globalization;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Converter to change the due date label background based on days remaining.
    /// </summary>
    public class DueDateToBackgroundConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the brush/color for overdue due date tag.
        /// </summary>
        public Brush OverdueBrush { get; set; }

        /// <summary>
        /// Gets or sets the brush/color for current day due date tag.
        /// </summary>
        public Brush TodayBrush { get; set; }

        /// <summary>
        /// Gets or sets the brush/color for next day due date tag.
        /// </summary>
        public Brush TomorrowBrush { get; set; }

        /// <summary>
        /// Gets or sets the brush/color for everyday due date tag.
        /// </summary>
        public Brush NormalBrush { get; set; }

        /// <summary>
        /// Convert the due date string to corresponding color based on days remaining.
        /// </summary>
        /// <param name="value">Due date.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Application event.</param>
        /// <param name="language">Current language selected.</param>
        /// <returns>Returns the color based on days remaining.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Any exception during parsing or comparison falls back to the normal brush rather
            // than breaking the binding.
            try
            {
                // AdjustToUniversal shifts a date with an offset or zone marker to UTC, which can
                // move it across midnight and change the day count by one; a date without a zone
                // is left as parsed.
                if (value is string dueDateStr &&
                DateTime.TryParse(
                    dueDateStr, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal, out DateTime dueDate))
                {
                    // TimeSpan.Days truncates toward zero, so a due time later in the day still
                    // counts as whole days. For example, due at 18:00 tomorrow is 1 day 18 hours,
                    // giving 1; due at 06:00 yesterday is -18 hours, giving 0, which counts as
                    // today rather than overdue.
                    int daysRemaining = (dueDate - DateTime.Today).Days;

                    // It checks only Days, because Time is expected be 00:00 in the API Json response
                    // Negative: Overdue
                    if (daysRemaining < 0)
                    {
                        // Any of these brush properties may be unset in XAML, and then null is
                        // returned; only the fallback paths guard against null.
                        return OverdueBrush;
                    }
                    else if (daysRemaining == 0)
                    {
                        // Days remaining: 0 (Due Today/Current Day)
                        return TodayBrush;
                    }
                    else if (daysRemaining == 1)
                    {
                        // Days remaining: 1 (Due Tomorrow/Next Day)
                        return TomorrowBrush;
                    }
                    else
                    {
                        // Regular date (Normal Brush/SolidColorBrush)
                        return NormalBrush;
                    }
                }
            }
            catch (Exception)
            {
                // As we can't return asynchronously from conversion.
                return NormalBrush ?? new SolidColorBrush(Colors.Gray);
            }

            // Reached for a non-string value or an unparsable date; Gray is used when NormalBrush
            // is not set.
            return NormalBrush ?? new SolidColorBrush(Colors.Gray);
        }

        /// <summary>
        /// Support two way at run time.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Application event.</param>
        /// <param name="language">Current language selected.</param>
        /// <returns>Throws exception.</returns>
        /// <exception cref="NotImplementedException">Not supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only supports one-way bindings.
            throw new NotImplementedException();
        }
    }
}
