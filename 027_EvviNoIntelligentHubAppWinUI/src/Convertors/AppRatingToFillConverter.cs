/*
 * Chooses the fill brush for a thumbs-up or thumbs-down rating icon. IsThumbsUp fixes which icon
 * an instance serves, and the int rating decides whether that icon gets the HubBlue application
 * brush or a transparent one.
 */
using System;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    internal class AppRatingToFillConverter : IValueConverter
    {
        public bool IsThumbsUp { get; set; }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            SolidColorBrush transparent = new SolidColorBrush(Colors.Transparent);
            // Only a boxed int matches here, so a boxed AppRating enum value or null falls through
            // to transparent.
            if (value is int)
            {
                int rating = (int)value;
                SolidColorBrush filled = Application.Current.Resources["HubBlue"] as SolidColorBrush;

                switch (rating)
                {
                    case (int)AppRating.Up:
                        return IsThumbsUp ? filled : transparent;

                    case (int)AppRating.None:
                        return transparent;

                    case (int)AppRating.Down:
                        return IsThumbsUp ? transparent : filled;
                }
            }

            return transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
