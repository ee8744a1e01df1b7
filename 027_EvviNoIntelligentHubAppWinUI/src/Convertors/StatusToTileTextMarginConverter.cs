/*
 * Returns the tile text margin for an install status, with PendingReboot getting its own top
 * offset and right margin and every other value, including null, getting the defaults.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    internal class StatusToTileTextMarginConverter : IValueConverter
    {
        private const double PendingRebootTopOffset = -18.0;
        private const double PendingRebootRightMargin = 50.0;
        private const double DefaultTopOffset = -24.0;
        private const double DefaultRightMargin = 80.0;

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (Enum.TryParse<ApplicationInstallStatus>(value?.ToString(), out var applicationInstallStatus) &&
                applicationInstallStatus == ApplicationInstallStatus.PendingReboot)
            {
                // Thickness takes left, top, right, bottom, so PendingReboot yields 0, -18, 50, 0
                // and the default below yields 0, -24, 80, 0.
                return new Thickness(0, PendingRebootTopOffset, PendingRebootRightMargin, 0);
            }
            return new Thickness(0, DefaultTopOffset, DefaultRightMargin, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
