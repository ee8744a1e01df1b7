/*
 * Turns a due-date string into a localized status label. It parses the string as a UTC time,
 * counts whole days from now, and picks the Overdue, DueToday or DueTomorrow resource string or a
 * formatted date. Any value that is not a parseable string gives an empty string.
 */
using System;
using System.Globalization;
using Windows.ApplicationModel.Resources;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class AppMultipleEulaDueDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is string s && DateTime.TryParse(s,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal,
                    out DateTime dueDate))
            {
                // TimeSpan.Days truncates toward zero. So 23 hours ahead or 12 hours past both
                // give 0 and show DueToday, 36 hours ahead gives 1, and only a full day or more
                // past gives -1 and Overdue.
                var days = (dueDate - DateTime.UtcNow).Days;

                var resourceLoader = ResourceLoader.GetForViewIndependentUse();
                if (days < 0)
                {
                    return resourceLoader.GetString("Overdue");
                }

                if (days == 0)
                {
                    return resourceLoader.GetString("DueToday");
                }

                if (days == 1)
                {
                    return resourceLoader.GetString("DueTomorrow");
                }

                // The date is shown as its UTC calendar date in the current culture's short date
                // pattern.
                return string.Format(resourceLoader.GetString("DueOnDate"),
                    dueDate.ToString(
                        "d",
                        CultureInfo.CurrentCulture));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
