/*
 * Cuts a name at the first case-insensitive match of StepIdPrefix and trims the trailing spaces
 * left before it.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    /// <summary>
    /// Strips the " StepId:&lt;Guid&gt;" suffix that may be appended to step names in service responses.
    /// </summary>
    public sealed class StepNameToDisplayConverter : IValueConverter
    {
        private const string StepIdPrefix = " StepId:";

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Non-string and empty values pass through unchanged.
            if (value is not string name || string.IsNullOrEmpty(name))
            {
                return value;
            }

            int idx = name.IndexOf(StepIdPrefix, StringComparison.OrdinalIgnoreCase);
            if (idx < 0)
            {
                return name;
            }

            // For "Setup  STEPID:1" the match starts at index 6, Substring keeps "Setup " and
            // TrimEnd gives "Setup"; a name starting with "StepId:" has no leading space and is
            // not matched.
            return name.Substring(0, idx).TrimEnd();
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
