/*
 * Maps a bool, an int, a long or a string to Visibility, using the same emptiness rule as the
 * InfoBar severity converter: false, a number at or below zero, or a zero-length string is empty.
 * By default, empty values collapse and any other value of those types shows. IsNegative inverts
 * that, showing only empty values, and null or unsupported types collapse in either sense.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public bool IsNegative { get; set; }
      
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (IsNegative)
            {
                return GetVisibilityForNegativeValue(value);
            }
            else
            {
                return GetVisibilityForPositiveValue(value);
            }
        }

        private Visibility GetVisibilityForNegativeValue(object value)
        {
            switch (value) {
                case bool boolValue when !boolValue:
                case int when System.Convert.ToInt32(value) <= 0:
                case long when System.Convert.ToInt32(value) <= 0:                
                case string when value.ToString().Length <= 0:
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        private Visibility GetVisibilityForPositiveValue(object value)
        {
            switch (value)
            {
                case bool boolValue when !boolValue:
                case int when System.Convert.ToInt32(value) <= 0:
                case long when System.Convert.ToInt32(value) <= 0:
                // Length is the only string test, so the text "False" is non-empty and shows the
                // element in the default sense.
                case string when value.ToString().Length <= 0:
                    return Visibility.Collapsed;

                case bool:
                case int:
                case long:
                case string:
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // ConvertBack ignores IsNegative and returns true only for a boxed Visibility.Visible.
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
