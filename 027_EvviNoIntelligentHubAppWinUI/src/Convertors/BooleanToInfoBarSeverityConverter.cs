/*
 * Maps a bool, an int, a long or a string to an InfoBar severity. A value counts as empty when it
 * is false, a number at or below zero, or a zero-length string. In the default sense, empty gives
 * Error and any other value of those types gives Success; with IsNegative set, empty gives Success
 * and everything else gives Error.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public sealed class BooleanToInfoBarSeverityConverter : IValueConverter
    {
        public bool IsNegative { get; set; }
      
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (IsNegative)
            {
                return GetInfoBarSeverityForNegativeValue(value);
            }
            else
            {
                return GetInfoBarSeverityForPositiveValue(value);
            }
        }

        private InfoBarSeverity GetInfoBarSeverityForNegativeValue(object value)
        {
            switch (value) {
                case bool boolValue when !boolValue:
                case int when System.Convert.ToInt32(value) <= 0:
                case long when System.Convert.ToInt32(value) <= 0:                
                case string when value.ToString().Length <= 0:
                    return InfoBarSeverity.Success;
            }

            // Null and unsupported types match no case and give Error in either sense.
            return InfoBarSeverity.Error;
        }

        private InfoBarSeverity GetInfoBarSeverityForPositiveValue(object value)
        {
            switch (value)
            {
                case bool boolValue when !boolValue:
                case int when System.Convert.ToInt32(value) <= 0:
                case long when System.Convert.ToInt32(value) <= 0:
                // A string counts as empty only by its length, so "False" or "0" is non-empty and
                // gives Success.
                case string when value.ToString().Length <= 0:
                    return InfoBarSeverity.Error;

                case bool:
                case int:
                case long:
                case string:
                    return InfoBarSeverity.Success;
            }

            return InfoBarSeverity.Error;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // ConvertBack ignores IsNegative and returns true only for a boxed Success.
            return value is InfoBarSeverity && (InfoBarSeverity)value == InfoBarSeverity.Success;
        }
    }
}
