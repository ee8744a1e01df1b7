/*
 * Maps an AppDisplayOrder to Visibility, showing the bound element only for Alphabetical or None
 * ordering. Every other order collapses it, and so does any value that is not an AppDisplayOrder,
 * null included.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    public class AppOrderGridToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is AppDisplayOrder)
            {
                var displayOrder = (AppDisplayOrder)value;
                return displayOrder == AppDisplayOrder.Alphabetical || displayOrder == AppDisplayOrder.None
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
