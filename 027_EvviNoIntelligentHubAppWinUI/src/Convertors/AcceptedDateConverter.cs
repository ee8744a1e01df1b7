/*
 * Turns a string binding value into an invariant-culture MM/dd/yyyy date, or an empty string when
 * the value is not a string, is blank or fails to parse; ConvertBack hands the value back
 * unchanged.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using System.Globalization;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class AcceptedDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            string dateVal = value as string;
            DateTime dateTimeOutput = DateTime.Now;
            if( dateVal != null && !string.IsNullOrWhiteSpace( dateVal ) )
            {
                // AdjustToUniversal converts input that carries an offset to UTC, so the printed
                // date is the UTC day.
                if(DateTime.TryParse(dateVal, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out dateTimeOutput))
                {
                    return dateTimeOutput.ToString( "MM/dd/yyyy", CultureInfo.InvariantCulture );
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value;
        }
    }
}
