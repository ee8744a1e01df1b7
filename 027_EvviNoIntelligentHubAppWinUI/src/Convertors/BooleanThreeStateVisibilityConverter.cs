/*
 * Produces Visibility from a bool, an int, a long or a "True"/"False" string, in a positive or
 * negative sense chosen by the converter parameter. Null and unsupported types collapse in both
 * senses. So two elements bound with opposite parameters can both be hidden, a third state beside
 * showing one or the other.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public sealed class BooleanThreeStateVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only the exact, case-sensitive string "Positive", or a missing or non-string
            // parameter, selects the positive sense. Any other string, even "positive", selects
            // the negative one.
            string checkParam = "Positive";
            if (parameter is string)
            {
                checkParam = parameter.ToString();
            }

            if (checkParam.Equals("Positive"))
            {
                return GetVisibilityForPositiveValue(value);
            }
            else
            {
                return GetVisibilityForNegativeValue(value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

        private Visibility GetVisibilityForNegativeValue(object value)
        {
            switch (value)
            {
                case bool boolValue when !boolValue:
                // A long outside the int range makes Convert.ToInt32 throw OverflowException.
                case int when System.Convert.ToInt32(value) <= 0:
                case long when System.Convert.ToInt32(value) <= 0:
                    return Visibility.Visible;

                // Only "False", in any case, counts here; a string such as "0" or "" collapses.
                case string when (value.ToString().Equals("False", StringComparison.CurrentCultureIgnoreCase)):
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        private Visibility GetVisibilityForPositiveValue(object value)
        {
            switch (value)
            {
                case bool boolValue when boolValue:
                case int when System.Convert.ToInt32(value) > 0:
                case long when System.Convert.ToInt32(value) > 0:
                    return Visibility.Visible;

                case string when (value.ToString().Equals("True", StringComparison.CurrentCultureIgnoreCase)):
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
    }
}
